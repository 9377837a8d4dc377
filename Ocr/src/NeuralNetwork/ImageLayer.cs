/*
 * A layer whose nodes form a row-major width×height grid; SetValue writes pixel (x, y) at index x
 * + y·Width.
 */
namespace Ocr.NeuralNetwork
{
    public abstract class ImageLayer : Layer
    {
        public int Width, Height;

        public void SetValue(int x, int y, double value)
        {
            Nodes[x + y * Width] = value;
        }

        public ImageLayer(int width, int height, int weightCount)
            : base(width * height, weightCount)
        {
            Width = width;
            Height = height;
        }
    }
}
