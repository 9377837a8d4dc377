/*
 * Checks that paired tokens are balanced and properly nested, using a map from each opening token
 * to its closing token. The state is an immutable linked stack of expected closers. An opener
 * pushes its closer, and the expected closer pops it. Any other closer yields a failure state, and
 * a token outside the map leaves the state unchanged. A sequence is final when the stack is empty.
 */
using System.Collections.Generic;

namespace Ocr.RegEx
{
    public class MatchMachine : Machine
    {

        /// <summary>
        /// Each node holds one expected closer and a link to the node below. The node made by the
        /// parameterless constructor has neither and stands for the empty stack.
        /// </summary>
        private class MatchMachineState : IMachineState
        {
            public readonly MatchMachineState Parent;
            public readonly string Value;

            public MatchMachineState()
            {
            }

            MatchMachineState(string str, MatchMachineState parent)
            {
                Value = str;
                Parent = parent;
            }

            public MatchMachineState Push(string str)
            {
                return new MatchMachineState(str, this);
            }

            public MatchMachineState Pop()
            {
                return Parent;
            }

            public string Peek()
            {
                return Value;
            }

            public override bool Equals(object obj)
            {
                var s = obj as MatchMachineState;
                if (s != null)
                {
                    // Two stacks are equal when they hold the same closers in the same order,
                    // compared node by node from the top down to the two empty roots.
                    if (Parent == null && s.Parent == null)
                    {
                        return true;
                    }
                    if (Parent == null && s.Parent != null)
                    {
                        return false;
                    }
                    if (Parent != null && s.Parent == null)
                    {
                        return false;
                    }
                    return Value.Equals(s.Value) && Parent.Equals(s.Parent);
                }
                return false;
            }

            public override int GetHashCode()
            {
                if (Parent == null)
                {
                    return 1;
                }
                // The empty stack hashes to 1, and each node above it mixes its closer into its
                // parent's hash.
                return Parent.GetHashCode() * 397 ^ Value.GetHashCode();
            }
        }

        private class MatchFailState : IMachineState
        {
        }

        private Dictionary<string, string> StartToEnd;
        private HashSet<string> EndStrings;

        public MatchMachine(Dictionary<string, string> matchingPairs)
        {
            StartToEnd = matchingPairs;
            EndStrings = new HashSet<string>();
            // Collects the closers so that Transition can tell a stray closer from an ordinary
            // token.
            foreach (var kvp in StartToEnd)
            {
                EndStrings.Add(kvp.Value);
            }
        }

        public override IMachineState GetStartState()
        {
            return new MatchMachineState();
        }

        public override IMachineState Transition(IMachineState state, string token)
        {
            var currentState = state as MatchMachineState;
            if (currentState != null)
            {
                string end;
                // Openers are checked first, so a token mapped to itself, such as "|" to "|", is
                // always pushed and never pops.
                if (StartToEnd.TryGetValue(token, out end))
                {
                    return currentState.Push(end);
                }
                if (EndStrings.Contains(token))
                {
                    if (token.Equals(currentState.Peek()))
                    {
                        return currentState.Pop();
                    }
                    // A closer that does not match the top fails. This includes a closer on an
                    // empty stack, because the root's Peek gives null and Equals(null) is false.
                    return new MatchFailState();
                }
            }
            // The failure state and tokens outside the pair map pass through unchanged, so a
            // failed run stays failed.
            return state;
        }

        public override bool InFinal(IMachineState state)
        {
            var s = state as MatchMachineState;
            // Only the root has no parent, so this holds exactly when every opener has been
            // closed.
            return s != null && s.Parent == null;
        }

        public override bool InFailedState(IMachineState state)
        {
            return state is MatchFailState;
        }
    }
}
