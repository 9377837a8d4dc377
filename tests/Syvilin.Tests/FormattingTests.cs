using System.Collections.ObjectModel;
using System.Linq;
using Solver;
using Syvilin;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>clsFormatting as Globals.formatting uses it, drawing through clsFprint.</summary>
    public class FormattingTests
    {
        static readonly clsFormatting formatting = new clsFormatting { isNewSyvilin = true, isAndroid = true };

        static string FixInput(string input)
        {
            string explanation = "";
            Collection<WordInfo> words = new Collection<WordInfo>();
            return formatting.FixInput(input, true, true, ref explanation, false, false, Globals.getProduct("Algebra"), ref words);
        }

        [Fact]
        public void FixInputTagsFractionsExponentsAndRoots()
        {
            Assert.Equal("2x+3=7", FixInput("2x+3=7"));
            Assert.Equal("<F>x+1/x<E>2<e><f>=<R>9<r>", FixInput("(x+1)/x^2=~9"));
        }

        [Fact]
        public void FixInputMarksWhatIsMissing()
        {
            Assert.Equal("2x+<C>?<c>=7", FixInput("2x+=7"));
            Assert.Equal("<F>x/<C>?<c><f>", FixInput("x/"));
        }

        [Fact]
        public void PopulateSubjectsListsTheTopicsOfAnEquation()
        {
            Collection<WordInfo> words = new Collection<WordInfo>();
            string[] topics = formatting.PopulateSubjects("2x+3=7", "Syvilin: Algebra", "", "", Globals.getProduct("Algebra"), ref words);
            Assert.True(topics.Length >= 3);
            Assert.NotEqual("", topics[0]);
            Assert.True(int.Parse(topics[1]) > 0);
            // Brackets right after a first letter, holding a decimal, group as brackets do.
            topics = formatting.PopulateSubjects("x[10.5-x]=3", "Syvilin: Algebra", "", "", Globals.getProduct("Algebra"), ref words);
            Assert.Equal("Solve for x", topics[0]);
        }

        [Fact]
        public void PopulateSubjectsOffersTheTopicsOfAWordProblemsTemplate()
        {
            Collection<WordInfo> words = new Collection<WordInfo>();
            string[] topics = formatting.PopulateSubjects("what is 20 percent of 50", "Syvilin: Basic Math", "", "", Globals.getProduct("Basic Math"), ref words);
            Assert.Equal(new[] { "Simplify", "2", "0" }, topics);
        }

        [Fact]
        public void PopulateSubjectsListsTheTopicsOfEachTypedForm()
        {
            // M[..], T[..] (angles A, C, B, sides AC, CB, AB, names) and lim[..] reach the Solver as the editor's matrix, triangle and limit.
            Collection<WordInfo> words = new Collection<WordInfo>();
            Assert.Contains("256", formatting.PopulateSubjects("M[1,2:3,4]", "Syvilin: Algebra", "", "", Globals.getProduct("Algebra"), ref words));
            Assert.Contains("394", formatting.PopulateSubjects("T[37,90,53,3,4,5,A,C,B]", "Syvilin: Trigonometry", "", "", Globals.getProduct("Trigonometry"), ref words));
            // C[..], a span, reaches the Solver as <Z>ISET,..<z>, offered Find the Basis.
            Assert.Contains("240", formatting.PopulateSubjects("C[M[1:2],M[2:4]]", "Syvilin: Linear Algebra", "", "", Globals.getProduct("Linear Algebra"), ref words));
            string[] topics = formatting.PopulateSubjects("lim[x:2,x^2+1]", "Syvilin: Calculus", "", "", Globals.getProduct("Calculus"), ref words);
            Assert.Equal(new[] { "Evaluate", "273" }, topics.Take(2));
            // P[..] (value,condition:value,condition) reaches it as the editor's piecewise "{ table".
            Assert.Contains("1161", formatting.PopulateSubjects("f(x)=P[x^2,x<0:x+1,x>=0]", "Syvilin: Algebra", "", "", Globals.getProduct("Algebra"), ref words));
            // A typed I (∞) and T (θ), <Z>I<z> and <Z>T<z>, reach the Solver as INFINITY and θ.
            Assert.Equal(new[] { "Evaluate", "273" }, formatting.PopulateSubjects("lim[x:I,1/x]", "Syvilin: Calculus", "", "", Globals.getProduct("Calculus"), ref words).Take(2));
            Assert.Contains("Solve for θ", formatting.PopulateSubjects("2sin(T)=1", "Syvilin: Trigonometry", "", "", Globals.getProduct("Trigonometry"), ref words));
            // A formula's digits, <S>2<s>, reach the Solver as 「2」, and its equation is found as typed, without the Solver's signs.
            Assert.Equal(new[] { "Balance", "537" }, formatting.PopulateSubjects("H2+O2=H2O", "Syvilin: Chemistry", "", "", Globals.getProduct("Chemistry"), ref words).Take(2));
        }

        [Fact]
        public void FindGlossaryTermsMarksAGlossaryWord()
        {
            string marked = formatting.FindGlossaryTerms("Find the absolute value of the number.", true, false);
            Assert.Contains("<span class='GlossaryTerm' index='", marked);
            Assert.Contains(">absolute value</span>", marked);
        }

        [Fact]
        public void MathIsDrawnAsAnImageWhereTheModeAsksForIt()
        {
            // Out of LaTeX mode (and not for the web site's image server) a fraction is drawn.
            string drawn = "";
            formatting.ImageOrText("<F>1/2<f>", ref drawn, false, false, false);
            Assert.Contains("<img src='data:image/", drawn);

            // In LaTeX mode a fraction stays LaTeX; only what LaTeX can't set, such as a long
            // division, is drawn, as a PNG on Android.
            string latex = "";
            formatting.ImageOrText("<F>1/2<f>", ref latex, false, true, true);
            Assert.Contains("\\dfrac{1}{2}", latex);
            string division = "";
            formatting.LatexOutput("<D>4,84,21<d>", ref division, false, true);
            Assert.Contains("<img src='data:image/png;base64, ", division);
        }
    }
}
