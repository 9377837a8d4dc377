/*
 * Represents one term of a matrix expression, such as a scalar times a product of
 * MATRIX...ENDMATRIX blocks. The constructor rewrites the term with replaceWithVar, which puts a
 * variable in place of each matrix. Every variable found in saveVal is stored as one of the term's
 * matrices, in order, and any other variable clears onlyMatrix. The other members read those
 * matrices or split the term text into its matrix factors.
 */
#region

using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

#endregion

namespace Solver
{
    internal class MatrixExprStr : ExprBase
    {
        private readonly ArrayList r = new ArrayList();
        private readonly ArrayList matrices = new ArrayList();
        private bool onlyMatrix;

        public MatrixExprStr(string ins) : base(ins)
        {
            onlyMatrix = true;
            MatrixPolyStr polyMatrix = null;

            // The spelling "MATRIx" is normalized to "MATRIX" before parsing.
            ins = ins.Replace("MATRIx", "MATRIX");
            polyMatrix = new MatrixPolyStr(ins);
            ExprStr varExpr = new ExprStr(polyMatrix.replaceWithVar());
            foreach (string var in varExpr.varList())
            {
                if (polyMatrix.saveVal[var] != null)
                    matrices.Add(polyMatrix.saveVal[var]);
                else
                    onlyMatrix = false;
            }
        }

        public MatrixExprStr()
        {
        }

        public CompoundExprStr frontTerm
        {
            // The part of the term before the first matrix; for example, "3*MATRIX...ENDMATRIX"
            // gives "3*".
            get { return new CompoundExprStr(Regex.Replace(str,"MATRIX.*","")); }
        }

        public MatrixStr matrix
        {
            get
            {
                // A term with zero or several matrices yields an empty MatrixStr.
                if (matrixCount == 1)
                {
                    return new MatrixStr(Convert.ToString(matrices[0]));
                }
                return new MatrixStr("");
            }
        }

        public MatrixStr get_matrix(int i)
        {
            return new MatrixStr(Convert.ToString(matrices[i]));

        }

        public int matrixCount
        {
            get { return matrices.Count; }
        }

        public bool isMatrix
        {
            get { return (str.Contains("MATRIX") && str.Contains("ENDMATRIX")); }
        }

        public bool isOnlyMatrix
        {
            get { return onlyMatrix; }
        }

        /// <summary>
        /// True only for matrix text whose elements all have decimal value 0; a term that is not
        /// matrix text returns false.
        /// </summary>
        public bool isNullMatrix()
        {
            bool isNULL = true;

            if (isMatrix)
            {
                for (int i = 0; i <= matrix.rowCount() - 1; i++)
                {
                    for (int j = 0; j <= matrix.columnCount() - 1; j++)
                    {
                        if (matrix.get_element(i, j).toDecimal() != 0)
                        {
                            isNULL = false;
                        }
                    }
                }

            }
            else
            {
                isNULL = false;
            }

            return isNULL;
        }

        public Collection<MatrixExprStr> getMatrices()
        {
            Collection<MatrixExprStr> mat = new Collection<MatrixExprStr>();

            // The split mark is added after every ENDMATRIX before "ENDMATRIX*" is looked for, so
            // later factors keep their leading "*". For example,
            // "2*MATRIX...ENDMATRIX*MATRIX...ENDMATRIX" splits into "2*MATRIX...ENDMATRIX" and
            // "*MATRIX...ENDMATRIX".
            string[] temp = str.Replace("ENDMATRIX", "ENDMATRIX?").Replace("ENDMATRIX*", "ENDMATRIX?").TrimEnd(new[] { '?' }).Split(new[] { '?' });
            for (int i = 0; i < temp.Length; i++)
            {
                mat.Add(new MatrixExprStr(temp[i]));
            }
            return mat;
        }

        public string getRemainingMatricesInSameExpr(string matrix)
        {
            string mat = "";
            int counter = 0;

            // Here "*" is removed first, so the pieces are bare matrices. Only the first piece
            // equal to the given matrix is left out, and the rest are joined with "*"; for factors
            // A, B, A with matrix A, the result is "B*A".
            string[] temp = str.Replace("ENDMATRIX*", "ENDMATRIX").Replace("ENDMATRIX", "ENDMATRIX?").TrimEnd(new[] { '?' }).Split(new[] { '?' });
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] == matrix) counter++;

                if (temp[i] != matrix || (temp[i] == matrix && counter > 1))
                    mat += (mat == "" ? "" : "*") + temp[i];

            }
            return mat;
        }
    }
}
