/*
 * String dictionary that can store a value under a generated key and absorb another dictionary's
 * entries.
 */
using System.Collections.Generic;

namespace Solver2
{
    public class TokenDictionary : Dictionary<string, string>
    {
        private const int AVal = 65;
        private static System.Random _rnd = new System.Random();

        public string AddRandom(string value)
        {
            var s = "R";
            for (int i = 0; i < 10; i++)
            {
                // The upper bound of Next is exclusive, so j runs 0 to 24 and keys use letters A
                // to Y, e.g. RABCDEFGHIJP; Add throws if a key is drawn twice.
                int j = _rnd.Next(0, 25);
                s += ((char) (AVal + j)).ToString();
            }
            s += "P";
            Add(s, value);
            return s;
        }

        public void Merge(TokenDictionary td)
        {
            // Existing keys keep their values; only new keys are copied.
            foreach (var kvp in td)
            {
                if (!ContainsKey(kvp.Key))
                {
                    Add(kvp.Key, kvp.Value);
                }
            }
        }
    }
}
