/*
 * Builds the NFA fragment for alternatives by placing every alternative between the same start and
 * final states. The constructor flattens nested unions into one list and drops their display
 * names. Optionals are kept as single members so they still print with "?".
 */
using System.Collections.Generic;
using System.Linq;
using Ocr;

namespace Ocr.RegEx
{
    public class UnionRegularExpression : RegularExpressionNode
    {
        readonly List<RegularExpressionNode> _regs = new List<RegularExpressionNode>();
        private readonly string _displayName;
        public UnionRegularExpression(string[] strings, string displayName = null) : this(strings.Select(x => new ConstantRegularExpression(x)), displayName) { }
        public UnionRegularExpression(params RegularExpressionNode[] regs) : this(regs.ToList()) { }

        public UnionRegularExpression(IEnumerable<RegularExpressionNode> regs, string displayName = null)
        {
            _displayName = displayName;
            foreach (var b in regs)
            {
                // Without this check, an optional member would be split into its inner expression
                // and its "eps" member, and its "?" form would be lost.
                if (b is UnionRegularExpression &&
                    !(b is OptionalRegularExpression))
                {
                    var reg = b as UnionRegularExpression;
                    _regs.AddRange(reg._regs);
                }
                else
                {
                    _regs.Add(b);
                }
            }
        }

        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            foreach (var regexp in _regs)
            {
                regexp.MakeTable(startState, finalState, nfa);
            }
        }

        public override string ToString()
        {
            if (_displayName != null) return _displayName;
            return string.Join("|", _regs.Select(r => r.GroupString()));
        }
    }
}
