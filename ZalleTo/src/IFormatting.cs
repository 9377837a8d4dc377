/*
 * Declares formatting operations over problem input: populating subjects from topic data, fixing
 * input, producing LaTeX, and finding glossary terms and definitions. FixInput returns a string
 * and also writes through two ref parameters, while LatexOutput returns only through its ref
 * parameter.
 */
namespace ZalleTo
{
    using System.Collections.ObjectModel;
    using Solver;

    /// <summary>
    /// Interface IFormatting
    /// </summary>
    public interface IFormatting
    {
        string[] PopulateSubjects(getTopicsData _data, ProductName ProductInfo);
        string FixInput(string getString, bool CheckFinal, bool RemoveFTagParen, ref string ReturnExp, bool GraphInput, bool SkipFormat, ProductName ProductInfo, ref Collection<WordInfo> ProbBreakArray);
        void LatexOutput(string getStr, ref string AddToStr, bool isInput, bool IS_SYVILIN);
        string FindGlossaryTerms(string getSentence, bool IS_SYVILIN, bool LATEX_MODE);
        string GlossaryDefinition(int GlossaryIndex, bool IS_SYVILIN, bool LATEX_MODE, bool isInput = true);
    }
}
