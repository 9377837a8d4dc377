/*
 * Nondeterministic token automaton whose states are integers and whose current state is an
 * NfaState set of them. Expression nodes build it with ClaimState, Add and AddFinalState. They use
 * the token "eps" for empty moves and "universal" for a move taken on any token. MakeDfaMachine
 * removes the empty moves and builds an equivalent DfaMachine by subset construction. When
 * optionalWhitespace is set, the whitespace-class tokens \s and \S may also leave a state where it
 * is, so they can be skipped between any two tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class NfaMachine : Machine 
    {

        /// <summary>
        /// The constructor claims states 0 and 1 for these two sets. AddFinalState and
        /// RemoveEpsilonTransitions can add more members to FinalState.
        /// </summary>
        protected readonly NfaState StartState;
        protected readonly NfaState FinalState;
        /// <summary>
        /// Row index is the state number, and each row maps a token, "eps" or "universal" to the
        /// set of target states.
        /// </summary>
        readonly List<Dictionary<string, NfaState>> _table = new List<Dictionary<string, NfaState>>();
        private readonly bool _optionalWhitespace;

        public NfaMachine(bool optionalWhitespace = true)
        {
            _optionalWhitespace = optionalWhitespace;
            StartState = new NfaState{ClaimState()};
            FinalState = new NfaState{ClaimState()};
        }

        /// <summary>
        /// Subset construction: each distinct reachable set of NFA states gets one DFA state, found
        /// in saverDict by set equality. Sets are explored breadth first from the start set, which
        /// maps onto the DFA's existing start state. Empty moves are removed first, since otherwise
        /// "eps" would be copied as an ordinary token.
        /// </summary>
        public void MakeDfaMachine(DfaMachine dfa)
        {
            RemoveEpsilonTransitions();
            var onDeck = new Queue<NfaState>();
            onDeck.Enqueue((NfaState) GetStartState());
            var saverDict = new Dictionary<NfaState, IMachineState>{{(NfaState)GetStartState(), dfa.GetStartState()}};
            while (onDeck.Any())
            {
                var nfaToken = onDeck.Dequeue();
                var currentDfa = saverDict[nfaToken];
                // A set is final as soon as it holds any final NFA state.
                if (InFinal(nfaToken))
                {
                    dfa.AddFinal(currentDfa);
                }
                foreach (var kvp in AllTransitions(nfaToken))
                {
                    IMachineState nextDfa;
                    if (!saverDict.TryGetValue(kvp.Value, out nextDfa))
                    {
                        onDeck.Enqueue(kvp.Value);
                        nextDfa = dfa.ClaimState();
                        saverDict.Add(kvp.Value, nextDfa);
                    }
                    dfa.Add(currentDfa, kvp.Key, nextDfa);
                }

                // The union of every member's universal targets becomes the DFA fallback for
                // tokens with no explicit entry. AllTransitions has already folded these targets
                // into the explicit entries.
                var temp = nfaToken.Aggregate(new NfaState(), (acc, s) => acc.Union(GetOutTransitions(s, "universal")));
                if (temp.Any())
                {
                    IMachineState nextDfa;
                    if (!saverDict.TryGetValue(temp, out nextDfa))
                    {
                        onDeck.Enqueue(temp);
                        nextDfa = dfa.ClaimState();
                        saverDict.Add(temp, nextDfa);
                    }
                    dfa.AddUniversal(currentDfa, nextDfa);
                }

            }
        }

        public override bool InFinal(IMachineState state)
        {
            var indices = (NfaState) state;
            // Any overlap with FinalState is enough, which is how several final states are
            // supported.
            return indices.Intersect(FinalState).Any();
        }

        public override bool InFailedState(IMachineState state)
        {
            var indices = (NfaState) state;
            // An empty set means no path survives, and that is the failure state.
            return !indices.Any();
        }

        public override IMachineState GetStartState()
        {
            return StartState;
        }

        public NfaState GetFinalState()
        {
            return FinalState;
        }

        /// <summary>
        /// Merges the moves of every member into one token-to-set map. A member's universal targets
        /// are added to every token, from any member, because a universal move fires on each token.
        /// For example, with members {2,3}, where 2 has "a" to {4} and 3 has universal to {5}, the
        /// second loop makes "a" map to {4,5}. With optionalWhitespace, \S and \s also map to the
        /// whole current set, here {2,3}.
        /// </summary>
        private Dictionary<string, NfaState> AllTransitions(NfaState state)
        {
            var result = new Dictionary<string, NfaState>();
            var stateCollection = state.Select(x => _table[x]);
            foreach (var col in stateCollection)
            {
                NfaState universal;
                col.TryGetValue("universal", out universal);
                foreach (var kvp in col.Where((kvp) => !kvp.Key.Equals("universal")))
                {
                    NfaState outSet;
                    if (!result.TryGetValue(kvp.Key, out outSet))
                    {
                        outSet = new NfaState();
                        result.Add(kvp.Key, outSet);
                    }
                    outSet.UnionWith(kvp.Value);
                    if (universal != null)
                    {
                        outSet.UnionWith(universal);
                    }
                }
            }
            foreach (var col in stateCollection)
            {
                NfaState universal;
                if (col.TryGetValue("universal", out universal))
                {
                    foreach (var outSet in result.Values)
                    {
                        outSet.UnionWith(universal);
                    }
                }
            }
            if (_optionalWhitespace)
            {
                NfaState outSet;
                if (!result.TryGetValue("\\S", out outSet))
                {
                    outSet = new NfaState();
                    result.Add("\\S", outSet);
                }
                outSet.UnionWith(state);
                if (!result.TryGetValue("\\s", out outSet))
                {
                    outSet = new NfaState();
                    result.Add("\\s", outSet);
                }
                outSet.UnionWith(state);
            }
            return result;
        }

        public override IMachineState Transition(IMachineState state, string token)
        {
            var nfaState = (NfaState) state;
            // With one member its target set is returned directly. Otherwise every member's
            // targets are unioned into a fresh set.
            if (nfaState.Count == 1)
            {
                return GetOutTransitions(nfaState.First(), token);
            }
            return ((NfaState) state).Aggregate(new NfaState(),
                (acc, curState) =>
                {
                    acc.UnionWith(GetOutTransitions(curState, token));
                    return acc;
                });
        }

        /// <summary>
        /// A state beyond the table has no moves. For \s and \S the universal move is not used, and
        /// with optionalWhitespace the state is added to its own targets. For any other token the
        /// state's universal targets are added.
        /// </summary>
        private NfaState GetOutTransitions(int state, string token)
        {
            if (state >= _table.Count)
            {
                return new NfaState();
            }
            NfaState stateSet;
            if (!_table[state].TryGetValue(token, out stateSet))
            {
                stateSet = new NfaState();
            }

            if (token.Equals("\\s") || token.Equals("\\S"))
            {
                if (_optionalWhitespace)
                {
                    stateSet.Add(state);
                }
            }
            else
            {
                NfaState universal;
                if (_table[state].TryGetValue("universal", out universal))
                {
                    return stateSet.Union(universal);
                }
            }
            return stateSet;
        }

        public void Add(int state, string transition, int toState)
        {
            // An empty move from a state to itself adds nothing, so it is dropped.
            if (transition.Equals("eps") && state == toState)
            {
                return;
            }
            // Rows are created up to the source state, so a move may leave a number above the
            // claimed count. Later ClaimState calls then return numbers after those rows.
            while (_table.Count <= state)
            {
                var bits = new Dictionary<string, NfaState>();
                _table.Add(bits);
            }
            var dict = _table[state];
            NfaState set;
            if (!dict.TryGetValue(transition, out set))
            {
                set = new NfaState();
                dict.Add(transition, set);
            }
            set.Add(toState);
        }

        public int ClaimState()
        {
            int newStateIndex = _table.Count;
            _table.Add(new Dictionary<string, NfaState>());
            return newStateIndex;
        }

        private IEnumerable<int> EnumerateStates()
        {
            return Enumerable.Range(0, _table.Count);
        }

        public bool AddFinalState(int s)
        {
            return FinalState.Add(s);
        }

        /// <summary>
        /// For each state, every non-empty move of the other states in its empty-move closure is
        /// copied onto it, "universal" included. The state also becomes final if the closure holds
        /// a final state. Then every "eps" entry is deleted. For example, 0 eps to 1 and 1 "a" to 2
        /// gives 0 "a" to 2. Closures are computed while the "eps" entries still exist, so the
        /// order in which states are handled does not change them.
        /// </summary>
        public void RemoveEpsilonTransitions()
        {
            foreach (var s in EnumerateStates())
            {
                SortedSet<int> closure;
                closure = EpsilonClosures(s);
                if (closure.Count > 1)
                {
                    if (FinalState.Intersect(closure).Any())
                    {
                        FinalState.Add(s);
                    }
                    foreach (var newState in closure.Where(x => x != s))
                    {
                        foreach (var kvp in NonEpsilonTransitions(newState))
                        {
                            foreach (int o in kvp.Value)
                            {
                                Add(s, kvp.Key, o);
                            }
                        }
                    }
                }
            }
            foreach (var row in _table)
            {
                row.Remove("eps");
            }
        }

        public SortedSet<int> EpsilonClosures(int state)
        {
            // Breadth-first walk over "eps" edges. The result always contains the state itself,
            // and a state queued twice is harmless because visited is a set.
            var onDeck = new Queue<int>();
            onDeck.Enqueue(state);
            var visited = new SortedSet<int>();
            while (onDeck.Any())
            {
                var current = onDeck.Dequeue();
                visited.Add(current);
                NfaState epsEdges;
                if (_table[current].TryGetValue("eps", out epsEdges))
                {
                    foreach (var s in epsEdges.Where(x => !visited.Contains(x)))
                    {
                        onDeck.Enqueue(s);
                    }
                }
            }
            return visited;
        }

        public IEnumerable<KeyValuePair<string, NfaState>> NonEpsilonTransitions(int state)
        {
            // "universal" entries are included, so RemoveEpsilonTransitions copies them like
            // ordinary tokens.
            return _table[state].Where(kvp => !kvp.Key.Equals("eps"));
        }
    }
}
