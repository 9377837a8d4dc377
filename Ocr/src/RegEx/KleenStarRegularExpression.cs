/*
 * Builds the NFA fragment for zero or more repetitions of the inner expression, placed between two
 * states of its own.
 */
using Ocr;

namespace Ocr.RegEx
{
    public class KleenStarRegularExpression : RegularExpressionNode
    {
        private readonly RegularExpressionNode _re;

        public KleenStarRegularExpression(RegularExpressionNode re)
        {
            _re = re;
        }

        public override void MakeTable(int startState, int finalState, NfaMachine nfa)
        {
            var loopStart = nfa.ClaimState();
            var loopEnd = nfa.ClaimState();

            nfa.Add(startState, "eps", loopStart);
            nfa.Add(loopEnd, "eps", finalState);

            _re.MakeTable(loopStart, loopEnd, nfa);

            // The start-to-final edge allows zero passes, and the loopEnd-to-loopStart edge allows
            // more. Looping on private states keeps the back edge from reaching other fragments
            // that share these endpoints, as union alternatives do.
            nfa.Add(startState, "eps", finalState);
            nfa.Add(loopEnd, "eps", loopStart);
        }

        public override string ToString()
        {
            return _re.GroupString() + "*";
        }
    }
}
