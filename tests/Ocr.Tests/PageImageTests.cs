/*
 * Draws greyscale pages in code, one byte per pixel stored row by row, with 255 for white and 0
 * for ink. Each page goes through PageImage.FindMath, and the test compares the labels that come
 * out. Two tests pass a RecognitionEngine built from CertainOf, so the labels they assert do not
 * depend on the shipped weights. The other two use the default engine and keep only the marker
 * tokens. One test also checks that a page stored on its side reads the same once it is turned
 * back.
 */
using System.IO;
using System.Linq;
using Ocr.NeuralNetwork;
using Ocr.Parser;
using Xunit;

namespace Ocr.Tests
{
    /// <summary>
    /// Image to tokens. The shipped network weights are placeholders, so the characters they read
    /// are arbitrary; these tests check the layout (segmentation into a fraction) and use, where
    /// labels are asserted, a network built here that reads every glyph as "4".
    /// </summary>
    public class PageImageTests
    {
        /// <summary>
        /// Every page here is indexed as x + y * Width.
        /// </summary>
        private const int Width = 160, Height = 100;

        // Two rings over a bar over one ring, black on white.
        private static byte[] MakeFraction()
        {
            var grey = Enumerable.Repeat((byte)255, Width * Height).ToArray();
            // Each ring is 13 pixels wide and 21 tall, so the two numerator rings, the 41 pixel
            // bar and the one denominator ring read as 44 over 4.
            Ring(grey, 64, 16, 76, 36);
            Ring(grey, 84, 16, 96, 36);
            Fill(grey, 60, 45, 100, 47);
            Ring(grey, 74, 56, 86, 76);
            return grey;
        }

        // A root sign (tick, long stroke, top bar) over two rings.
        private static byte[] MakeRadical()
        {
            var grey = Enumerable.Repeat((byte)255, Width * Height).ToArray();
            int[][] strokes = { new[] { 40, 55, 46, 50 }, new[] { 46, 50, 54, 78 }, new[] { 54, 78, 64, 20 }, new[] { 64, 20, 120, 20 } };
            foreach (int[] s in strokes)
            {
                // The step count is the larger of the x and y spans, so each step moves at most
                // one pixel along each axis. Each point is stamped as a 3 by 3 square, which keeps
                // the stroke joined. The tick from (40, 55) to (46, 50), for example, takes 6
                // steps.
                int steps = System.Math.Max(System.Math.Abs(s[2] - s[0]), System.Math.Abs(s[3] - s[1]));
                for (int i = 0; i <= steps; i++)
                {
                    // C# integer division truncates toward zero, so on the falling strokes the
                    // positions are rounded toward the start point.
                    int x = s[0] + (s[2] - s[0]) * i / steps, y = s[1] + (s[3] - s[1]) * i / steps;
                    Fill(grey, x - 1, y - 1, x + 1, y + 1);
                }
            }
            Ring(grey, 74, 32, 86, 52);
            Ring(grey, 94, 32, 106, 52);
            return grey;
        }

        /// <summary>
        /// Each ring is a frame three pixels thick, and its edges are inclusive.
        /// </summary>
        private static void Ring(byte[] grey, int left, int top, int right, int bottom)
        {
            Fill(grey, left, top, right, top + 2);
            Fill(grey, left, bottom - 2, right, bottom);
            Fill(grey, left, top, left + 2, bottom);
            Fill(grey, right - 2, top, right, bottom);
        }

        private static void Fill(byte[] grey, int left, int top, int right, int bottom)
        {
            for (int y = top; y <= bottom; y++)
                for (int x = left; x <= right; x++)
                    grey[x + y * Width] = 0;
        }

        // Weights in the layout Network.LoadWeights reads: all zero except the output bias of one label.
        private static byte[] CertainOf(string label)
        {
            var network = new Network(true);
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // output is the index of the last layer.
            int output = network.Layers.Count - 1;
            // This assumes that each output node owns a run of weights one longer than the
            // previous layer's node count, with its bias first. With 50 nodes in that layer, for
            // example, label id 3 puts the bias at 3 * 51 = 153.
            int biasIndex = Network.CharToId[label] * (network.Layers[output - 1].Nodes.Length + 1);
            for (int layer = 0; layer < network.Layers.Count; layer++)
            {
                for (int i = 0; i < network.Layers[layer]._weights.Length; i++)
                {
                    // Each weight is written as its layer's index in one byte, then as an 8-byte
                    // double, for every weight of every layer in order.
                    writer.Write((byte)layer);
                    // Every other weight is zero, so every glyph gives 20 for this label and 0 for
                    // all the others, and each glyph is read as this label.
                    writer.Write(layer == output && i == biasIndex ? 20.0 : 0.0);
                }
            }
            return stream.ToArray();
        }

        private static string Tokens(PageImage pageImage)
        {
            return string.Join(" ", pageImage.FindMath().Select(item => item.GetLabel()));
        }

        [Fact]
        public void FractionImageBecomesFractionTokens()
        {
            var engine = new RecognitionEngine(CertainOf("4"));
            string tokens = Tokens(new PageImage(MakeFraction(), Width, Height, engine));
            Assert.Equal("startExpression startFrac 4 4 delimFrac 4 endFrac endExpression", tokens);
            Assert.Equal("{44}/{4}", NeighborFormatParser.AsciiMath(tokens));

            // The same page stored turned a quarter clockwise reads the same when turned back.
            var upright = MakeFraction();
            // The turned page is Height wide and Width tall. The pixel at (x, y) moves to column
            // Height - 1 - y and row x, which is a quarter turn clockwise.
            var turned = new byte[upright.Length];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    turned[(Height - 1 - y) + x * Height] = upright[x + y * Width];
            // Width and height are swapped here, and 270 tells PageImage to turn the page back to
            // upright.
            Assert.Equal(tokens, Tokens(new PageImage(turned, Height, Width, engine, 270)));
        }

        [Fact]
        public void RootImageBecomesRadicalTokens()
        {
            string tokens = Tokens(new PageImage(MakeRadical(), Width, Height, new RecognitionEngine(CertainOf("4"))));
            // The root has nothing before delimRad, and the two rings, each read as 4, come
            // between delimRad and endRad.
            Assert.Equal("startExpression startRad delimRad 4 4 endRad endExpression", tokens);
            Assert.Equal("sqrt{44}", NeighborFormatParser.AsciiMath(tokens));
        }

        [Fact]
        public void ShippedResourcesFindTheFractionLayout()
        {
            // The shipped weights read characters arbitrarily, so the test keeps only the marker
            // tokens. Only the fraction's structure is asserted: two 14 by 24 frames split by a 51
            // pixel bar.
            const int width = 300, height = 150;
            var grey = Enumerable.Repeat((byte)255, width * height).ToArray();
            foreach (var (left, top, right, bottom) in new[] { (140, 40, 153, 42), (140, 61, 153, 63), (140, 40, 142, 63), (151, 40, 153, 63),
                                                               (125, 72, 175, 74),
                                                               (140, 83, 153, 85), (140, 104, 153, 106), (140, 83, 142, 106), (151, 83, 153, 106) })
                for (int y = top; y <= bottom; y++)
                    for (int x = left; x <= right; x++)
                        grey[x + y * width] = 0;

            var tokens = Tokens(new PageImage(grey, width, height)).Split(' ');
            Assert.Equal(new[] { "startExpression", "startFrac", "delimFrac", "endFrac", "endExpression" },
                         tokens.Where(token => Marker.MarkerStrings.Contains(token)));
        }

        [Fact]
        public void AGrainyPhotoOfOddSizeIsSmoothedAndFindsTheFractionLayout()
        {
            // Grain of 0..40 grey levels makes the page noisy, so it is averaged in 2x2 blocks
            // first; width and height are odd, so the last blocks are cut short.
            const int width = 301, height = 151;
            // A fixed seed makes the grain the same on every run. The paper lands between 215 and
            // 255, and the ink between 0 and 40.
            var random = new System.Random(1);
            var grey = Enumerable.Range(0, width * height).Select(i => (byte)(255 - random.Next(41))).ToArray();
            foreach (var (left, top, right, bottom) in new[] { (140, 40, 153, 42), (140, 61, 153, 63), (140, 40, 142, 63), (151, 40, 153, 63),
                                                               (125, 72, 175, 74),
                                                               (140, 83, 153, 85), (140, 104, 153, 106), (140, 83, 142, 106), (151, 83, 153, 106) })
                for (int y = top; y <= bottom; y++)
                    for (int x = left; x <= right; x++)
                        grey[x + y * width] = (byte)random.Next(41);

            var tokens = Tokens(new PageImage(grey, width, height)).Split(' ');
            Assert.Equal(new[] { "startExpression", "startFrac", "delimFrac", "endFrac", "endExpression" },
                         tokens.Where(token => Marker.MarkerStrings.Contains(token)));
        }
    }
}
