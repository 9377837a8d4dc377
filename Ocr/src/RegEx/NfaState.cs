/*
 * A sorted set of NFA state numbers that serves both as a machine state and as a dictionary key
 * during subset construction, so equality and hashing go by contents. Union returns one of its own
 * operands when the other is empty, and otherwise a new set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.RegEx
{
    public class NfaState : SortedSet<int>, IMachineState
    {
        public NfaState Union(NfaState other)
        {
            if (!this.Any())
            {
                return other;
            }
            if (!other.Any())
            {
                return this;
            }
            var result = new NfaState();
            result.UnionWith(this);
            result.UnionWith(other);
            return result;
        }

        public override bool Equals(object obj)
        {
            var state = obj as NfaState;
            if (state != null)
            {
                if (Count == state.Count)
                {
                    // Both sets are sorted, so comparing them pairwise in order decides equality.
                    return this.Zip(state, (a, b) => a.Equals(b)).All(x => x);
                }
                return false;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Order-dependent fold, made consistent by the sorted enumeration.
            return this.Aggregate(1, (acc, num) => acc * 397 ^ num);
        }
    }
}
