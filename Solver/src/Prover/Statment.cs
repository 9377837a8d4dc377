/*
 * Wraps a Reason and, when built, gathers every statement it rests on, directly or through earlier
 * statements, into allStatments. Statements are ordered and compared by their text, so a SortedSet
 * keeps only one of several statements with equal text.
 */
using System;
using System.Collections.Generic;
using Solver.Solver2.Explanations;

namespace Prover
{
    public class Statement : IComparable<Statement>
    {
        #region Fields

        /// <summary>
        /// Starts at Int32.MaxValue; nothing in this class assigns it.
        /// </summary>
        public int step = Int32.MaxValue;
        public Reason Reason;
        public SortedSet<Statement> allStatments = new SortedSet<Statement>();
        /// <summary>
        /// The step numbers of the statements the reason uses, comma-joined, set by makeProof.
        /// </summary>
        public string ProblemNumbersUsed = "";

        #endregion

        #region Constructors

        public Statement(Reason r)
        {
            this.Reason = r;
            // A reason with a null list has no premises, and allStatments stays empty.
            if (r.statments != null)
            {
                foreach (Statement statment in r.statments)
                {
                    // Each premise's own ancestors are merged in before the premise itself, so the
                    // set holds the full chain back to the first statements.
                    allStatments.UnionWith(statment.allStatments);
                    allStatments.Add(statment);
                }
            }
        }

        #endregion

        #region Methods

        public int CompareTo(Statement obj)
        {
            // Any statement compares greater than null, so null sorts first.
            if (null == obj)
            {
                return 1;
            }
            Statement otherPoint = obj as Statement;
            if (otherPoint != null)
                return compareString().CompareTo(otherPoint.compareString());
            else
                throw new ArgumentException("Object is not a shape");
        }

        /// <summary>
        /// Virtual so that a subclass can change the sort key; by default it is the Reason's text.
        /// </summary>
        public virtual string compareString()
        {
            return ToString();
        }

        public override string ToString()
        {
            return Reason.ToString();
        }

        /// <summary>
        /// The statement as a proof line shows it.
        /// </summary>
        public virtual ExplanationLine StmExplanation
        {
            get { return new Explanation(ToString()); }
        }

        #endregion
    }
}
