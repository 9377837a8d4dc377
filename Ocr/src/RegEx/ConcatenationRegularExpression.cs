/*
 * Builds the NFA fragment for parts that match one after another. The constructor flattens nested
 * concatenations into one list, dropping their display names. MakeTable links the parts through
 * intermediate states claimed from the NFA.
 */
using System.Collections.Generic;
using System.Linq;
using Ocr;

namespace Ocr.RegEx
{
    public class ConcatenationRegularExpression : RegularExpressionNode
    {
        readonly List<RegularExpressionNode> _regs = new List<RegularExpressionNode>();
        private readonly string _displayName;

        public ConcatenationRegularExpression(string[] strings, string displayName = null) : this(strings.Select(x => new ConstantRegularExpression(x)), displayName) { }
        public ConcatenationRegularExpression(IEnumerable<RegularExpressionNode> regs, string displayName = null)
        {
            _displayName = displayName;
            foreach (var reg in regs)
            {
                if (reg is ConcatenationRegularExpression concatReg)
                {
                    _regs.AddRange(concatReg._regs);
                }
                else
                {
                    _regs.Add(reg);
                }
            }
        }

        /// <summary>
        /// For parts a, b, c from s to f, it claims q1 and q2, then emits a from s to q1, b from q1
        /// to q2 and c from q2 to f. At least one part is required, because Last throws on an empty
        /// list.
        /// </summary>
        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            var last = startState;
            for (var i = 0; i < _regs.Count - 1; i++)
            {
                var nextState = nfa.ClaimState();
                _regs[i].MakeTable(last, nextState, nfa);
                last = nextState;
            }
            _regs.Last().MakeTable(last, finalState, nfa);
        }

        public override string ToString()
        {
            if (_displayName != null) return _displayName;
            return string.Join("", _regs.Select(r => r.GroupString()));
        }

        /// <summary>
        /// A single string yields its constant node directly rather than a concatenation of one
        /// part.
        /// </summary>
        public static RegularExpressionNode ConcatenateEnum(IEnumerable<string> strings)
        {
            var list = strings.Select(x => new ConstantRegularExpression(x)).ToList();
            if (list.Count == 1) return list.First();
            return new ConcatenationRegularExpression(list);
        }
    }
}
