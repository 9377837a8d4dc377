using System.Collections.Generic;

namespace Solver.Input
{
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
        public List<string> noPerfectRoot = new List<string>();

        public ProblemInfo clone(bool keepState)
        {
            return new ProblemInfo();
        }
    }
}
