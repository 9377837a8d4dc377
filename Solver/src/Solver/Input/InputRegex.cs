using System.Text.RegularExpressions;

namespace Solver.Input
{
    /// <summary>A rewrite rule WordProcessor applies to a typed line: the pattern and its replacement.</summary>
    internal class InputRegex
    {
        public Regex Regex;
        public string Replacement;
    }
}
