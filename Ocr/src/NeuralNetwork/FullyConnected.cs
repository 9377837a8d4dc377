/*
 * A dense layer over another IFeatureSet with the scaled tanh 1.7159·tanh(2x/3) as activation,
 * plus the backpropagation steps to train it. A training pass runs ComputeOutputs, then
 * UpdateOutputGradients with the targets on the output layer, then UpdateWeightsAndGradients,
 * which passes the error back into the input set through SetGradientAt before changing its own
 * weights. The class also implements IFeatureSet itself, so another layer can stack on top of it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Ocr.NeuralNetwork
{
    public class FullyConnected : IFeatureSet
    {
        /// <summary>
        /// Indexed [input, output].
        /// </summary>
        double[,] _weights;
        double[] _sums;
        double[] _biases;
        public double[] Values;
        double[] _gradient;

        const double A = 1.7159;
        const double S = 2.0 / 3;
        /// <summary>
        /// Replaced by the constructor's size argument.
        /// </summary>
        int _size = 2; //Number of outputs

        private IFeatureSet _input;

        public FullyConnected(IFeatureSet fs, int size)
        {
            _input = fs;
            _size = size;
            _weights = new double[_input.GetSize(), _size];
            _sums = new double[_size];
            _biases = new double[_size];
            Values = new double[_size];
            _gradient = new double[_size];
        }

        public void InitWeights(Random rnd)
        {
            for (int o = 0; o < _size; o++)
            {
                for (int i = 0; i < _input.GetSize(); i++)
                {
                    // Uniform in -2.4..2.4 divided by fan-in plus one for the bias; with 10 inputs
                    // each value lies within ±0.218.
                    _weights[i, o] = (rnd.NextDouble() * 2.0 * 2.4 - 2.4) / (_input.GetSize() + 1);
                }
                _biases[o] = (rnd.NextDouble() * 2.0 * 2.4 - 2.4) / (_input.GetSize() + 1);
            }
        }

        public void ComputeOutputs()
        {
            for (int o = 0; o < _size; o++)
            {
                _sums[o] = 0.0;
                for (int i = 0; i < _input.GetSize(); i++)
                {
                    _sums[o] += _input.GetValueAt(i) * _weights[i, o];
                }
                _sums[o] += _biases[o];
                Values[o] = Sigmoid(_sums[o]);
            }
        }

        /// <summary>
        /// Sum of absolute differences between targets and outputs; tValue needs at least GetSize()
        /// entries.
        /// </summary>
        public double GetError(double[] tValue)
        {
            double error = 0;
            for (int o = 0; o < _size; o++)
            {
                error += Math.Abs(tValue[o] - Values[o]);
            }
            return error;
        }

        public void UpdateOutputGradients(double[] tValue)
        {
            for (int o = 0; o < _size; o++)
            {
                double derivative = GetDerivativeAt(o);
                // Positive when the output is below its target, which the later weight step then
                // raises.
                _gradient[o] = derivative * (tValue[o] - Values[o]);
            }
        }

        public void UpdateWeightsAndGradients(double alpha)
        {
            // Input gradients are computed first, from the weights as they were during the forward
            // pass.
            for (int i = 0; i < _input.GetSize(); i++)
            {
                double derivative = _input.GetDerivativeAt(i);
                double sum = 0.0;
                for (int o = 0; o < _size; o++)
                {
                    sum += _gradient[o] * _weights[i, o];
                }
                _input.SetGradientAt(derivative * sum, i);
            }

            for (int o = 0; o < _size; o++)
            {
                for (int i = 0; i < _input.GetSize(); i++)
                {
                    // Uses the input values as they are now, so the inputs must not change between
                    // ComputeOutputs and this step.
                    double deltaW = alpha * _gradient[o] * _input.GetValueAt(i);
                    _weights[i, o] += deltaW;
                }
                _biases[o] += alpha * _gradient[o] * 1.0;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int o = 0; o < _size; o++)
            {
                // One line per output, as value=input*weight+input*weight...
                sb.AppendFormat("{0:F3}=", Values[o]);

                for (int i = 0; i < _input.GetSize(); i++)
                {
                    sb.AppendFormat("{0:F3}*{1:F3}", _input.GetValueAt(i), _weights[i, o]);
                    if (i < _input.GetSize() - 1) sb.AppendFormat("+");
                    else sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        public static double Sigmoid(double x)
        {
            return A * Math.Tanh(S * x);
        }

        public int GetSize()
        {
            return _size;
        }

        public IEnumerable<double> GetValues()
        {
            // Returns the live array, not a copy.
            return Values;
        }

        public double GetValueAt(int i)
        {
            return Values[i];
        }

        public void SetGradientAt(double value, int i)
        {
            _gradient[i] = value;
        }

        public double GetDerivativeAt(int i)
        {
            // A·S·sech²(S·sum); at a sum of zero this is about 1.144.
            return (A * S / 1.0) * Math.Pow((1.0 / Math.Cosh(S * _sums[i])), 2.0);
        }
    }
}
