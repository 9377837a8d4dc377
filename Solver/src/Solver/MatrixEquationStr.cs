/*
 * Parses one equation of matrix expressions into lefts and rights on top of EquationStr, and
 * classifies it for MatrixEquationOper. Unknowns are detected after deleting "MATRIX" and "END",
 * so the marker letters do not count as variables. The is... checks differ in which side holds
 * unknowns and whether each side is one term or a single matrix. MatrixName and Matrix pick a side
 * when exactly one side holds a matrix.
 */
#region

using System;
using Solver.Equations;
using Solver.Input;

#endregion

namespace Solver
{
    internal class MatrixEquationStr : EquationStr
    {
        public MatrixPolyStr lefts;
        public Solver.Input.ProblemInfo probInfo;
        public MatrixPolyStr rights;

        public MatrixEquationStr(string ins, Solver.Input.ProblemInfo pInfo)
            : base(ins)
        {
            // Each side is the text before or after the first '='; the text must contain an '='.
            lefts = new MatrixPolyStr(ins.Split("=".ToCharArray())[0]);
            rights = new MatrixPolyStr(ins.Split("=".ToCharArray())[1]);
            probInfo = pInfo.clone(false);
        }

        /// <summary>
        /// True only when each side is one term and unknowns appear on the left alone, as in A*X=B.
        /// </summary>
        public bool isAXEqualB()
        {
            bool foundLeftMat = new PolyStr(lefts.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();
            bool foundRightMat = new PolyStr(rights.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();

            bool result = false;
            if (new MatrixPolyStr(lefts.str()).numberOfTerms == 1 && new MatrixPolyStr(rights.str()).numberOfTerms == 1)
            {
                if (foundLeftMat && !foundRightMat)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of isAXEqualB: unknowns on the right alone, as in B=A*X.
        /// </summary>
        public bool isBEqualAX()
        {
            bool foundLeftMat = new PolyStr(lefts.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();
            bool foundRightMat = new PolyStr(rights.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();

            bool result = false;
            if (new MatrixPolyStr(lefts.str()).numberOfTerms == 1 && new MatrixPolyStr(rights.str()).numberOfTerms == 1)
            {
                if (!foundLeftMat && foundRightMat)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Like isAXEqualB, but each side must be a single matrix rather than any one term.
        /// </summary>
        public bool isVarEqsEqualA()
        {
            bool foundLeftMat = new PolyStr(lefts.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();
            bool foundRightMat = new PolyStr(rights.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();

            bool result = false;
            if (new MatrixPolyStr(lefts.str()).isSingleMatrix && new MatrixPolyStr(rights.str()).isSingleMatrix)
            {
                if (foundLeftMat && !foundRightMat)
                {
                    result = true;
                }
            }
            return result;
        }

        public bool isAEqualVarEqs()
        {
            bool foundLeftMat = new PolyStr(lefts.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();
            bool foundRightMat = new PolyStr(rights.str().Replace("MATRIX", "").Replace("END", "")).hasVariable();

            bool result = false;
            if (new MatrixPolyStr(lefts.str()).isSingleMatrix && new MatrixPolyStr(rights.str()).isSingleMatrix)
            {
                if (!foundLeftMat && foundRightMat)
                {
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Returns the side without a matrix, with its leading plus trimmed, when exactly one side
        /// has a matrix; in every other case it returns an empty string.
        /// </summary>
        public string MatrixName()
        {
            if (lefts.hasMatrix() && !rights.hasMatrix())
            {
                return rights.str().TrimStart(new[] { '+' });
            }
            else if (!lefts.hasMatrix() && rights.hasMatrix())
            {
                return lefts.str().TrimStart(new[] { '+' });
            }
            else
            {
                if (lefts.hasMatrix() && rights.hasMatrix())
                    return "";
                else
                    return "";
            }
        }

        /// <summary>
        /// Returns the side that holds the matrix when exactly one side has one; otherwise it
        /// returns an empty string.
        /// </summary>
        public string Matrix()
        {
            if (lefts.hasMatrix() && !rights.hasMatrix())
            {
                return lefts.str();
            }
            else if (!lefts.hasMatrix() && rights.hasMatrix())
            {
                return rights.str();
            }
            else
            {
                if (lefts.hasMatrix() && rights.hasMatrix())
                    return "";
                else
                    return "";
            }
        }
    }
}
