/*
 * Static entry points that pass every call, arguments unchanged, to the platform's IFormatting
 * implementation, resolved through Xamarin.Forms' DependencyService on each call; no formatting
 * logic lives here.
 */
using Xamarin.Forms;

using Solver;

namespace ZalleTo
{
    public static class Formatting
    {
        public static string[] PopulateSubjects(getTopicsData _data, ProductName ProductInfo)
        {
            return DependencyService.Get<IFormatting>().PopulateSubjects(_data,ProductInfo);
        }

        /// <summary>
        /// ReturnExp and ProbBreakArray are passed by ref, so whatever the implementation assigns
        /// to them reaches the caller; ProductInfo can come from Globals.getProduct, which sets one
        /// subject flag.
        /// </summary>
        public static string FixInput(string getString, bool CheckFinal, bool RemoveFTagParen, ref string ReturnExp, bool GraphInput, bool SkipFormat, ProductName ProductInfo, ref System.Collections.ObjectModel.Collection<WordInfo> ProbBreakArray)
        {
            return DependencyService.Get<IFormatting>().FixInput(getString,CheckFinal,RemoveFTagParen,ref ReturnExp, GraphInput, SkipFormat, ProductInfo, ref ProbBreakArray);
        }

        /// <summary>
        /// Returns nothing; its output comes back through AddToStr.
        /// </summary>
        public static void LatexOutput(string getStr, ref string AddToStr, bool isInput, bool IS_SYVILIN)
        {
            DependencyService.Get<IFormatting>().LatexOutput(getStr,ref AddToStr, isInput, IS_SYVILIN);
        }

        public static string FindGlossaryTerms(string getSentence, bool IS_SYVILIN, bool LATEX_MODE)
        {
            return DependencyService.Get<IFormatting>().FindGlossaryTerms(getSentence, IS_SYVILIN, LATEX_MODE);
        }

        public static string GlossaryDefinition(int GlossaryIndex, bool IS_SYVILIN, bool LATEX_MODE, bool isInput = true)
        {
            return DependencyService.Get<IFormatting>().GlossaryDefinition(GlossaryIndex, IS_SYVILIN, LATEX_MODE, isInput);
        }
    }
}
