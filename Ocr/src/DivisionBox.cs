/*
 * Represents a division sign built from a line and two dots, taking its bounds from an enclosing
 * character box and fixing its label to ÷ with probability 1. It enumerates its components as top
 * dot, line, bottom dot, but offers itself as a single neighbor-format item.
 */
using System.Collections.Generic;

namespace Ocr
{
    public class DivisionBox : Box
    {
        private ConnectedComponentBox _topDot;
        private ConnectedComponentBox _bottomDot;
        private ConnectedComponentBox _line;
        
        public DivisionBox(CharacterBox characterBox, ConnectedComponentBox line, ConnectedComponentBox top, ConnectedComponentBox bottom) :
            base(characterBox.Left, characterBox.Top, characterBox.Right, characterBox.Bottom) {
                _line = line;
                _topDot = top;
                _bottomDot = bottom;
                BestString = "÷";
                ProbabilityDictionary = new Dictionary<string, double> { { "÷", 1 } };
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator() {
            yield return _topDot;
            yield return _line;
            yield return _bottomDot;
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat() {
            yield return this;
        }
    }
}
