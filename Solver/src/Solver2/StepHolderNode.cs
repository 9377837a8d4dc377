/*
 * Wraps a solver StepHolder in a Node so that recorded steps can serve as another node's
 * intermediate steps. MakeLastStepNode parses the holder's last step into the result node and
 * passes the remaining steps, wrapped, to SkipIntermediateSteps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Solver;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Factors;

using Solver2.Parser;

namespace Solver2 {
    internal class StepHolderNode : Node {
        private readonly StepHolder _stepHolder;

        internal StepHolderNode(StepHolder stepHolder, Node stepParent = null) : base(stepParent, null) {
            _stepHolder = stepHolder;
        }
        

        internal static Node MakeLastStepNode(StepHolder localStep, Node stepParent = null) {
            var last = localStep.last;
            var lastExpl = localStep.lastExpl;
            // last and lastExpl are captured before removeLastStep runs, so the values used below
            // are the ones from before that call.
            localStep.removeLastStep();

            // If no steps remain, no wrapper is made and stepParent is passed on instead.
            var stepNode = localStep.localStep.Any() ? new StepHolderNode(localStep, stepParent) : null;
            Node lastNode;
            if (SolverParser.TryMakeNode(last, out lastNode)) {
                var e = Explanation.MakeFromSolver(lastExpl);
                return lastNode.SkipIntermediateSteps(stepNode ?? stepParent, e);
            }
            
            // Text that fails to parse yields an error node carrying that text instead of an
            // exception.
            return MakeError("Error parsing last step:" + last);
        }
        
        internal override Node Clone() {
            // The copy wraps a clone of the holder and takes this node as its step parent.
            return new StepHolderNode(_stepHolder.clone(), this);
        }

        
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false,
            bool limitMatchPartDepth = false) {
            // Always empty, so no pattern ever matches this node.
            return new List<MatchObject>();
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null) {
            throw new NotImplementedException();
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth) {

            throw new NotImplementedException();
        }

        internal override bool ValueEquals(Node other) {
            return Equals(other);
        }

        public override string ToSeoText(SeoTextOptions options) {
            throw new NotImplementedException();
        }
    }
}
