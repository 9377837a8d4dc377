/*
 * Holds one of two fixed layer stacks and runs them: a character classifier over a 32×32 image
 * plus one extra input, or a small 5-input, 3-output net scoring a pair of boxes for exponent
 * placement. Weights come from an embedded resource or a file via LoadWeights; the public scoring
 * methods load inputs, run Calculate through every layer in order, and read the last layer's
 * nodes. All layers' nodes are shared state, so each scoring method holds a lock on the instance
 * from loading inputs through reading outputs.
 */
using Ocr.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Ocr.NeuralNetwork
{
    /// <summary>
    /// A ToNeuronIndex of int.MaxValue marks a bias entry that adds its weight alone.
    /// </summary>
    public struct Connection
    {
        public int ToNeuronIndex;
        public int ToWeightIndex;
        public Connection(int toNeuronIndex, int toWeightIndex)
        {
            ToNeuronIndex = toNeuronIndex;
            ToWeightIndex = toWeightIndex;
        }
    }

    public class Network
    {
        public AlternateInputLayer AltInput;
        public bool CharNetwork;

        /// <summary>
        /// Maps each output index of the character network to its label; its count, 61, sets the
        /// size of the final layer.
        /// </summary>
        public static Dictionary<byte, string> IdToChar = new Dictionary<byte, string>
        {
            { 0,"0" }, { 1,"1" }, { 2,"2" }, { 3,"3" }, { 4,"4" }, { 5,"5" }, { 6,"6" }, { 7,"7" }, { 8,"8" }, { 9,"9" },

            { 10,"a" }, { 11,"b" }, { 12,"c" }, { 13,"d" }, { 14,"e" }, { 15,"f" }, { 16,"g" }, { 17,"h" }, { 18,"i" }, { 19,"k" }, { 20,"l" }, { 21,"m" }, { 22,"n" }, { 23,"o" }, { 24,"p" }, { 25,"q" }, { 26,"r" }, { 27,"s" }, { 28,"t" }, { 29,"u" }, { 30,"w" }, { 31,"x" }, { 32,"y" }, { 33,"z" }, { 34,"π" },
            { 35,"+" }, { 36,"(" }, { 37,")" }, { 38,"." }, { 39,"<" }, { 40,">" }, { 41,"<=" }, { 42,">=" }, 
            { 43,"times" }, { 44,"|" }, { 45,"," }, { 46,";" }, { 47,"/" }, { 48,"∫" }, { 49,"{" }, { 50,"}" }, { 51,"[" }, { 52,"]" }, { 53,"θ" },
            { 54, "j" }, { 55, "v" }, { 56, "A" }, { 57, "B" }, { 58, "R" }, { 59, "=" },
            { 60, "split"}
        };

        /// <summary>
        /// Built from IdToChar in the static constructor; ToDictionary would throw if two indices
        /// shared a label.
        /// </summary>
        public static Dictionary<string, byte> CharToId = null;

        /// <summary>
        /// Labels that rule out outputs 1 or 2 in GetExponentScores.
        /// </summary>
        public static string[] zeroStartExponentA = { ",", "=", "(", "+", "-", ".", "/", "times" };
        public static string[] zeroStartExponentB = { ",", "=", ")", "/", "times" };
        public static string[] zeroEndExponentA = { ",", "=", "(", "+", "-", ".", "/", "times" };

        static Network()
        {
            CharToId = IdToChar.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
        }

        public void LoadWeights(byte[] buffer)
        {
            int littleEndianNumberSize = 1;
            int doubleSize = 8;
            // Each record is one byte of layer index followed by an eight-byte double in machine
            // byte order.
            int bytesPerWeight = littleEndianNumberSize + doubleSize;

            byte layerNumber = 0;
            int weightIdx = 0;
            for (int i = 0; i < buffer.Length; i += bytesPerWeight)
            {
                // The weight index restarts only when the layer byte changes, so one layer's
                // records must be contiguous: layer bytes 1, 1, 4 set layer 1 weights 0 and 1,
                // then layer 4 weight 0.
                if (buffer[i] != layerNumber)
                {
                    weightIdx = 0;
                    layerNumber = buffer[i];
                }

                byte[] weightArray = new byte[doubleSize];
                for (int j = 0; j < doubleSize; j++)
                {
                    // A buffer length that is not a multiple of nine reads past the end and
                    // throws.
                    weightArray[j] = buffer[i + j + littleEndianNumberSize];
                }

                Layers[buffer[i]].SetWeight(weightIdx, BitConverter.ToDouble(weightArray, 0));
                weightIdx++;
            }
        }

        public void LoadWeights(string fileName = null)
        {
            // Without a file name, the embedded weights for the current network kind are used.
            byte[] buffer = CharNetwork ? Resources.weights_bin : Resources.FullyConnected_Exponent;

            LoadWeights(fileName == null ? buffer : File.ReadAllBytes(fileName));
        }

        public List<Layer> Layers = new List<Layer>();

        public Network(bool isCharNetwork = true)
        {
            CharNetwork = isCharNetwork;
            if (CharNetwork)
            {
                Layers.Add(new InputImage(32, 32));
                // 32 - 5 + 1 = 28, so six 28×28 maps; sampling halves them to 14×14, 6·14·14 =
                // 1176 nodes, and one extra input makes 1177.
                Layers.Add(new FeatureLayer((InputImage)Layers[0], 6, 5, 28));
                Layers.Add(new SampleLayer(6, 2, 14));
                Layers.Add(new AlternateInputLayer(1176, 1));
                Layers.Add(new FullyConnectedLayer(250, 1177));
                Layers.Add(new FullyConnectedLayer(125, 250));
                Layers.Add(new FullyConnectedLayerSoftMax(IdToChar.Count, 125));
                // Assigned only for the character network.
                AltInput = (AlternateInputLayer)Layers[3];
            }
            else
            {
                Layers.Add(new InputImage(5, 1));
                Layers.Add(new FullyConnectedLayer(5, 5));
                Layers.Add(new FullyConnectedLayerSoftMax(3, 5));
            }
        }

        public void LoadBox(PageImage pi, Box box, int orientation = 0)
        {
            byte[] padedMnist = InputImage.BoxToMNIST(pi, box);

            byte[] orientedPaddedMnist = new byte[32 * 32];
            for (int i = 0; i < padedMnist.Length; ++i)
            {
                byte data = padedMnist[i];
                int x, y;
                switch (orientation)
                {
                    case 90:
                        // Quarter turn clockwise: source top-left (0, 0) lands at (27, 0).
                        x = InputImage.MnistSide - (i / InputImage.MnistSide) - 1;
                        y = i % InputImage.MnistSide;
                        break;
                    case 180:
                        x = InputImage.MnistSide - (i % InputImage.MnistSide) - 1;
                        y = InputImage.MnistSide - (i / InputImage.MnistSide) - 1;
                        break;
                    case 270:
                        x = i / InputImage.MnistSide;
                        y = InputImage.MnistSide - (i % InputImage.MnistSide) - 1;
                        break;
                    default:
                        x = i % InputImage.MnistSide;
                        y = i / InputImage.MnistSide;
                        break;
                }

                // Shifted by 2 into the 32×32 array, leaving a 2-pixel border of zero bytes.
                orientedPaddedMnist[2 + x + (2 + y) * 32] = data;
            }

            LoadInputs(orientedPaddedMnist, box.GetAltInputs(pi));
        }

        public void LoadInputs(byte[] paddedMnist, double[] altInputs)
        {
            InputImage inputLayer = (InputImage)Layers[0];
            inputLayer.ClearValues();
            for (int y = 0; y < inputLayer.Height; y++)
            {
                for (int x = 0; x < inputLayer.Width; x++)
                {
                    // Byte 0 becomes -1 and 255 becomes 1; paddedMnist needs Width·Height entries.
                    double arg = paddedMnist[x + y * inputLayer.Width] / 255.0 * 2.0 - 1.0;
                    inputLayer.SetValue(x, y, arg);
                }
            }
            AltInput.AltInput = altInputs;
        }

        public void Calculate(bool softmax = true)
        {
            Layer prev = Layers[0];
            for (int i = 1; i < Layers.Count; i++)
            {
                Layers[i].Calculate(prev);
                // With softmax false, only the last layer keeps its raw sums.
                if (softmax || i < Layers.Count - 1)
                    Layers[i].ApplyActivationFunction();
                prev = Layers[i];
            }
        }

        public double[] GetExponentScores(Box a, string labelA, Box b, string labelB)
        {
            if (a.Height() <= 1 && b.Height() <= 1)
            {
                // Neither box is tall enough to judge, so the third output gets all the weight
                // without running the network.
                return new[] { double.Epsilon, double.Epsilon, 1 };
            }

            lock (this)
            {
                // Replaces the input node array with the pair features, each v mapped to 2v - 1.
                Layers[0].Nodes = a.GetExpoNetInput(labelA, b, labelB).Select(x => 2 * x - 1).ToArray();
                Calculate();

                // Restrict the output to choices not in conflict with the given labels
                bool impossibleZeroStartExponent = zeroStartExponentA.Contains(labelA) || zeroStartExponentB.Contains(labelB);
                bool impossibleZeroEndExponent = zeroEndExponentA.Contains(labelA);

                Layer l = Layers.Last();
                // For example labelA "=" appears in both lists, zeroing outputs 1 and 2.
                if (impossibleZeroStartExponent) l.Nodes[1] = 0;
                if (impossibleZeroEndExponent) l.Nodes[2] = 0;

                // A copy, so later runs do not change the returned scores.
                return (double[])l.Nodes.Clone();
            }
        }

        public Dictionary<string, double> GetRawNnScores(PageImage pi, Box box)
        {
            lock (this)
            {
                LoadBox(pi, box);
                // Skips the final activation so the scores are raw sums.
                Calculate(false);

                double[] out1 = Layers.Last().Nodes;

                Dictionary<string, double> ret = new Dictionary<string, double>();
                for (int i = 0; i < out1.Count(); i++)
                {
                    ret.Add(IdToChar[(byte)i], out1[i]);
                }

                return ret;
            }
        }

        ///<summary>Given an "Image" (properly formatted) gives the set of possible characters the numeral is in which could be.
        ///The key is the character the number could be, the value is the weight associated with the character: low -> impossible, high -> likely
        ///</summary>
        public Dictionary<string, double> OutputDictionary(PageImage pv, Box box, int orientation = 0)
        {
            lock (this)
            {
                LoadBox(pv, box, orientation);
                Calculate();

                double[] out1 = Layers.Last().Nodes;

                for (int i = 0; i < out1.Count(); i++)
                {
                    // Negative scores are clipped to 0 in the last layer's own node array.
                    if (out1[i] < 0)
                        out1[i] = 0;
                }

                Dictionary<string, double> ret = new Dictionary<string, double>();
                // The last layer needs at least IdToChar.Count nodes.
                for (int i = 0; i < IdToChar.Count; i++)
                {
                    ret.Add(IdToChar[(byte)i], out1[i]);
                }

                return ret;
            }
        }
    }
}
