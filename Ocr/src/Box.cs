using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ocr
{
    /// <summary>
    /// A rectangle of the page with the connected components inside it. Bounds are inclusive pixel
    /// coordinates, so a box from Left 10 to Right 14 is 5 pixels wide. Boxes sort left to right,
    /// which is the reading order ExpressionBox keeps.
    /// </summary>
    public abstract class Box : IEnumerable<ConnectedComponentBox>, INeighborFormatItem, IComparable<Box>
    {
        // Lowercase letters sit between the baseline and the x-height line, which is about this
        // fraction of the cap height; descenders reach about DescenderRatio below the baseline.
        private const double XHeightRatio = 0.65;
        private const double DescenderRatio = 0.3;
        private static readonly HashSet<string> XHeightLabels = new HashSet<string> { "a", "c", "e", "m", "n", "o", "r", "s", "u", "v", "w", "x", "z", "π", "+", "<", ">", "<=", ">=", "times" };
        private static readonly HashSet<string> DescenderLabels = new HashSet<string> { "g", "p", "q", "y" };

        private static long _boxCount;
        private readonly long _id = Interlocked.Increment(ref _boxCount);

        public int Left, Top, Right, Bottom;

        public Dictionary<string, double> ProbabilityDictionary;

        public string BestString;

        /// <summary>
        /// Ink-to-paper range of the box, 0..1, measured when the box is scaled for the network.
        /// </summary>
        public double Contrast;

        private string _label;

        // Exponent scores towards each following box: [none, start, end].
        private readonly Dictionary<Box, double[]> _exponentProbabilities = new Dictionary<Box, double[]>();

        protected Box(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        protected Box(Tuple<int, int, int, int> bounds) : this(bounds.Item1, bounds.Item2, bounds.Item3, bounds.Item4) { }

        /// <summary>
        /// The union of the parts that hold any component; empty parts (such as a missing root
        /// index) are left out.
        /// </summary>
        protected static Tuple<int, int, int, int> UnionBounds(params Box[] parts)
        {
            var filled = parts.Where(part => part.Any()).ToList();
            return Tuple.Create(filled.Min(x => x.Left), filled.Min(x => x.Top), filled.Max(x => x.Right), filled.Max(x => x.Bottom));
        }

        public abstract IEnumerator<ConnectedComponentBox> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public abstract IEnumerable<INeighborFormatItem> EnumerateNeighborFormat();

        public int CompareTo(Box other)
        {
            if (ReferenceEquals(this, other)) return 0;
            int result = Left.CompareTo(other.Left);
            if (result == 0) result = Top.CompareTo(other.Top);
            if (result == 0) result = Right.CompareTo(other.Right);
            if (result == 0) result = Bottom.CompareTo(other.Bottom);
            // Distinct boxes never compare equal, so a sorted set keeps both.
            return result != 0 ? result : _id.CompareTo(other._id);
        }

        public int Width()
        {
            return Right - Left + 1;
        }

        public int Height()
        {
            return Bottom - Top + 1;
        }

        public int Area()
        {
            return Width() * Height();
        }

        public int CenterX()
        {
            return (Left + Right) / 2;
        }

        /// <summary>
        /// Width over height: above 1 for wide boxes, below 1 for tall ones.
        /// </summary>
        public double Ratio()
        {
            return Width() / (double)Height();
        }

        public bool Overlaps(Box box)
        {
            return Left <= box.Right && box.Left <= Right;
        }

        public bool OverlapsVertically(Box box)
        {
            return Top <= box.Bottom && box.Top <= Bottom;
        }

        /// <summary>
        /// True when the horizontal spans share more than half the narrower width, so the two are
        /// stacked parts of one symbol (the bar and digits of a fraction, the lines of "=").
        /// </summary>
        public bool OverlapsSignificantly(Box box)
        {
            int overlap = Math.Min(Right, box.Right) - Math.Max(Left, box.Left) + 1;
            return overlap * 2 > Math.Min(Width(), box.Width());
        }

        /// <summary>
        /// A box made of exactly one component typed as a horizontal line.
        /// </summary>
        public bool IsHorizontalLine()
        {
            var components = this.Take(2).ToList();
            return components.Count == 1 && components[0].Type == ConnectedComponentBox.CcType.HorizontalLine;
        }

        public bool IsDot()
        {
            return GetBestLabel() == ".";
        }

        public bool IsCenterDot()
        {
            return GetBestLabel() == "centerDot";
        }

        public bool IsDotOrComma()
        {
            string label = GetBestLabel();
            return label == "." || label == ",";
        }

        // The recognised label: the top of the probability dictionary, or BestString when there is
        // no dictionary yet.
        private string GetBestLabel()
        {
            if (ProbabilityDictionary != null && ProbabilityDictionary.Any())
            {
                return ProbabilityDictionary.OrderByDescending(x => x.Value).First().Key;
            }
            return BestString;
        }

        public Dictionary<string, double> GetProbabilityDictionary()
        {
            return ProbabilityDictionary;
        }

        public string GetLabel()
        {
            return _label ?? GetBestLabel();
        }

        public void SetLabel(string newLabel)
        {
            _label = newLabel;
        }

        public double ProbLetter()
        {
            return SumProbabilities(label => NeighborTable.GetBestStringType(label) == "letter");
        }

        public double ProbNonLetter()
        {
            return SumProbabilities(label => NeighborTable.GetBestStringType(label) != "letter");
        }

        public double ProbDigit()
        {
            return SumProbabilities(label => NeighborTable.GetBestStringType(label) == "digit");
        }

        private double SumProbabilities(Func<string, bool> labelFilter)
        {
            if (ProbabilityDictionary == null)
            {
                return 0;
            }
            return ProbabilityDictionary.Where(kvp => labelFilter(kvp.Key)).Sum(kvp => kvp.Value);
        }

        /// <summary>
        /// Makes the box certain of one label, e.g. the letters of a recognised "log".
        /// </summary>
        public void ForceCharacter(string label)
        {
            ProbabilityDictionary = new Dictionary<string, double> { { label, 1.0 } };
            BestString = label;
        }

        /// <summary>
        /// The row of the baseline the glyph with this label stands on. Letters with descenders reach
        /// below it; everything else ends on it.
        /// </summary>
        public int FindBaseline(string label)
        {
            if (label != null && DescenderLabels.Contains(label))
            {
                return Top + (int)Math.Round((Height() - 1) * XHeightRatio / (XHeightRatio + DescenderRatio));
            }
            if (label == "j")
            {
                return Top + (int)Math.Round((Height() - 1) / (1 + DescenderRatio));
            }
            return Bottom;
        }

        /// <summary>
        /// The row of the cap line for the glyph with this label. For lowercase letters without
        /// ascenders it lies above the box, as the box only reaches the x-height.
        /// </summary>
        public int FindCapLine(string label)
        {
            if (label != null && XHeightLabels.Contains(label))
            {
                return Bottom - (int)Math.Round((Height() - 1) / XHeightRatio);
            }
            if (label != null && DescenderLabels.Contains(label))
            {
                return FindBaseline(label) - (int)Math.Round((Height() - 1) / (XHeightRatio + DescenderRatio));
            }
            return Top;
        }

        /// <summary>
        /// The size of the box in characters, capped at 1: a dot gives about 0.15, a letter 1.
        /// </summary>
        public double GetCharScaleValue(int charScale)
        {
            return Math.Min(1.0, Math.Max(Width(), Height()) / (double)charScale);
        }

        /// <summary>
        /// The extra input of the character network: the box size in characters, drawn towards the
        /// neutral 0.5 while the character scale rests on few samples.
        /// </summary>
        public double[] GetAltInputs(PageImage pi)
        {
            double confidence = pi.GetCurrentCharScaleConfidence();
            return new[] { confidence * GetCharScaleValue(pi.CharScale) + (1 - confidence) * 0.5 };
        }

        /// <summary>
        /// The five inputs of the exponent network for this box followed by box b, each in 0..1:
        /// the cap line and baseline offsets, the gap, and the height and width of b, all measured
        /// in this box's letter height.
        /// </summary>
        public IEnumerable<double> GetExpoNetInput(string labelA, Box b, string labelB)
        {
            int capA = FindCapLine(labelA), baseA = FindBaseline(labelA);
            int capB = b.FindCapLine(labelB), baseB = b.FindBaseline(labelB);
            double height = Math.Max(1, baseA - capA);
            return new[]
                   {
                       (capB - capA) / height,
                       (baseB - baseA) / height,
                       (b.Left - Right) / height,
                       (baseB - capB) / height,
                       b.Width() / height
                   }.Select(x => 0.5 + 0.5 * x / (1 + Math.Abs(x)));
        }

        public void SetExponentProbabilities(Box next, double start, double end, double none)
        {
            _exponentProbabilities[next] = new[] { none, start, end };
        }

        // NaN when no exponent scores were set towards this box yet.
        private double GetExponentProbability(Box next, int index)
        {
            double[] scores;
            return _exponentProbabilities.TryGetValue(next, out scores) ? scores[index] : double.NaN;
        }

        public double GetNoExpProbability(Box next)
        {
            return GetExponentProbability(next, 0);
        }

        public double GetStartExpProbability(Box next)
        {
            return GetExponentProbability(next, 1);
        }

        public double GetEndExpProbability(Box next)
        {
            return GetExponentProbability(next, 2);
        }

        /// <summary>
        /// Splits every component by firstFunc(x, y); either side is null when it gets no pixels.
        /// </summary>
        public virtual Tuple<Box, Box> SplitOnFunction(Func<int, int, bool> firstFunc)
        {
            CharacterBox first = new CharacterBox(), second = new CharacterBox();
            foreach (ConnectedComponentBox component in this)
            {
                Tuple<Box, Box> parts = component.SplitOnFunction(firstFunc);
                if (parts.Item1 != null) first.Add((ConnectedComponentBox)parts.Item1);
                if (parts.Item2 != null) second.Add((ConnectedComponentBox)parts.Item2);
            }
            return new Tuple<Box, Box>(first.Any() ? first : null, second.Any() ? second : null);
        }

        /// <summary>
        /// Cuts the box along the seams (one x per row, from Top down) into the pieces between
        /// them, left to right. Pixels on a seam go to its right. A seam that leaves one side
        /// empty cuts nothing, so a box without a real cut comes back whole.
        /// </summary>
        public List<Box> SplitOnSeams(IEnumerable<int[]> seams)
        {
            var pieces = new List<Box>();
            Box rest = this;
            int top = Top;
            foreach (int[] seam in seams.OrderBy(s => s.Average()))
            {
                Tuple<Box, Box> split = rest.SplitOnFunction((x, y) => x < seam[y - top]);
                if (split.Item1 == null || split.Item2 == null)
                {
                    continue;
                }
                pieces.Add(split.Item1);
                rest = split.Item2;
            }
            pieces.Add(rest);
            return pieces;
        }

        /// <summary>
        /// Adds this box as one edge leaving curNode and returns the node after it.
        /// </summary>
        public Graph.Node ToGraph(Graph.Node curNode)
        {
            var newNode = new Graph.Node();
            curNode.AddOutEdge(new Graph.Edge(this, curNode, newNode, 1.0));
            return newNode;
        }
    }
}
