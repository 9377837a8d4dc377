using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// A grid between two tall brackets, given as rows of cells of character boxes. Written as
    /// startMatrix, the cells of each row joined by delimElement, the rows joined by delimRow, and
    /// endMatrix; the brackets are not written.
    /// </summary>
    public class MatrixBox : Box
    {
        public readonly List<List<List<CharacterBox>>> Rows;
        private readonly Box _leftBracket;
        private readonly Box _rightBracket;

        public MatrixBox(Box leftBracket, Box rightBracket, List<List<List<CharacterBox>>> rows) : base(UnionBounds(leftBracket, rightBracket))
        {
            _leftBracket = leftBracket;
            _rightBracket = rightBracket;
            Rows = rows;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return _leftBracket.Concat(Rows.SelectMany(row => row.SelectMany(cell => cell.SelectMany(box => box)))).Concat(_rightBracket).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return new Marker(Marker.StartMatrix, Left, this);
            for (int row = 0; row < Rows.Count; row++)
            {
                if (row > 0)
                {
                    yield return new Marker(Marker.DelimRow);
                }
                for (int cell = 0; cell < Rows[row].Count; cell++)
                {
                    if (cell > 0)
                    {
                        yield return new Marker(Marker.DelimElement);
                    }
                    foreach (var item in Rows[row][cell].SelectMany(box => box.EnumerateNeighborFormat()))
                    {
                        yield return item;
                    }
                }
            }
            yield return new Marker(Marker.EndMatrix, Right, this);
        }
    }
}
