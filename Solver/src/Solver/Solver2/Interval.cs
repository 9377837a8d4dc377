using System;
using System.Collections.Generic;

namespace Solver.Solver2
{
    class Interval
    {
        internal readonly double MinValue;
        internal readonly double MaxValue;

        internal readonly bool MinClosed;
        internal readonly bool MaxClosed;

        /// <summary>
        /// The bounds may be given in either order; each closed flag stays with its value when they
        /// are swapped.
        /// </summary>
        internal Interval(double _minValue, double _maxValue, bool minClosed, bool maxClosed)
        {
            if (_minValue <= _maxValue)
            {
                MinValue = _minValue;
                MaxValue = _maxValue;

                MinClosed = minClosed;
                MaxClosed = maxClosed;
            }
            // Reverse if the values are given in the wrong order.
            else
            {
                MinValue = _maxValue;
                MaxValue = _minValue;

                MinClosed = maxClosed;
                MaxClosed = minClosed;
            }

            // If either value is infinity, then it must not be closed.
            if (double.IsInfinity(MinValue))
            {
                MinClosed = false;
            }

            if (double.IsInfinity(MaxValue))
            {
                MaxClosed = false;
            }
        }

        /// <summary>
        /// Takes the sum of this interval with the given interval.
        /// 
        /// Warning: This may result in an incorrect interval due to missing knowledge about the actual
        /// number inside of the interval.
        /// </summary>
        internal Interval Add(Interval inter)
        {
            // Endpoints are added directly; a sum endpoint is closed only when both source
            // endpoints are closed.
            return new Interval(MinValue + inter.MinValue, MaxValue + inter.MaxValue, MinClosed && inter.MinClosed,
                MaxClosed && inter.MaxClosed);
        }

        /// <summary>
        /// Computes the product of this interval with another interval.
        /// 
        /// Warning: This may result in an incorrect interval due to missing knowledge about the actual numbers
        /// that make up the interval.
        /// </summary>
        internal Interval Multiply(Interval inter)
        {
            // To find the correct multiplication, we must multiply all four combinations together and find the extremes.

            var minValues = new List<double>() { MinValue, MaxValue };
            // Each endpoint's closed flag is kept at the same index as its value, so a product can
            // take the flags of the two factors that formed it.
            var minClosed = new List<bool>() { MinClosed, MaxClosed };

            var maxValues = new List<double>() { inter.MinValue, inter.MaxValue };
            var maxClosed = new List<bool>() { inter.MinClosed, inter.MaxClosed };

            // The names are reversed: maxFind tracks the smallest product and minFind the largest,
            // as the final constructor call shows.
            var minFind = Double.MinValue;
            var maxFind = Double.MaxValue;
            var minFindClosed = true;
            var maxFindClosed = true;

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    var prod = minValues[i] * maxValues[j];

                    // When products are equal, the later pair decides the closed flag.
                    if (prod <= maxFind)
                    {
                        maxFind = prod;
                        maxFindClosed = minClosed[i] && maxClosed[j];
                    }

                    if (prod >= minFind)
                    {
                        minFind = prod;
                        minFindClosed = minClosed[i] && maxClosed[j];
                    }
                }
            }

            // The smallest product becomes the lower bound and the largest becomes the upper
            // bound.
            return new Interval(maxFind, minFind, maxFindClosed, minFindClosed);
        }

        /// <summary>
        /// Shifts the interval by the specified amount.
        /// </summary>
        internal Interval Shift(double shift)
        {
            return new Interval(MinValue + shift, MaxValue + shift, MinClosed, MaxClosed);
        }

        /// <summary>
        /// Scales the given interval.
        /// </summary>
        internal Interval Scale(double scale)
        {
            // A scale of zero always gives the closed point [0,0], whatever the original bounds
            // were.
            if (scale == 0)
            {
                // Interval is [0,0].
                return new Interval(0, 0, true, true);
            }
            // A negative scale gives min greater than max; the constructor swaps the values and
            // their closed flags back.
            return new Interval(MinValue * scale, MaxValue * scale, MinClosed, MaxClosed);
        }

        /// <summary>
        /// Raises the interval to the given power.
        /// </summary>
        internal Interval Power(int power)
        {
            if (power < 0)
            {
                // Complex number.
                return null;
            }
            else if (power == 0)
            {
                // Any interval to the power zero is the closed point [1,1].
                return new Interval(1, 1, true, true);
            }

            // Example: (-3,2] squared gives 9 and 4; they are swapped to 4 and 9 below.
            var newMin = Math.Pow(MinValue, power);
            var newMax = Math.Pow(MaxValue, power);

            var newMinClosed = MinClosed;
            var newMaxClosed = MaxClosed;
            if (newMin > newMax)
            {
                // Interval must have been negative, switch the min and max values with each other.
                var temp = newMin;
                newMin = newMax;
                newMax = temp;

                newMinClosed = MaxClosed;
                newMaxClosed = MinClosed;
            }

            // Applies only when the power is even and the interval strictly spans zero.
            if (power % 2 == 0 && MinValue < 0 && MaxValue > 0)
            {
                // There is a chance that the result is zero.
                newMin = 0;
                newMinClosed = true;
            }

            return new Interval(newMin, newMax, newMinClosed, newMaxClosed);
        }

        /// <summary>
        /// Returns true if both min and max are finite values.
        /// </summary>
        internal bool IsFinite()
        {
            return !Double.IsInfinity(MinValue) && !Double.IsInfinity(MaxValue);
        }

        /// <summary>
        /// Open at both ends; the constructor would force this anyway because both bounds are
        /// infinite.
        /// </summary>
        internal static Interval AllReals = new Interval(Double.NegativeInfinity, Double.PositiveInfinity, false, false);

        public override string ToString()
        {
            var min = "";
            if (Double.IsInfinity(MinValue))
            {
                if (Double.IsNegativeInfinity(MinValue))
                {
                    min = "-";
                }
                min += "∞";
            }
            else
            {
                // Uses the current culture, so the decimal separator may be a comma.
                min = MinValue.ToString();
            }

            var max = "";
            if (Double.IsInfinity(MaxValue))
            {
                if (Double.IsNegativeInfinity(MaxValue))
                {
                    max = "-";
                }
                max += "∞";
            }
            else
            {
                max = MaxValue.ToString();
            }

            return (MinClosed ? "[" : "(") + min + "," + max + (MaxClosed ? "]" : ")");
        }

        /// <summary>
        /// Same as ToString, except that infinity is written as AsciiMath "oo".
        /// </summary>
        public string ToAsciiMath()
        {
            var min = "";
            if (Double.IsInfinity(MinValue))
            {
                if (Double.IsNegativeInfinity(MinValue))
                {
                    min = "-";
                }
                min += "oo";
            }
            else
            {
                min = MinValue.ToString();
            }

            var max = "";
            if (Double.IsInfinity(MaxValue))
            {
                if (Double.IsNegativeInfinity(MaxValue))
                {
                    max = "-";
                }
                max += "oo";
            }
            else
            {
                max = MaxValue.ToString();
            }

            return (MinClosed ? "[" : "(") + min + "," + max + (MaxClosed ? "]" : ")");
        }
    }
}
