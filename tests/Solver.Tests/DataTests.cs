using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Solver;
using Solver.General;
using Solver.Input;
using Xunit;

namespace Solver.Tests
{
    public class DataTests
    {
        [Fact]
        public void InitializeLoadsTheDataFiles()
        {
            SolverSetup.Initialize();

            Assert.Contains("algebra", Variables.GChapterData.Keys);
            Assert.Contains("factor", Variables.GKeywords);
            Assert.Equal("~;2;(2)~", SymbolicForm.FindSymbol("1.414214"));
            Assert.Equal("Resolver para X0", Variables.GTranslationData["Solve for X0"]["es"]);
        }

        [Fact]
        public void AlgebraChaptersListTheirTopics()
        {
            var menu = new ChapterMenu(new ProductName { isAlgebra = true }, false);

            var chapters = menu.GetChapterList();
            Assert.Equal("Word Problems", chapters[0]);
            Assert.Contains("Expressions and Polynomials", chapters);
            Assert.Contains(menu.GetSubjectsForChapter("Expressions and Polynomials"), s => s.id == 78);
            // Keys of five characters or fewer are chapter indexes.
            Assert.Equal(new[] { 414, 5000 }, menu.GetSubjectsForChapter("0").Select(s => s.id));

            menu.ci = new CultureInfo("es");
            Assert.Contains("Expresiones y polinomios", menu.GetChapterList());
        }

        [Fact]
        public void UnitsAndFormulasComeFromFormulaData()
        {
            new ProblemBreakdown("5 meters", new ProductName());
            Assert.Equal("m", Variables.GUnits["meters"]);

            // Known time and velocity: the distance formula solves for d.
            var known = new SortedList<string, string> { { "t", "t" }, { "v", "v" } };
            var distance = new UnitProcessor("").getSolveable(known, new Collection<UnitData>()).Single(f => f.l == "d");
            Assert.Equal("v*t", distance.r);
            Assert.Equal("distance", distance.getVarName);
        }

        [Fact]
        public void TopicNameIsTranslated()
        {
            var language = new Language();
            Assert.Equal("Resolver para @VAR", language.TranslateTopic(new Subject(1), "es"));
            Assert.Equal("Encontrar o domínio", language.TranslateTopic(new Subject(11), "pt"));
        }
    }
}
