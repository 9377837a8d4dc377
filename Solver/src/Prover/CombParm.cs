/*
 * Steps through ordered selections of values. TypeCombinations fills an array one slot at a time
 * with elements whose runtime type the slot accepts. Combination yields n-element sorted subsets,
 * either plain or forced to contain a target. Both keep values in ascending order so that no set
 * is produced twice. CombParm only records one type and one sorted group of statements per add
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prover
{
    public class TypeCombinations<T> where T : IComparable<T>
    {
        private readonly List<Type> types;
        private readonly List<T> elements = new List<T>();
        public TypeCombinations(List<Type> types, List<T> elements)
        {
            this.types = types;
            this.elements = elements;
        }

        /// <summary>
        /// Puts target at slot pos, then tries each element from ePos onward in the lowest free
        /// slot, recursing until every slot is set. The done set is changed in place, but each
        /// recursive call gets its own copy.
        /// </summary>
        public IEnumerable<T[]> fillCombinations(T target, int pos, SortedSet<int> done, T[] ret, int ePos)
        {
            if (!types[pos].IsAssignableFrom(target.GetType()))
            {
                yield break;
            }
            // Slots holding the same runtime type must strictly increase with slot index. For
            // example, with 2 at slot 0, placing 1 or 2 at slot 1 is rejected and 3 is kept.
            foreach (var entry in done)
            {
                if (ret[entry].GetType().Equals(target.GetType()))
                {
                    if (entry < pos && ret[entry].CompareTo(target) >= 0)
                    {
                        yield break;
                    }
                    if (entry > pos && ret[entry].CompareTo(target) <= 0)
                    {
                        yield break;
                    }
                }
            }
            ret[pos] = target;
            done.Add(pos);
            if (done.Count() == ret.Length)
            {
                // The same ret array is yielded each time and overwritten by later steps, so a
                // consumer must copy it before advancing.
                yield return ret;
                yield break;
            }
            else
            {
                foreach (var j in Enumerable.Range(0, ret.Length))
                {
                    if (done.Contains(j))
                    {
                        continue;
                    }
                    for (var curE = ePos; curE < elements.Count(); curE++)
                    {
                        var d = elements[curE];
                        foreach (var e in fillCombinations(d, j, new SortedSet<int>(done), ret, ePos))
                        {
                            yield return e;
                        }
                    }
                    break;
                }
            }



        }

    }

    public class Combination
    {
        /// <summary>
        /// Yields each n-element subset of enumer plus target that contains target; n below 1
        /// yields nothing. For example, n=2, target=3 and enumer {1,3,5} give {1,3}, then {3,5}.
        /// </summary>
        public static IEnumerable<SortedSet<T>> combinationsWith<T>(int n, T target, IEnumerable<T> enumer) where T : IComparable<T>
        {
            var ar = new SortedSet<T>(enumer);
            if (n == 1)
            {
                var s = new SortedSet<T>();
                s.Add(target);
                yield return s;
            }
            else if (n > 1)
            {
                // assume target is unique
                var add = 0;
                // Counts target as one extra candidate when it is absent from enumer.
                if (!ar.Contains(target))
                {
                    add = 1;
                    // target not in list
                }
                while (ar.Count + add >= n)
                {
                    var first = ar.First();
                    if (target.CompareTo(first) > 0)
                    {
                        ar.Remove(first);
                        foreach (var s in combinationsWith(n - 1, target, ar))
                        {
                            s.Add(first);
                            yield return s;
                        }
                    }
                    else
                    {
                        // Once target is the smallest candidate, the remaining sets are target
                        // plus subsets of the larger values, so the loop ends here.
                        if (target.CompareTo(first) == 0)
                        {
                            ar.Remove(first);
                        }
                        foreach (var s in combinations(n - 1, ar))
                        {
                            s.Add(target);
                            yield return s;
                        }
                        yield break;
                    }
                }
            }

        }

        /// <summary>
        /// Removes the smallest value and adds it to each subset of the rest. For example, n=2 on
        /// {1,2,3} gives {1,2}, {1,3}, {2,3}.
        /// </summary>
        public static IEnumerable<SortedSet<T>> combinations<T>(int n, IEnumerable<T> enumer) where T : IComparable<T>
        {
            var ar = new SortedSet<T>(enumer);
            if (n == 1)
            {
                foreach (var e in ar)
                {
                    var s = new SortedSet<T>();
                    s.Add(e);
                    yield return s;
                }
            }
            else if (n > 1)
            {
                while (ar.Count >= n)
                {
                    var first = ar.First();
                    ar.Remove(first);
                    foreach (var s in combinations(n - 1, ar))
                    {
                        s.Add(first);
                        yield return s;
                    }
                }
            }
        }
    }

    public class CombParm
    {
        private readonly List<SortedSet<Statement>> parms = new List<SortedSet<Statement>>();
        private readonly List<Type> types = new List<Type>();
        public CombParm()
        {
        }

        /// <summary>
        /// Appends to types and parms in parallel; duplicate statements in group collapse into one
        /// entry.
        /// </summary>
        public void add(Type t, IEnumerable<Statement> group)
        {
            types.Add(t);
            parms.Add(new SortedSet<Statement>(group));
        }
        public IEnumerable<List<Statement>> comb(Statement target = null, int depth = 0)
        {
            yield break;
        }
    }
}
