/*
 * Deterministic token automaton. Each state number indexes a row that maps tokens to next states,
 * plus a fallback entry used when the token has no row entry. States are numbered in the order
 * they are claimed, and the constructor claims 0 as the start state. State -1 is the shared
 * failure state and absorbs all later input. NfaMachine.MakeDfaMachine fills the tables through
 * ClaimState, Add, AddUniversal and AddFinal.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class DfaMachine : Machine
    {

        /// <summary>
        /// Compares and hashes by its number alone, so equal numbers count as one state in
        /// finalStates.
        /// </summary>
        private struct DfaState : IMachineState
        {
            public readonly int State;

            public DfaState(int state)
            {
                State = state;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is DfaState))
                {
                    return false;
                }

                var state = (DfaState) obj;
                return State == state.State;
            }

            public override int GetHashCode()
            {
                return State.GetHashCode();
            }

            public override string ToString()
            {
                return State.ToString();
            }
        }

        private static DfaState _failState = new DfaState(-1);
        private DfaState startState;
        private HashSet<DfaState> finalStates = new HashSet<DfaState>();
        private List<Dictionary<string, DfaState>> table = new List<Dictionary<string, DfaState>>();
        /// <summary>
        /// Holds the fallback next state for each state, using the same index as table. A newly
        /// claimed state starts with the failure state here.
        /// </summary>
        private List<DfaState> universalTable = new List<DfaState>();

        public DfaMachine()
        {
            startState = ClaimStatePrivate();
        }

        public IMachineState ClaimState()
        {
            return ClaimStatePrivate();
        }

        private DfaState ClaimStatePrivate()
        {
            // The new state's number is the current row count, and the two lists grow together so
            // both can be indexed by it.
            var newState = table.Count;
            table.Add(new Dictionary<string, DfaState>());
            universalTable.Add(_failState);
            return new DfaState(newState);
        }

        public void Add(IMachineState start, string token, IMachineState end)
        {
            // Dictionary.Add throws if this token already leaves the same state.
            table[((DfaState) start).State].Add(token, (DfaState) end);
        }

        public void AddUniversal(IMachineState startState, IMachineState endState)
        {
            var state = ((DfaState) startState).State;
            universalTable[state] = (DfaState) endState;
            // Explicit failure entries for \S and \s stop those two tokens from falling through to
            // the fallback target. An entry already set by Add is kept.
            if (!table[state].ContainsKey("\\S"))
            {
                table[state].Add("\\S", _failState);
            }
            if (!table[state].ContainsKey("\\s"))
            {
                table[state].Add("\\s", _failState);
            }
        }

        public override IMachineState GetStartState()
        {
            return startState;
        }

        public override IMachineState Transition(IMachineState state, string token)
        {
            // The failure state is returned unchanged, because -1 cannot index table.
            if (InFailedState(state))
            {
                return state;
            }
            var s = ((DfaState) state).State;
            DfaState nextState;
            // A token with no row entry takes the state's fallback, which is the failure state
            // unless AddUniversal replaced it.
            return !table[s].TryGetValue(token, out nextState) ? universalTable[s] : nextState;
        }

        public bool AddFinal(IMachineState state)
        {
            return finalStates.Add((DfaState) state);
        }

        public override bool InFinal(IMachineState state)
        {
            return finalStates.Contains((DfaState) state);
        }

        public override bool InFailedState(IMachineState state)
        {
            int s = ((DfaState) state).State;
            return _failState.State == s;
        }
    }
}
