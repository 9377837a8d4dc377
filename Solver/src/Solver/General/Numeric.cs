namespace Solver.General
{
    using System;
    using System.Runtime.CompilerServices;

    public static class Numeric
    {
        /// <summary>
        /// Numeric Equals function for doubles.
        /// </summary>
        /// <param name="a">A Double</param>
        /// <param name="b">Another Double</param>
        /// <returns>True if the doubles are numerically equal.</returns>
        public static bool Equals(double a, double b)
        {
            return Math.Abs(a - b) < 0.00000001;
        }

        /// <summary>
        /// Numeric Equals function for floats.
        /// </summary>
        /// <param name="a">A Float</param>
        /// <param name="b">Another Float</param>
        /// <returns>True if close enough.</returns>
        public static bool Equals(float a, float b)
        {
            return Math.Abs(a - b) < 0.00000001;
        }

        /// <summary>
        /// Int versions of the Equals Method
        /// </summary>
        /// <param name="a">An Int</param>
        /// <param name="b">Another Int</param>
        /// <returns>The <see cref="Boolean"/></returns>
        public static bool Equals(int a, int b)
        {
            return a == b;
        }
    }
}
