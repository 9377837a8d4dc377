using System.Collections.Generic;

namespace Solver.Input
{
    /// <summary>
    /// The settings of one problem, handed to every Oper and Str that works on it, and the flags
    /// the solving sets on the way (noNegExp, hasRoot, the double-angle flags, ...).
    /// </summary>
    public class ProblemInfo
    {
        public ProductName pName = new ProductName();
        public Subject subject;
        public bool forceDegrees;
        public bool forceRadians;
        public bool stepByStep;
        public bool isStepByStepTest;
        public bool noNegExp;
        public bool noExpandTrig;
        public bool hasRoot;
        public bool isImplicit;
        public bool replacedDoubleAngle;
        public bool insertedDoubleAngle;
        public bool dontCheckRemoveLogRecursiveEquation;
        /// <summary>Radicands already found to have no perfect power.</summary>
        public List<string> noPerfectRoot = new List<string>();

        /// <summary>
        /// A copy for a sub-problem; changes to it do not reach this one. The problem's own
        /// settings (product, subject, degrees/radians, step-by-step and test mode) are always
        /// kept. keepState also keeps what the solving has set so far (noNegExp, noExpandTrig,
        /// hasRoot, isImplicit, the double-angle flags, dontCheckRemoveLogRecursiveEquation and
        /// the noPerfectRoot list), so the copy works on exactly as this problem would at this
        /// point: clone(true) renders the alternative steps in step-by-step test mode. Without
        /// it the sub-problem (a sub-equation, a matrix equation, a side computation) starts
        /// from the settings alone.
        /// </summary>
        public ProblemInfo clone(bool keepState)
        {
            ProblemInfo copy = new ProblemInfo();
            copy.pName = pName;
            copy.subject = subject;
            copy.forceDegrees = forceDegrees;
            copy.forceRadians = forceRadians;
            copy.stepByStep = stepByStep;
            copy.isStepByStepTest = isStepByStepTest;
            if (keepState)
            {
                copy.noNegExp = noNegExp;
                copy.noExpandTrig = noExpandTrig;
                copy.hasRoot = hasRoot;
                copy.isImplicit = isImplicit;
                copy.replacedDoubleAngle = replacedDoubleAngle;
                copy.insertedDoubleAngle = insertedDoubleAngle;
                copy.dontCheckRemoveLogRecursiveEquation = dontCheckRemoveLogRecursiveEquation;
                copy.noPerfectRoot = new List<string>(noPerfectRoot);
            }
            return copy;
        }
    }
}
