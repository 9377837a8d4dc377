using System;

namespace Solver.Equations
{
    class ConicStr:EquationStr
    {
        public bool IsParabola = false;
        public bool IsCircle = false;
        public bool IsHyper = false;
        public bool IsEllipse = false;
        public bool IsNegX = false;
        public bool IsLine = false;
        private void Init()
        {
            const double threshold = 1e-5;
            // A result of -1 matches no case, so every flag stays false.
            int type = ClassifyConic(threshold);
            switch (type)
            {
                case 0: IsParabola = true; break;
                case 1: IsCircle = true; break;
                case 2: IsEllipse = true; break;
                case 3: IsHyper = true; break;
                case 4: IsLine = true; break;
            }
        }
        public bool IsConic
        {
            get
            {
                // Straight lines set IsLine but are not counted as conics here.
                return !IsInequality&&(IsParabola || IsCircle
                  || IsEllipse|| IsHyper);
            }
        }
        public string InputFormat = "";

        public ConicStr(string initStr, string inputForm):base(initStr)
        {
            InputFormat = inputForm;
            Init();
            
        }
        /**
         * Replacements can occur here (after parsing for signed numbers)
         */

        public ConicStr(string initStr):base(initStr.Replace("++","+"))
        {
            Init();
        }

        #region Conic Classification

        /// <summary>
        /// Fits a quadratic in one variable through its values at 0, 1 and 2, with the other
        /// variable held at 0. Returns { constant, linear, squared } coefficients. For 1 + 3t +
        /// 2t^2, the values 1, 6 and 15 give (15 - 24 + 3) / -2 = 3 and 6 - 3 - 1 = 2.
        /// </summary>
        private double[] findCoeffsQuadratic(CompoundPolyStr eq, string var) {
            double[] coeffs = new double[3];
            coeffs[0] = eq.evaluate(0, 0);
            double a, b;
            if (var == "x") {
                a = eq.evaluate(1, 0);
                b = eq.evaluate(2, 0);
            } else {
                a = eq.evaluate(0, 1);
                b = eq.evaluate(0, 2);
            }
            coeffs[1] = (b - a * 4 / 1 - coeffs[0] + coeffs[0] * 4 / 1) / -2;
            coeffs[2] = (a - coeffs[1] * 1 - coeffs[0]) / 1;
            return coeffs;
        }
        public double[] FindCoeffs(CompoundPolyStr eq) {
            double[] coeffsX = findCoeffsQuadratic(eq, "x");
            double[] coeffsY = findCoeffsQuadratic(eq, "y");
            double   coeffX2 = coeffsX[2];
            double   coeffY2 = coeffsY[2];
            double   coeffXY = coeffsX[1];
            double   coeffYX = coeffsY[1];
            double   coeffX = coeffsX[0];
            double   coeffY = coeffsY[0];
            // The value at (1,1) minus every single-variable term leaves the mixed term; coeffX
            // and coeffY are both the constant, f(0,0), which is taken away once.
            double coeffE = eq.evaluate(1, 1) - coeffX2 - coeffY2 - coeffXY - coeffYX - coeffX;

            return new double[] { coeffX2, coeffE, coeffY2, coeffXY, coeffYX, coeffX };// x2, xy, y2, x, y, e
        }

        /**
         * Classify the set of terms as elliptic/circular, hyperbolic, parabolic or linear.
         * @return an integer representing the spotted type (0-parabolic, 1-circle, 2-ellipse, 3-hyperbola, 4-line, or -1 for unknown/unclassified)
         */
        public int ClassifyConic(double threshold)
        {
            // Initialize everything we need
            CompoundPolyStr eq;
            if (isFunction())
            {
                // f(x) stands for y, which is brought over with the right side.
                eq = new CompoundPolyStr("y-(" + RightSide.str + ")");
            }
            else
            {
                // Moving everything to one side gives an expression equal to zero, so the same
                // sampling works for non-function forms.
                eq = new CompoundPolyStr(LeftSide.str + "-("+RightSide.str+")");
            }
            if (!eq.isPolynomial) return -1; // It can't be a conic if it's not polynomial
            int degreeX = eq.FindDegreeLagrange("x", 2); // Used to check for "x^3" or "y^3" which we can't fit
            int degreeY = eq.FindDegreeLagrange("y", 2);
            // Sampling at three points can only recover terms up to degree 2, so higher degrees
            // are rejected before fitting.
            if (degreeX == -1 || degreeX >= 3 || degreeY == -1 || degreeY >= 3) return -1; // Not a Conic

            // Find the coefficients of the (represented) Conic
            double[] coeffs = FindCoeffs(eq);
            int finalType;
            // Got 'em, now store them in variables that are easier to read
            double coeffX2 = coeffs[0];
            double coeffXY = coeffs[1];
            double coeffY2 = coeffs[2];
            double coeffX = coeffs[3];
            double coeffY = coeffs[4];
            double coeffE = coeffs[5];

            // A non-zero mixed term means the axes are rotated, which the checks below do not
            // handle.
            if (Math.Abs(coeffXY) > threshold) return -1; // Can't be a conic of the given form (rotated)

            // Determinant-like value of the conic without the xy term
            double F = coeffX2 * coeffY2 * coeffE - coeffY2 * coeffX * coeffX / 4 - coeffX2 * coeffY * coeffY / 4;
            // This is recorded even when the result is -1, because it is set before the special
            // cases.
            if (coeffX2 < 0) IsNegX = true;
            // Special Cases
            // A line has no squared terms, which also makes F zero, so it is tested first.
            if (Math.Abs(coeffX2) < threshold && Math.Abs(coeffY2) < threshold && (Math.Abs(coeffX) >= threshold || Math.Abs(coeffY) >= threshold)) finalType = 4; // It's actually a straight line
            else if (Math.Abs(F) < threshold) finalType = -1; // Degenerate conic
            else
            {
                // This is negative when the squared coefficients have the same sign, which gives
                // an ellipse or circle. It is positive when they have opposite signs, which gives
                // a hyperbola.
                double f1 = -coeffX2 * coeffY2;
                if (Math.Abs(f1) < threshold) finalType = 0; // Parabola
                else if (f1 < 0) {// True conic
                    // When F has the same sign as the y^2 coefficient, the curve has no real
                    // points.
                    if (Math.Abs(F * coeffY2) >= threshold && F * coeffY2 > 0) return -1; // No real points

                    // Equal squared coefficients, within the threshold, make the curve a circle.
                    if (Math.Abs(coeffX2 - coeffY2) < threshold)
                    {
                        // Circle
                        finalType = 1;
                    }
                    else
                    {
                        // Ellipse
                        finalType = 2;
                    }
                }
                else finalType = 3;
            }
            
            return finalType;
        }

        #endregion Conic Classification
    }
}
