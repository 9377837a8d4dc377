/*
 * Builds a node array from the previous layer's first inputCount nodes followed by extra scalar
 * inputs, each mapped from 0..1 to -1..1, with no weights of its own.
 */
namespace Ocr.NeuralNetwork
{
    public class AlternateInputLayer : Layer
    {
        int _inputCount;
        public double[] AltInput;

        public AlternateInputLayer(int inputCount, int extraInputCount) : base(inputCount+extraInputCount, 0)
        {
            _inputCount = inputCount;
            AltInput = new double[extraInputCount];
        }

        public override void Calculate(Layer prev)
        {
            for (int i = 0; i < _inputCount; i++)
            {
                Nodes[i] = prev.Nodes[i];
            }
            for (int i = 0; i < AltInput.Length; i++)
            {
                // Extras fill from the end backwards, so AltInput[0] goes in the last node.
                int idx = Nodes.Length - i - 1;
                Nodes[idx] = AltInput[i] * 2 - 1;
            }
        }
    }
}
