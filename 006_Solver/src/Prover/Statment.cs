using System;
using System.Collections.Generic;

namespace Prover
{
    /// <summary>
    /// A proof statement that records every statement its reason depends on, directly or
    /// transitively.
    /// </summary>
    public class Statment : IComparable<Statment>
    {
        #region Fields

        /// <summary>
        /// Int32.MaxValue marks a statement not yet given a step number.
        /// </summary>
        public int step = Int32.MaxValue;
        public Reason r;
        public SortedSet<Statment> allStatments = new SortedSet<Statment>();

        #endregion

        #region Constructors

        public Statment(Reason r)
        {
            this.r = r;
            if (r.statments != null)
            {
                foreach (Statment statment in r.statments)
                {
                    // Each premise's own dependencies are merged, so allStatments holds the full
                    // chain.
                    allStatments.UnionWith(statment.allStatments);
                    allStatments.Add(statment);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ordering and SortedSet membership go by the text, so two statements with equal text
        /// count as one.
        /// </summary>
        public int CompareTo(Statment obj)
        {
            if (null == obj)
            {
                return 1;
            }
            Statment otherPoint = obj as Statment;
            if (otherPoint != null)
                return compareString().CompareTo(otherPoint.compareString());
            else
                throw new ArgumentException("Object is not a shape");
        }

        public virtual string compareString()
        {
            return ToString();
        }

        public override string ToString()
        {
            return r.ToString();
        }

        #endregion
    }
}
