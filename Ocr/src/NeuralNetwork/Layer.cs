/*
 * Base for network layers: a node array filled by Calculate from the previous layer and a flat
 * weight array whose layout each subclass defines. ApplyActivationFunction does nothing unless
 * overridden.
 */
using System;

namespace Ocr.NeuralNetwork
{
    public abstract class Layer
    {
        public double[] _weights;
        public double[] Nodes;

        public abstract void Calculate(Layer prev);

        public Layer(int nodeCount, int weightCount)
        {
            Nodes = new double[nodeCount];
            _weights = new double[weightCount];
        }

        public void ClearValues()
        {
            for (int i = 0; i < Nodes.Length; i++)
            {
                // -1 is the value a 0 byte maps to in LoadInputs.
                Nodes[i] = -1;
            }
        }

        public void SetWeight(int weightIdx, double value)
        {
            _weights[weightIdx] = value;
        }

        public virtual void ApplyActivationFunction()
        {
        }

        public double ActivationFunction(double value)
        {
            // Equal to tanh(value), giving outputs in -1..1.
            return 2.0 / (1.0 + Exp(-2 * value)) - 1.0;
        }

        private static double Exp(double value)
        {
            // Capping at 1e20 keeps the result finite; very negative values then yield about -1.
            return Bound(Math.Exp(value));
        }
        private static double Bound(double value)
        {
            if (value < -MAXSET)
            {
                return -MAXSET;
            }
            else if (value > MAXSET)
            {
                return MAXSET;
            }
            else
            {
                return value;
            }
        }
        const double MAXSET = 0.1E21;
    }
}
