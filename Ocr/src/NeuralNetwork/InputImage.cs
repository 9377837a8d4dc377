/*
 * Holds the input pixels and converts a box on a page into a 28×28 grey image. BoxToMNIST pads the
 * shorter side of the box so it is centred in a square, samples the page in 28 equal steps each
 * way, inverts the grey so ink is high, then stretches the sampled values to the full 0..255 range
 * and records the stretch on the box.
 */
using System;

namespace Ocr.NeuralNetwork
{
    public class InputImage : ImageLayer
    {
        public const int MnistSide = 28;

        public InputImage(int width, int height) : base(width, height, 0)
        {
        }

        public static byte[] BoxToMNIST(PageImage pi, Box box)
        {
            byte[] ret = new byte[MnistSide * MnistSide];

            double left = box.Left;
            double top = box.Top;

            int width = box.Width(), height = box.Height();
            // Rows or columns outside these bounds lie in the padding and stay 0.
            int minY = 0, maxY = MnistSide - 1;
            int minX = 0, maxX = MnistSide - 1;
            double pixelSize;
            if (width > height)
            {
                // For a 20×10 box, top moves up by 5 and each sample covers 20/28 ≈ 0.71 source
                // pixels.
                top -= (width - height) / 2.0;
                height = width;
                pixelSize = width / (double)MnistSide;
                minY = (int)Math.Floor((box.Top - top) / pixelSize);
                maxY = (int)Math.Min(Math.Ceiling((box.Bottom - top + 1) / pixelSize), MnistSide - 1);
            }
            else if (height > width)
            {
                left -= (height - width) / 2.0;
                width = height;
                pixelSize = width / (double)MnistSide;
                minX = (int)Math.Floor((box.Left - left) / pixelSize);
                maxX = (int)Math.Min(Math.Ceiling((box.Right - left + 1) / pixelSize), MnistSide - 1);
            }
            else
            {
                pixelSize = width / (double)MnistSide;
            }

            byte min = 0, max = 255;

            for (int mnistY = minY; mnistY <= maxY; mnistY++)
            {
                double locY = mnistY * pixelSize + top;
                for (int mnistX = minX; mnistX <= maxX; mnistX++)
                {
                    double locX = mnistX * pixelSize + left;

                    double grey = pi.GetAvgOrig(locX, locY, locX + pixelSize, locY + pixelSize);
                    byte value = (byte)(255 - grey);
                    // min ends as the largest value seen and max as the smallest.
                    if (value > min)
                        min = value;
                    if (value < max)
                        max = value;
                    ret[mnistX + mnistY * MnistSide] = value;
                }
            }
            int range = min - max;
            // When every sample is equal, the image and Contrast are left unchanged.
            if (range > 0)
            {
                for (int mnistY = minY; mnistY <= maxY; mnistY++)
                {
                    for (int mnistX = minX; mnistX <= maxX; mnistX++)
                    {
                        // With samples from 40 to 200, 120 becomes 80·255/160 = 127 after integer
                        // division.
                        ret[mnistX + mnistY * MnistSide] = (byte)(((ret[mnistX + mnistY * MnistSide] - max) * 255) / range);
                    }
                }
                box.Contrast = range / 255.0;
            }
            return ret;
        }

        /// <summary>
        /// No computation: Network.LoadInputs writes the nodes directly.
        /// </summary>
        public override void Calculate(Layer prev)
        {
        }
    }
}
