/*
 * Parses a compound inequality such as left < center <= right. It finds the two comparison signs,
 * then cuts the text into left, center and right CompoundPolyStr pieces. The constructor strips
 * the <Z>/<z> markers and calls SetEqual, which stores the first sign in Equal1 and the second in
 * Equal2. Each side property removes the <O>/<o> markers, swaps both signs for a "Q" placeholder
 * and splits on it. get_isComplete uses these pieces to check that the variable stands alone in
 * the center.
 */
#region

using Solver.Core;

#endregion

namespace Solver.Equations
{
    internal class MultiIneqStr : AlgStr
    {
        /// <summary>
        /// Reverses the direction of Equal1, so "&lt;" becomes "&gt;" and "&lt;=" becomes "&gt;=";
        /// "=" or "" comes back unchanged.
        /// </summary>
        public string FlipEqual1()
        {
            if (Equal1 == "<") return ">";
            if (Equal1 == ">") return "<";
            if (Equal1 == ">=") return "<=";
            if (Equal1 == "<=") return ">=";
            return Equal1;
        }

        public bool HasUnion
        {
            get
            {
                // Any capital U anywhere in the text makes this true.
                return (str.Contains("<Z>U<z>") || str.Contains("U"));
            }
        }

        public bool HasIntersection
        {
            get
            {
                return (str.Contains("<Z>X<z>") || str.Contains("X"));
            }
        }

        /// <summary>
        /// Same reversal as FlipEqual1, applied to the second sign.
        /// </summary>
        public string FlipEqual2()
        {
            if (Equal2 == "<") return ">";
            if (Equal2 == ">") return "<";
            if (Equal2 == ">=") return "<=";
            if (Equal2 == "<=") return ">=";
            return Equal2;
        }


        public string Equal1 { get; private set; }

        public string Equal2 { get; private set; }

        public CompoundPolyStr LeftSide
        {
            get
            {
                //if there isn't an equal sign included, assume one
                if (Equal1 == "")
                    Equal1 = "=";
                //split up the multiStr [left eq1 mid eq2 right] on the return a seqment
                string use = str.Replace("<O>", "").Replace("<o>", "");
                // The longer sign is replaced first so a two-character sign is removed whole.
                // Example "1<x<=5": with Equal1 "<" replaced first, "<=" would become "Q=".
                // Replacing "<=" first gives "1<xQ5", then "1QxQ5", which splits into "1", "x" and
                // "5".
                if (Equal1.Length >= Equal2.Length)
                {
                    use = use.Replace(Equal1, "Q");
                    // An empty old value makes string.Replace throw ArgumentException, so a
                    // missing second sign is skipped.
                    if (Equal2 != "") use = use.Replace(Equal2, "Q");
                }
                else
                {
                    use = use.Replace(Equal2, "Q");
                    use = use.Replace(Equal1, "Q");
                }
                // Index 0 is the text before the first sign.
                return new CompoundPolyStr(use.Split("Q".ToCharArray())[0]);
            }
        }

        public CompoundPolyStr Center
        {
            get
            {
                string use = str.Replace("<O>", "").Replace("<o>", "");

                if (Equal1.Length >= Equal2.Length)
                {
                    use = use.Replace(Equal1, "Q");
                    if (Equal2 != "") use = use.Replace(Equal2, "Q");
                }
                else
                {
                    use = use.Replace(Equal2, "Q");
                    use = use.Replace(Equal1, "Q");
                }
                // Index 1 is the text between the two signs.
                return new CompoundPolyStr(use.Split("Q".ToCharArray())[1]);
            }
        }

        public CompoundPolyStr RightSide
        {
            get
            {
                string use, outt;
                use = str.Replace("<O>", "").Replace("<o>", "");
                // With no second sign there is no right segment, so an empty CompoundPolyStr is
                // returned.
                if (Equal2.Length == 0)
                    outt = "";
                else
                {
                    if (Equal1.Length >= Equal2.Length)
                    {
                        use = use.Replace(Equal1, "Q");
                        use = use.Replace(Equal2, "Q");
                    }
                    else
                    {
                        use = use.Replace(Equal2, "Q");
                        use = use.Replace(Equal1, "Q");
                    }
                    // Index 2 is the text after the second sign.
                    outt = use.Split("Q".ToCharArray())[2];
                }
                return new CompoundPolyStr(outt); ;
            }
        }

        /// <summary>
        /// True only when SetEqual found two signs.
        /// </summary>
        public bool IsMultiIneqStr()
        {
            if (Equal1 != "" && Equal2 != "")
                return true;
            return false;
        }

        public MultiIneqStr(string initStr) :
            base(initStr.Replace("<Z>", "").Replace("<z>", ""))
        {
            // Both signs start as "" because SetEqual assigns only when it finds a sign, and the
            // other members treat "" as "no sign".
            Equal2 = "";
            Equal1 = "";
            SetEqual();
        }

        /// <summary>
        /// Walks the text with a previous/current character pair. A sign is recorded when the
        /// previous character is &lt; or &gt;, and the current character decides whether "=" is
        /// added. The first sign found goes to Equal1 and every later one overwrites Equal2.
        /// Example "1&lt;x&lt;=5": at 'x' Equal1 becomes "&lt;", and at '=' Equal2 becomes "&lt;=".
        /// </summary>
        private void SetEqual()
        {
            char cur = '\0', prev;
            var swLeft = false;
            // The marker characters are removed so they cannot be read as signs or sit between "<"
            // and "=".
            string use = str.Replace("<O>", "").Replace("<o>", "")
                .Replace("「", "").Replace("」", "");
            for (var i = 0; i < use.Length; i++)
            {
                char c = use[i];
                prev = cur;
                cur = c;
                if (prev == char.Parse("<"))
                {
                    if (cur == char.Parse("="))
                    {
                        if (!swLeft)
                            Equal1 = "<=";
                        else
                            Equal2 = "<=";
                    }
                    else
                    {
                        if (!swLeft)
                            Equal1 = "<";
                        else
                            Equal2 = "<";
                    }
                    swLeft = true;
                }
                else if (prev == char.Parse(">"))
                {
                    if (cur == char.Parse("="))
                    {
                        if (!swLeft)
                            Equal1 = ">=";
                        else
                            Equal2 = ">=";
                    }
                    else
                    {
                        if (!swLeft)
                            Equal1 = ">";
                        else
                            Equal2 = ">";
                    }
                    swLeft = true;
                }
            }
            // With no < or > but two "=" reported by charCount, the text is treated as a chain of
            // two equalities.
            if (Equal1 == "" & Equal2 == "" && charCount("=") == 2)
            {
                Equal1 = "=";
                Equal2 = "=";
            }
        }

        /// <summary>
        /// Reparses str into a new object, so an Equal1 that LeftSide set to "=" does not count as
        /// a found sign. Example: "1&lt;x&lt;5" with var "x" gives true, but "1&lt;2x&lt;5" gives
        /// false because the center is not just "x".
        /// </summary>
        public bool get_isComplete(string var)
        {
            //place the requirements for a complete system here
            var test = new MultiIneqStr(str);

            //both comparison signs must be present
            if (test.Equal1 == "" || test.Equal2 == "")
                return false;
            //center must have var, but nothing else
            if (Center.numberOfTerms == 1 && Center.replaceFrontPlus() == var && !LeftSide.hasVariable(var) &&
                !RightSide.hasVariable(var))
                return true;
            return false;
        }
    }
}
