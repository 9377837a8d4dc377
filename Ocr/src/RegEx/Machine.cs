/*
 * Runs token automata over sequences of string tokens. Subclasses supply the start state, the
 * transition, and the final and failed tests. IsAccepted asks whether the whole sequence ends in a
 * final state. StartsWithMatch asks whether some prefix, including the empty one, reaches a final
 * state.
 */
using System.Collections.Generic;

namespace Ocr.RegEx
{
    public abstract class Machine
    {
        public abstract IMachineState GetStartState();
        public abstract IMachineState Transition(IMachineState state, string token);
        public abstract bool InFinal(IMachineState state);
        public abstract bool InFailedState(IMachineState state);

        public bool IsAccepted(IEnumerable<string> tokens)
        {
            var state = GetStartState();
            foreach (var token in tokens)
            {
                state = Transition(state, token);
                // Stops at the first failure, so the remaining tokens are never enumerated.
                if (InFailedState(state))
                {
                    return false;
                }
            }
            return InFinal(state);
        }

        public bool StartsWithMatch(IEnumerable<string> tokens)
        {
            var state = GetStartState();
            if (InFinal(state))
            {
                return true;
            }
            foreach (var token in tokens)
            {
                state = Transition(state, token);
                // Final is tested before failed, so a state that is both counts as a match.
                if (InFinal(state))
                {
                    return true;
                }
                if (InFailedState(state))
                {
                    return false;
                }
            }
            return false;
        }
    }
}
