/*
 * A convolution feature map: each output cell sums one shared square kernel per input map over a
 * window of every input map, adds a single bias and passes the total through Sigmoid.
 * InitializeWeights fills the kernel before Apply is used. Apply reads a window from every input
 * map, so each must be at least as large as the first one, whose width sets the output width.
 */
using System;
using System.Linq;

namespace Ocr.NeuralNetwork
{
    public class ConvolutionMap : FeatureMap
    {
        public int KernalSize;
        public FeatureMap[] InputFeatureMaps;

        /// <summary>
        /// Indexed [input map, kernel row, kernel column]; the first dimension matches
        /// InputFeatureMaps.
        /// </summary>
        public double[,,] Kernal;

        public double bias;
        int _offset;

        /// <summary>
        /// Output width is the input width minus the kernel plus one, e.g. 32 with a 5 kernel gives 28.
        /// </summary>
        public ConvolutionMap(int kernalSize, params FeatureMap[] featureMaps)
            : base(featureMaps.First().Width - kernalSize + 1)
        {
            KernalSize = kernalSize;
            InputFeatureMaps = featureMaps;
            _offset = kernalSize / 2;
            Kernal = new double[featureMaps.Length, kernalSize, kernalSize];
        }

        public void InitializeWeights(Random rnd)
        {
            bias = 0;
            for (int i = 0; i < InputFeatureMaps.Length; i++)
            {
                for (int x = 0; x < KernalSize; x++)
                {
                    for (int y = 0; y < KernalSize; y++)
                    {
                        // Uniform in -2.4..2.4 divided by the fan-in, so a 5 kernel over 6 maps
                        // gives values within ±0.016.
                        Kernal[i, y, x] = (rnd.NextDouble() * 2.0 * 2.4 - 2.4) / (KernalSize * KernalSize * InputFeatureMaps.Length);
                    }
                }
            }
        }

        public void BackProp()
        {
        }

        public void Apply()
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    double value = 0.0;
                    for (int i = 0; i < InputFeatureMaps.Length; i++)
                    {
                        for (int kernalX = 0; kernalX < KernalSize; kernalX++)
                        {
                            for (int kernalY = 0; kernalY < KernalSize; kernalY++)
                            {
                                // The window for output (x, y) starts at input (x, y) and extends
                                // KernalSize - 1 cells further along each axis.
                                value += Kernal[i, kernalY, kernalX] * InputFeatureMaps[i].Values[(x + kernalY), (y + kernalX)];
                            }
                        }
                    }
                    Values[x, y] = Sigmoid(value + bias);
                }
            }
        }
    }
}
