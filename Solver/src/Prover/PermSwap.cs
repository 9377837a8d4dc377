/*
 * Rearranges two or three caller variables in place on successive calls, returning false when its
 * sequence ends. A single counter is shared by both overloads and is never reset.
 */
using System;

namespace Prover
{
    public class PermSwap
    {
        private int cnt;
        public PermSwap()
        {

        }

        /// <summary>
        /// The first call leaves a and b unchanged, the second swaps them, and the third swaps them
        /// back and returns false. Equal values stop the sequence after the first call.
        /// </summary>
        public bool next<T>(ref T a, ref T b) where T : IComparable
        {
            if (cnt >= 1 && a.CompareTo(b) == 0)
            {
                return false;
            }
            switch (cnt)
            {
                case 1:
                    Swap(ref a, ref b);
                    goto case 0;
                case 2:
                    this.Swap(ref a, ref b);
                    return false;
                case 0:
                default:
                    cnt++;
                    break;
            }
            return true;
        }

        /// <summary>
        /// The first call leaves the order and moves cnt to 2. After that, even counts swap a and
        /// b, and odd counts swap b and c. Equal pairs skip their step. At 6 the method swaps a and
        /// b and returns false. For example, x,y,z becomes y,x,z and then y,z,x.
        /// </summary>
        public bool next<T>(ref T a, ref T b, ref T c) where T : IComparable
        {
            if (cnt == 0)
            {
                cnt++;
            }
            else
            {
                if (cnt >= 2 * 3)
                {
                    this.Swap(ref a, ref b);
                    return false;
                }
                if (cnt % 2 == 1)
                {
                    if (b.CompareTo(c) == 0)
                    {
                        cnt++;
                        return next(ref a, ref b, ref c);
                    }
                    Swap(ref b, ref c);
                }
                else
                {
                    if (a.CompareTo(b) == 0)
                    {
                        cnt++;
                        return next(ref a, ref b, ref c);
                    }
                    Swap(ref a, ref b);
                }

            }
            cnt++;
            return true;
        }

        public void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

    }
}
