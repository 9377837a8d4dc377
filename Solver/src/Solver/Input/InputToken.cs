namespace Solver.Input
{
    /// <summary>One piece of a typed line as WordProcessor splits it: a word or a piece of math.</summary>
    internal class InputToken
    {
        public string Token;
        public bool IsWord;
        public bool IsProblem;
        /// <summary>The whole token was found in the word list.</summary>
        public bool InDictionary;

        public override string ToString()
        {
            return Token;
        }
    }
}
