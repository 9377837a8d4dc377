using System;
using System.Collections;
 
namespace Solver2
{
    /// <summary>
    /// Binary min-heap stored in an array: children of index i sit at 2i+1 and 2i+2, so the lowest
    /// priority is always at index 0.
    /// </summary>
    public class MinHeap
    {
        private ArrayList list;

        public MinHeap()
        {
            list = new ArrayList();
        }

        public void Add(object obj, int priority)
        {
            list.Add(Tuple.Create(obj, priority));
            int i = list.Count - 1;
            // Sift up: swap with the parent at (i-1)/2 while strictly smaller, so equal priorities
            // keep insertion position relative to their parent.
            for (int j = (i - 1)/2; i > 0 && PriorityAt(i) < PriorityAt(j); i = j, j = (i - 1)/2)
                Swap(i, j);
        }

        /// <summary>
        /// Returns null when empty, which cannot be told apart from a stored null object.
        /// </summary>
        public object Next()
        {
            if (list.Count == 0)
                return null;
            object o = list[0];
            // Moves the last element to the root, then sifts it down; with one element the root is
            // removed and the loop is skipped.
            object o2 = list[list.Count - 1];
            list[0] = o2;
            list.RemoveAt(list.Count - 1);
            int i = 0;
            int j = i*2 + 1, k = i*2 + 2;
            while (j < list.Count)
            {
                bool kInBounds = k < list.Count;
                var before1 = PriorityAt(i) > PriorityAt(j);
                var before2 = kInBounds && PriorityAt(i) > PriorityAt(k);
                if (before1 && !before2) 
                {
                    Swap(i, j);
                    i = j;
                    j = i*2 + 1;
                    k = i*2 + 2;
                }
                else if (!before1 && before2) 
                {
                    Swap(i, k);
                    i = k;
                    j = i * 2 + 1;
                    k = i * 2 + 2;
                }
                else if (before1 && before2)
                {
                    // When both children are smaller, swap with the smaller one, preferring the
                    // left on ties, so the heap order holds.
                    if (PriorityAt(j) <= PriorityAt(k))
                    {
                        Swap(i, j);
                        i = j;
                        j = i*2 + 1;
                        k = i*2 + 2;
                    }
                    else
                    {
                        Swap(i, k);
                        i = k;
                        j = i*2 + 1;
                        k = i*2 + 2;
                    }
                }
                else
                    break;
            }
            return (o as Tuple<object, int>).Item1;
        }

        public bool Any()
        {
            return list.Count != 0;
        }

        private void Swap(int i, int j)
        {
            var t = list[i];
            list[i] = list[j];
            list[j] = t;
        }

        private int PriorityAt(int i)
        {
            return (list[i] as Tuple<object, int>).Item2;
        }
    }
}
