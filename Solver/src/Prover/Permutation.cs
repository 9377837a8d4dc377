/*
 * Builds every list that takes one item from each group, in the order the groups were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prover
{
    public class Permutation<T>
    {
        private readonly List<List<T>> elements = new List<List<T>>();
        public Permutation()
        {

        }

        public void add(params T[] group)
        {
            add(group.ToList());
        }

        public void add(IEnumerable<T> group)
        {
            elements.Add(new List<T>(group));
        }

        /// <summary>
        /// Prepends each item of the group at depth to every tail from the deeper groups. Groups
        /// [a,b] and [1,2] give [a,1], [a,2], [b,1], [b,2]. With no groups, or with any empty
        /// group, nothing is yielded.
        /// </summary>
        public IEnumerable<List<T>> permutations(int depth = 0)
        {
            if (depth < elements.Count)
            {
                foreach (var entry1 in elements.ElementAt(depth))
                {
                    if (depth == elements.Count - 1)
                    {
                        var list = new List<T>();
                        list.Add(entry1);
                        yield return list;
                        continue;
                    }

                    foreach (var entry2s in permutations(depth + 1))
                    {
                        entry2s.Insert(0, entry1);
                        yield return entry2s;
                    }



                }
            }
            yield break;
        }


    }
}
