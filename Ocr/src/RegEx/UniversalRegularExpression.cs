/*
 * Emits a single edge labelled "universal" from the start state to the final state, printed as
 * ".".
 */
using Ocr;

namespace Ocr.RegEx
{
    public class UniversalRegularExpression : RegularExpressionNode
    {
        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            nfa.Add(startState, "universal", finalState);
        }

        public override string ToString()
        {
            return ".";
        }
    }
}
