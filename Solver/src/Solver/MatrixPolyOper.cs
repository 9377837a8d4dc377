/*
 * Simplifies a matrix sum in a fixed order of passes: scalars, then matrix products, then sums,
 * then optionally each element. Each pass rebuilds Term objects from the current text
 * (cMatrixPolyTxt) and edits them in place. Through addStep, each pass records the joined text as
 * a step and makes it the new current text, so the next pass starts from that result. The order
 * matters: addMatrices only sees terms that are a bare single matrix, which "2*A" or "A*B" become
 * only after the first two passes.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Solver.Input;

namespace Solver
{
    /// <summary>
    /// Simplifies a sum of matrix terms (MatrixPolyStr): scalars are multiplied into their
    /// matrix, products of matrices are multiplied out, matrices of one size are added, and each
    /// element is simplified. Terms without matrices, and products with an unknown such as "x",
    /// are kept as they are.
    /// </summary>
    internal class MatrixPolyOper
    {
        /// <summary>
        /// Replaced after every recorded step, so terms() and simplifyEach always read the latest
        /// text.
        /// </summary>
        private MatrixPolyStr cMatrixPolyTxt;
        private readonly ProblemInfo probInfo;

        public MatrixPolyOper(string ins, ProblemInfo pInfo)
        {
            cMatrixPolyTxt = new MatrixPolyStr(ins);
            probInfo = pInfo;
        }

        /// <summary>A term cut into its sign, the scalar before its first matrix, and its matrices.</summary>
        private class Term
        {
            public string sign = "+";
            public string front = "";
            public List<MatrixStr> matrices = new List<MatrixStr>();
            /// <summary>Only a scalar, matrices joined by "*" or nothing, and no other text.</summary>
            public bool isProduct;
            public bool changed;
            public string text;

            /// <summary>
            /// Example: "-2*MATRIX1,2:3,4ENDMATRIX" gives sign "-", front "2", one matrix and
            /// isProduct true. "MATRIX..ENDMATRIX*x" has text after the last matrix, so isProduct
            /// is false and every pass skips it. A term with no matrix returns here with isProduct
            /// false.
            /// </summary>
            public Term(string term)
            {
                text = term;
                string body = term;
                if (body.StartsWith("+") || body.StartsWith("-"))
                {
                    sign = body.Substring(0, 1);
                    body = body.Substring(1);
                }
                MatchCollection found = MatrixPolyStr.MatrixPattern.Matches(body);
                if (found.Count == 0)
                    return;
                // The text before the first matrix is not checked, so a front such as "2x" still
                // counts as a product's scalar.
                front = body.Substring(0, found[0].Index).TrimEnd('*');
                isProduct = true;
                int end = found[0].Index;
                foreach (Match m in found)
                {
                    string between = body.Substring(end, m.Index - end);
                    if (between != "" && between != "*")
                        isProduct = false;
                    matrices.Add(new MatrixStr(m.Value));
                    end = m.Index + m.Length;
                }
                if (end != body.Length)
                    isProduct = false;
            }

            public string write()
            {
                // A "*" is written only when both a scalar and a matrix remain, so once the scalar
                // is cleared to "" no dangling "*" is left.
                string s = sign + front + (front != "" && matrices.Count > 0 ? "*" : "");
                foreach (MatrixStr m in matrices)
                    s += m.get_str();
                return s;
            }
        }

        private List<Term> terms()
        {
            List<Term> list = new List<Term>();
            foreach (MatrixExprStr term in cMatrixPolyTxt.getExprAll())
                list.Add(new Term(term.str));
            return list;
        }

        private static string join(List<Term> list)
        {
            string s = "";
            foreach (Term t in list)
                s += t.changed ? t.write() : t.text;
            return s.TrimStart('+');
        }

        private static string factor(ExprStr e)
        {
            string s = e.str.TrimStart('+');
            // Only a bare unsigned number or a single letter stays unbracketed: "3" stays "3",
            // "-2" becomes "(-2)" and "a+1" becomes "(a+1)", so that multiplying keeps the right
            // precedence.
            return Regex.IsMatch(s, "^([0-9.]+|[a-zA-Z])$") ? s : "(" + s + ")";
        }

        private void addStep(StepHolder sh, List<Term> list, string explanation)
        {
            string text = join(list);
            // The whole list is joined each time, so every step shows all changes made so far
            // within the pass.
            sh.add(text, explanation);
            cMatrixPolyTxt = new MatrixPolyStr(text);
        }

        public StepHolder simplify(bool simplifyElements = true)
        {
            StepHolder sh = new StepHolder();
            sh.merge(multiplyScalars());
            sh.merge(multiplyMatrices());
            sh.merge(addMatrices());
            if (simplifyElements)
                sh.merge(simplifyEach());
            return sh;
        }

        /// <summary>"k*A" becomes A with each element multiplied by k.</summary>
        private StepHolder multiplyScalars()
        {
            StepHolder sh = new StepHolder();
            List<Term> list = terms();
            foreach (Term t in list)
            {
                if (!t.isProduct || t.front == "")
                    continue;
                // Example: front "3" and element "a+1" give "3*(a+1)". Front "2x" is bracketed as
                // "(2x)".
                string scalar = t.front.StartsWith("(") || Regex.IsMatch(t.front, "^([0-9.]+|[a-zA-Z])$") ? t.front : "(" + t.front + ")";
                // Only the first matrix takes the scalar. For "k*A*B" this happens before the
                // product is formed, which gives the same value.
                MatrixStr m = t.matrices[0];
                for (int r = 0; r < m.rowCount(); r++)
                    for (int c = 0; c < m.columnCount(); c++)
                        m.set_element(r, c, new ExprStr(scalar + "*" + factor(m.get_element(r, c))));
                t.front = "";
                t.changed = true;
                addStep(sh, list, "Multiply #" + scalar + "# by each element in the matrix.");
            }
            return sh;
        }

        /// <summary>A product of matrices is multiplied out, left to right, where the sizes allow it.</summary>
        private StepHolder multiplyMatrices()
        {
            StepHolder sh = new StepHolder();
            List<Term> list = terms();
            foreach (Term t in list)
            {
                // Matrices are folded pairwise from the left until the sizes stop matching, and
                // any remaining matrices stay in the term. Example: a 2x3 matrix times a 3x1
                // matrix gives a 2x1 matrix.
                while (t.isProduct && t.matrices.Count > 1 && t.matrices[0].columnCount() == t.matrices[1].rowCount())
                {
                    MatrixStr a = t.matrices[0], b = t.matrices[1];
                    MatrixStr product = new MatrixStr(a.rowCount(), b.columnCount());
                    for (int r = 0; r < a.rowCount(); r++)
                        for (int c = 0; c < b.columnCount(); c++)
                        {
                            string sum = "";
                            for (int k = 0; k < a.columnCount(); k++)
                                sum += "+" + factor(a.get_element(r, k)) + "*" + factor(b.get_element(k, c));
                            product.set_element(r, c, new ExprStr(sum.TrimStart('+')));
                        }
                    t.matrices.RemoveAt(1);
                    t.matrices[0] = product;
                    t.changed = true;
                    addStep(sh, list, "Multiply the matrices: each element is the sum of the products of a row of the first matrix with a column of the second.");
                }
            }
            return sh;
        }

        /// <summary>Terms that are a single matrix of the same size as the first such term are added element by element.</summary>
        private StepHolder addMatrices()
        {
            StepHolder sh = new StepHolder();
            List<Term> list = terms();
            Term first = null;
            List<Term> added = new List<Term>();
            foreach (Term t in list)
            {
                if (!t.isProduct || t.front != "" || t.matrices.Count != 1)
                    continue;
                // The first plain matrix fixes the size. Plain matrices of any other size are left
                // unadded.
                if (first == null)
                    first = t;
                else if (t.matrices[0].rowCount() == first.matrices[0].rowCount() && t.matrices[0].columnCount() == first.matrices[0].columnCount())
                    added.Add(t);
            }
            if (added.Count == 0)
                return sh;
            MatrixStr sum = first.matrices[0];
            for (int r = 0; r < sum.rowCount(); r++)
                for (int c = 0; c < sum.columnCount(); c++)
                {
                    // The first term's sign moves into its elements. Example: "-A+B" with elements
                    // 1 and 5 gives "-1+5".
                    string e = (first.sign == "-" ? "-" + factor(sum.get_element(r, c)) : sum.get_element(r, c).str.TrimStart('+'));
                    foreach (Term t in added)
                        e += t.sign + factor(t.matrices[0].get_element(r, c));
                    sum.set_element(r, c, new ExprStr(e));
                }
            // The combined matrix now carries the signs itself, so the term is written with "+".
            first.sign = "+";
            first.changed = true;
            // Removing the added terms leaves only the combined matrix, at the first term's
            // position.
            foreach (Term t in added)
                list.Remove(t);
            addStep(sh, list, "Add the matrices by combining the elements in the same position.");
            return sh;
        }

        /// <summary>Each matrix gets its elements simplified (MatrixOper.simplifyEachElement), all in one step.</summary>
        public StepHolder simplifyEach()
        {
            StepHolder sh = new StepHolder();
            string before = cMatrixPolyTxt.str();
            // Each matrix is simplified by its own MatrixOper with the same ProblemInfo. Text
            // outside the matrices is kept.
            string after = MatrixPolyStr.MatrixPattern.Replace(before, m => new MatrixOper(m.Value, probInfo).simplifyEachElement().lastOrOriginal(m.Value));
            // A step is recorded only when some element changed.
            if (after != before)
            {
                sh.add(after, "Simplify each element of the matrix.");
                cMatrixPolyTxt = new MatrixPolyStr(after);
            }
            return sh;
        }
    }
}
