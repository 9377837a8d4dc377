/*
 * Priority queue that returns stored objects lowest priority first, kept as an array-backed binary
 * heap of (item, priority) tuples. The children of index i sit at 2i+1 and 2i+2 and its parent at
 * (i-1)/2. Add sifts a new entry up and Next sifts the moved last entry down, so index 0 always
 * holds a minimum.
 */
using System;
using System.Collections;
 
namespace Solver2
{
    public class MinHeap
    {
        private ArrayList _items;

        public MinHeap()
        {
            _items = new ArrayList();
        }

        public void Add(object item, int priority)
        {
            _items.Add(Tuple.Create(item, priority));
            // Sift up while strictly smaller than the parent. Example: with priorities [2,5,4],
            // adding 1 at index 3 swaps with index 1, then index 0, giving [1,2,4,5].
            int i = _items.Count - 1;
            for (int j = (i - 1)/2; i > 0 && PriorityAt(i) < PriorityAt(j); i = j, j = (i - 1)/2)
                Swap(i, j);
        }

        public object Next()
        {
            // An empty heap gives null instead of throwing; Any tells this apart from a stored
            // null item.
            if (_items.Count == 0)
                return null;
            object root = _items[0];
            // The last entry replaces the root before removal; with one entry, root and last are
            // the same, the list empties and the loop is skipped.
            object last = _items[_items.Count - 1];
            _items[0] = last;
            _items.RemoveAt(_items.Count - 1);
            int i = 0;
            int j = i*2 + 1, k = i*2 + 2;
            // Sift down until neither child has a strictly smaller priority; when both are smaller
            // the smaller child is taken, the left one on a tie.
            while (j < _items.Count)
            {
                bool kInBounds = k < _items.Count;
                var leftChildSmaller = PriorityAt(i) > PriorityAt(j);
                var rightChildSmaller = kInBounds && PriorityAt(i) > PriorityAt(k);
                if (leftChildSmaller && !rightChildSmaller) 
                {
                    Swap(i, j);
                    i = j;
                    j = i*2 + 1;
                    k = i*2 + 2;
                }
                else if (!leftChildSmaller && rightChildSmaller) 
                {
                    Swap(i, k);
                    i = k;
                    j = i * 2 + 1;
                    k = i * 2 + 2;
                }
                else if (leftChildSmaller && rightChildSmaller)
                {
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
            // Only the item is returned; its priority is dropped.
            return (root as Tuple<object, int>).Item1;
        }

        public bool Any()
        {
            return _items.Count != 0;
        }

        private void Swap(int i, int j)
        {
            var t = _items[i];
            _items[i] = _items[j];
            _items[j] = t;
        }

        private int PriorityAt(int i)
        {
            return (_items[i] as Tuple<object, int>).Item2;
        }
    }
}
