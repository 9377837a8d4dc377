/*
 * Holds a 2-D grid of activations and gradients for one network map, indexed [x, y] with flat
 * index i = x + y*Width. InputValues loads a flat row-major array into both Values and _sums.
 * CalcError and CalcGradient compare the scaled tanh of each value with a target grid of the same
 * size. The flat-index accessors let other layers read values and derivatives and write gradients
 * cell by cell.
 */
using System;
using System.Collections.Generic;

namespace Ocr.NeuralNetwork
{
    public class FeatureMap : IFeatureSet
    {
        public int Width;
        public int Height;
        public double[,] Values;
        public double[,] Gradient;
        /// <summary>
        /// Pre-activation sums; only InputValues fills them, and GetDerivativeAt reads them.
        /// </summary>
        private double[,] _sums;

        /// <summary>
        /// Scale constants for Sigmoid, A*tanh(S*x); with these, Sigmoid(1) is about 1.
        /// </summary>
        private const double A = 1.7159;
        private const double S = 0.6666666666666666;

        public FeatureMap(int size) : this(size, size)
        {
        }

        public FeatureMap(int sizex, int sizey)
        {
            Values = new double[sizex, sizey];
            Gradient = new double[sizex, sizey];

            _sums = new double[sizex, sizey];

            Width = sizex;
            Height = sizey;
        }

        public double Sigmoid(double x)
        {
            return A*Math.Tanh(S*x);
        }

        public double CalcError(double[,] target)
        {
            double error = 0;

            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    double output = Sigmoid(Values[x, y]);
                    // Sums absolute errors, not squared ones.
                    error += Math.Abs(target[x, y] - output);
                }

            return error;
        }

        public void InputValues(params double[] input)
        {
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    // Flat input is row-major: with Width 3, input[5] lands at x=2, y=1.
                    Values[x, y] = input[x + y*Width];
                    _sums[x, y] = input[x + y*Width];
                }
        }

        public void CalcGradient(double[,] target)
        {
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    double value = Sigmoid(Values[x, y]);

                    double err = target[x, y] - value;
                    // Derivative of A*tanh(S*x) written in terms of its output f: S/A*(A-f)*(A+f)
                    // equals A*S*(1 - tanh²).
                    double derivative = S/A*(A - value)*(A + value);

                    Gradient[x, y] = derivative*err;
                }
        }

        public double SigmoidDiff(double x)
        {
            double val = Sigmoid(x);
            return (1 - val)*(1 + val);
        }

        public int GetSize()
        {
            return Width*Height;
        }

        public IEnumerable<double> GetValues()
        {
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    yield return Values[x, y];
        }

        public double GetValueAt(int i)
        {
            // Inverse of the flat index: i=5 with Width 3 gives x=2, y=1.
            return Values[i%Width, i/Width];
        }

        public void SetGradientAt(double value, int i)
        {
            Gradient[i%Width, i/Width] = value;
        }

        public double GetDerivativeAt(int i)
        {
            // A*S*sech²(S*sum), the derivative of Sigmoid at the stored sum.
            return 1.7159*S*Math.Pow(1/Math.Cosh(S*_sums[i%Width, i/Width]), 2);
        }
    }
}
