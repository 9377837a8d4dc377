/*
 * Checks the solver's static data tables and the topics, examples and answers built from them.
 * `SolverSetup.Initialize` fills the shared `Variables` tables: chapters, keywords, translations,
 * examples and the symbol table. The tests then read those tables directly, or through
 * `ChapterMenu`, `Subject`, `Example`, `Problem`, `UnitProcessor` and `Language`. Several tests
 * change a menu's culture after it is built, to show that names are looked up again in the new
 * language.
 */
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
            // The decimal 1.414214, about √2, maps to the radical form ~;index;(radicand)~. The
            // solved answers below use the same form, where 2√12+√27 = 7√3 gives +7~;2;(+3)~.
            Assert.Equal("~;2;(2)~", SymbolicForm.FindSymbol("1.414214"));
            // Translations are keyed first by the English phrase, then by the language code.
            Assert.Equal("Resolver para X0", Variables.GTranslationData["Solve for X0"]["es"]);
        }

        [Fact]
        public void AlgebraChaptersListTheirTopics()
        {
            var menu = new ChapterMenu(new ProductName { isAlgebra = true }, false);

            var chapters = menu.GetChapterList();
            // Word Problems has no topic with an example: an empty chapter, left out of the list.
            Assert.Equal("Matrices and Vectors", chapters[0]);
            Assert.Contains("Expressions and Polynomials", chapters);
            Assert.Contains(menu.GetSubjectsForChapter("Expressions and Polynomials"), s => s.id == 78);
            // Keys of five characters or fewer are chapter indexes.
            Assert.Equal(new[] { 276, 277, 1053 }, menu.GetSubjectsForChapter("8").Select(s => s.id));

            // The same menu object is reused, and changing `ci` alone is enough for the chapter
            // list to come back in Spanish.
            menu.ci = new CultureInfo("es");
            Assert.Contains("Expresiones y polinomios", menu.GetChapterList());
        }

        [Fact]
        public void PreAlgebraFractionTopicsNameTheirOperation()
        {
            SolverSetup.Initialize();
            var menu = new ChapterMenu(new ProductName { isPreAlgebra = true }, false);
            // The add, subtract and multiply fraction topics, named as the examples tree shows them.
            System.Func<IEnumerable<string>> fractions = () => menu.GetSubjectsForChapterKVP("Numbers and Arithmetic").Where(t => t.Value >= 415 && t.Value <= 417).Select(t => t.Key);
            // Topic ids 415 to 417 are expected in this order: add, subtract, multiply.
            Assert.Equal(new[] { "Add", "Subtract", "Multiply" }, fractions());

            menu.ci = new CultureInfo("es");
            Assert.Equal(new[] { "Sumar", "Restar", "Multiplicar" }, fractions());
        }

        [Fact]
        public void EveryTopicOfTheExamplesTreeHasAnExample()
        {
            SolverSetup.Initialize();
            // Every subject is collected from every product and chapter of the chapter data,
            // leaving out entries whose id is 0.
            var listed = Variables.GChapterData.Values.SelectMany(p => p.Values).SelectMany(c => c).Where(s => s.id != 0).ToList();

            Assert.NotEmpty(listed);
            // The message names the topic id, so a failure shows which topic lacks a title or an
            // example.
            Assert.All(listed, s => Assert.True(s.title != "" && Variables.AsciiGExample.ContainsKey(s.id), "topic " + s.id));
        }

        // The example ZalleTo generates (complexity 4), as the editor's MathML, solved for its topic.
        [Theory]
        [InlineData(3, "3x-5≤2x+1", "<mn>3</mn><mi>x</mi><mo>-</mo><mn>5</mn><mo>≤</mo><mn>2</mn><mi>x</mi><mo>+</mo><mn>1</mn>", "+x<=+6")]
        [InlineData(407, "(2x^(3)-3x^(2)-3x+2)/(x-2)", "<mfrac><mrow><mn>2</mn><msup><mi>x</mi><mn>3</mn></msup><mo>-</mo><mn>3</mn><msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>3</mn><mi>x</mi><mo>+</mo><mn>2</mn></mrow><mrow><mi>x</mi><mo>-</mo><mn>2</mn></mrow></mfrac>", "+(+2x^+2^+x-1)")]
        [InlineData(524, "FV=5000,r=6%,t=8", "<mi>F</mi><mi>V</mi><mo>=</mo><mn>5000</mn><mo>,</mo><mi>r</mi><mo>=</mo><mn>6</mn><mo>%</mo><mo>,</mo><mi>t</mi><mo>=</mo><mn>8</mn>", "PV=+3137.0618567091370616949540463")]
        [InlineData(282, "12,15,11,18,15,20,14", "<mn>12</mn><mo>,</mo><mn>15</mn><mo>,</mo><mn>11</mn><mo>,</mo><mn>18</mn><mo>,</mo><mn>15</mn><mo>,</mo><mn>20</mn><mo>,</mo><mn>14</mn>", "15.0")]
        [InlineData(417, "(5)/(6)*(2)/(7)", "<mfrac><mn>5</mn><mn>6</mn></mfrac><mo>&sdot;</mo><mfrac><mn>2</mn><mn>7</mn></mfrac>", "+5/21")]
        [InlineData(85, "3x^(2)-10x+8", "<mn>3</mn><msup><mi>x</mi><mn>2</mn></msup><mo>-</mo><mn>10</mn><mi>x</mi><mo>+</mo><mn>8</mn>", "+(+x-2)(+3x-4)")]
        // A plus after a times sign (10*+0.5), an nth root evaluated, a point with its b=, a sum with no fraction
        // in an identity, negative exponents, a÷b, a subtracted rational expression.
        [InlineData(308, "n=20,p=0.3", "<mi>n</mi><mo>=</mo><mn>20</mn><mo>,</mo><mi>p</mi><mo>=</mo><mn>0.3</mn>", "<Z>mu<z>=+6.0")]
        [InlineData(289, "12,15,11,18,15,20,14", "<mn>12</mn><mo>,</mo><mn>15</mn><mo>,</mo><mn>11</mn><mo>,</mo><mn>18</mn><mo>,</mo><mn>15</mn><mo>,</mo><mn>20</mn><mo>,</mo><mn>14</mn>", "14.7")]
        [InlineData(574, "(-1,4),b=-2", "<mfenced><mrow><mo>-</mo><mn>1</mn><mo>,</mo><mn>4</mn></mrow></mfenced><mo>,</mo><mi>b</mi><mo>=</mo><mo>-</mo><mn>2</mn>", "+y=-6x-2")]
        [InlineData(347, "sec^(2)(x)-tan^(2)(x)=1", "<msup><mi>sec</mi><mn>2</mn></msup><mfenced><mi>x</mi></mfenced><mo>-</mo><msup><mi>tan</mi><mn>2</mn></msup><mfenced><mi>x</mi></mfenced><mo>=</mo><mn>1</mn>", "+1")]
        [InlineData(75, "(3x^(-2))/(y^(-3))", "<mfrac><mrow><mn>3</mn><msup><mi>x</mi><mrow><mo>-</mo><mn>2</mn></mrow></msup></mrow><msup><mi>y</mi><mrow><mo>-</mo><mn>3</mn></mrow></msup></mfrac>", "+3y^+3^/x^+2^")]
        [InlineData(418, "(7)/(8)-:(1)/(4)", "<mfrac><mn>7</mn><mn>8</mn></mfrac><mo>÷</mo><mfrac><mn>1</mn><mn>4</mn></mfrac>", "+7/2")]
        [InlineData(124, "(x)/(x-1)-(2)/(x+1)", "<mfrac><mi>x</mi><mrow><mi>x</mi><mo>-</mo><mn>1</mn></mrow></mfrac><mo>-</mo><mfrac><mn>2</mn><mrow><mi>x</mi><mo>+</mo><mn>1</mn></mrow></mfrac>", "+(+x^+2^-x+2)/(+x-1)(+x+1)")]
        // With no MathML given, the example's own (Variables.MathMLGExample): an integral's d is read as its
        // differential, like radicals add, the implicit, absolute value and radical product examples solve.
        [InlineData(377, "\\int4x^(3)-2xdx", null, "+x^+4^-x^+2^+C")]
        [InlineData(378, "\\int2x(x^(2)+1)^(3)dx", null, "+(+(+x^+2^+1)^+4^)/4+C")]
        [InlineData(120, "2\\sqrt(12)+\\sqrt(27)", null, "+7~;2;(+3)~")]
        [InlineData(379, "x^(2)-xy=5", null, "dy/dx=+2-y/x")]
        [InlineData(69, "|3-8|-|-2|", null, "+3")]
        [InlineData(122, "2\\sqrt(3)*3\\sqrt(6)", null, "+18~;2;(+2)~")]
        public void AnExampleOfTheTreeSolvesForItsTopic(int topicId, string example, string mathML, string answer)
        {
            // Worked values from the rows above: 5/6·2/7 = 10/42 = 5/21; 7/8 ÷ 1/4 = 7/2;
            // 3x²−10x+8 = (x−2)(3x−4); the seven values sum to 105, and 105/7 = 15.0; n·p = 20·0.3
            // = 6.0; and 5000/1.06⁸ ≈ 3137.06.
            var topic = new Subject(topicId.ToString());
            Assert.Equal(example, new Example(topic) { complexity = 4 }.ToAsciiMath());

            // When a row gives no MathML, the last stored MathML example for the topic is used.
            // Either way the MathML is wrapped in div and math elements before it is passed to
            // Problem.
            var problem = new Problem("<div><math>" + (mathML ?? Variables.MathMLGExample[topicId].Last()) + "</math></div>", "Algebra", topicId, topic.title, new CultureInfo("en"));
            // Only the final line of the solution, `last`, is compared.
            Assert.Equal(answer, problem.Solve().last);
        }

        [Fact]
        public void TheImplicitTopicNamesItsDerivative()
        {
            var topic = new Subject("379");
            Assert.Equal("Find dy/dx", topic.title);

            // For x²+y²=25, differentiating gives 2x + 2y·dy/dx = 0, so dy/dx = −x/y.
            var problem = new Problem("<div><math><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><msup><mi>y</mi><mn>2</mn></msup><mo>=</mo><mn>25</mn></math></div>", "Calculus", 379, topic.title, new CultureInfo("en"));
            Assert.Equal("dy/dx=-x/y", problem.Solve().last);
        }

        [Fact]
        public void UnitsAndFormulasComeFromFormulaData()
        {
            // The breakdown object itself is thrown away. It is built for its side effect: filling
            // `Variables.GUnits`, which the next line reads.
            new ProblemBreakdown("5 meters", new ProductName());
            Assert.Equal("m", Variables.GUnits["meters"]);

            // Known time and velocity: the distance formula solves for d.
            var known = new SortedList<string, string> { { "t", "t" }, { "v", "v" } };
            // `Single` fails if no formula, or more than one, has d on its left side. `r` holds
            // the right side, solved from the known t and v.
            var distance = new UnitProcessor("").getSolveable(known, new Collection<UnitData>()).Single(f => f.l == "d");
            Assert.Equal("v*t", distance.r);
            Assert.Equal("distance", distance.getVarName);
        }

        [Fact]
        public void TopicNameIsTranslated()
        {
            var language = new Language();
            // Subjects are built here from integer ids, while the other tests use strings. The
            // @VAR placeholder is left in the translated text.
            Assert.Equal("Resolver para @VAR", language.TranslateTopic(new Subject(1), "es"));
            Assert.Equal("Encontrar o domínio", language.TranslateTopic(new Subject(11), "pt"));
        }
    }
}
