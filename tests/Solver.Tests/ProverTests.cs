/*
 * Tests the geometry prover on small drawings built from labelled points and segments. P, Segment,
 * Kite and Fact build the GeomData and its given facts. The GeomData constructor derives points,
 * segments, angles and triangles, and the Prover looks them up by name. Other tests check that
 * congruence statements compare by vertex correspondence, not by the order they are written in.
 * prove() reaches goals by SAS, the angle sum or CPCTC, or leaves them unproved, and makeProof
 * numbers the resulting chain. Each test makes its own Prover.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Prover;
using Xunit;

namespace Solver.Tests
{
    public class ProverTests
    {
        /// <summary>
        /// Every point is marked as an endpoint. index is left unset except where a test assigns
        /// it.
        /// </summary>
        private static Solver.Point P(string label, double x, double y)
        {
            return new Solver.Point { label = label, x = x, y = y, endpoint = true };
        }

        private static Solver.Shape Segment(params Solver.Point[] points)
        {
            return new Solver.Shape { type = "segment", points = points };
        }

        /// <summary>
        /// Triangles ABC and ABD on either side of AB (drawing coordinates are pixels).
        /// </summary>
        private static GeomData Kite()
        {
            // C and D mirror each other across AB at x = 200, so AC and AD have the same length,
            // sqrt(200² + 300²). The givens in later tests match the picture.
            Solver.Point a = P("A", 0, 0), b = P("B", 400, 0), c = P("C", 200, 300), d = P("D", 200, -300);
            var gd = new GeomData();
            // Five segments: the shared side AB and two more for each triangle; C and D are not
            // joined.
            foreach (var s in new[] { Segment(a, b), Segment(a, c), Segment(b, c), Segment(a, d), Segment(b, d) })
                gd.shapes.Add(s);
            return gd;
        }

        private static Given Fact(string shape, string op, string helper)
        {
            // The operator is the phrase the prover reads, such as "is congruent to" or "has a
            // measure of".
            return new Given { shape = shape, _operator = op, helper = helper };
        }

        [Fact]
        public void DrawingDataHasPointsSegmentsAnglesAndTriangles()
        {
            var triangle = new Solver.Shape { type = "triangle", points = new[] { P("A", 0, 0), P("B", 400, 0), P("C", 200, 300) } };
            // Each vertex gets its position in the triangle as index before the GeomData
            // constructor reads the shape.
            for (short i = 0; i < 3; i++)
                triangle.points[i].index = i;

            var gd = new GeomData(new Collection<Solver.Shape> { triangle });

            // Keys come in letter order, and each of the three sides appears under both spellings,
            // which gives six segment keys.
            Assert.Equal(new[] { "A", "B", "C" }, gd.points.Keys);
            Assert.Equal(new[] { "AB", "AC", "BA", "BC", "CA", "CB" }, gd.segments.Keys);
            // An angle is found both by its three-letter name and by its vertex alone. The
            // triangle is keyed in shapeslist by its vertex letters.
            Assert.Contains("ABC", gd.angles.Keys);
            Assert.Contains("B", gd.angles.Keys);
            Assert.Contains("ABC", gd.shapeslist.Keys);
        }

        [Fact]
        public void TriangleOfTheProverHasItsSidesAndAngles()
        {
            var prover = new Prover.Prover(Kite(), new Solver.Input.ProblemInfo());

            // getTriangle takes the "Triangle " prefixed name. getAngle with "Angle CAB" returns
            // the very angle object stored first in the triangle, the one at A.
            Triangle t = prover.getTriangle("Triangle ABC");

            Assert.Equal(new[] { "AB", "BC", "AC" }, t.segments.Select(x => x.ToString()));
            Assert.Equal(new[] { "A", "B", "C" }, t.angles.Select(x => x.vertex.label));
            Assert.Equal(t.angles[0], prover.getAngle("Angle CAB"));
        }

        [Fact]
        public void CongruencesCompareAsOneFactWhateverOrderTheyAreWrittenIn()
        {
            var prover = new Prover.Prover(Kite(), new Solver.Input.ProblemInfo());
            LineSegment ab = prover.getSegment("AB"), ba = prover.getSegment("BA"), ac = prover.getSegment("AC");
            Polygon abc = prover.getPolygon("Triangle ABC"), bca = prover.getPolygon("Triangle BCA");
            Polygon abd = prover.getPolygon("Triangle ABD"), bda = prover.getPolygon("Triangle BDA"), adb = prover.getPolygon("Triangle ADB");

            // AB≅AC and AC≅BA compare as one fact, because neither the segment order nor the
            // letter order within a segment matters. Pairing a segment with itself makes the
            // reflexive subtype.
            Assert.Equal(0, StmCongruentSegments.make(new Reason(), ab, ac).CompareTo(StmCongruentSegments.make(new Reason(), ac, ba)));
            Assert.IsType<StmReflexiveCongruentSegments>(StmCongruentSegments.make(new Reason(), ab, ba));
            // ABC≅ABD and BDA≅BCA match A→A, B→B and C→D, so they compare equal. ABC≅ADB matches B
            // with D, a different correspondence, so it does not.
            var same = new StmCongruentPolygons(new Reason(), abc, abd);
            Assert.Equal(0, same.CompareTo(new StmCongruentPolygons(new Reason(), bda, bca)));
            Assert.NotEqual(0, same.CompareTo(new StmCongruentPolygons(new Reason(), abc, adb)));
        }

        [Fact]
        public void ProvesTrianglesCongruentBySas()
        {
            // The two givens plus the shared side AB give two sides and their included angle.
            var gd = Kite();
            gd.givenitems.Add(Fact("Segment AC", "is congruent to", "Segment AD"));
            gd.givenitems.Add(Fact("Angle CAB", "is congruent to", "Angle DAB"));
            gd.proveitems.Add(new Prove { shape = "Triangle ABC", _operator = "is congruent to", helper = "Triangle ABD" });
            var prover = new Prover.Prover(gd, new Solver.Input.ProblemInfo());

            // makeProof appends each goal's chain of statements to proof and numbers them through
            // line, which is passed by ref.
            var found = prover.prove();
            var proof = new ProofProbStep();
            int line = 0;
            foreach (var goal in found)
                prover.makeProof(proof, goal, ref line);

            // A proved goal leaves prover.goals. The final SAS statement is step 4 and cites steps
            // 1, 2 and 3.
            Assert.Empty(prover.goals);
            Statement last = proof.Statements.Last();
            Assert.IsType<StmCongruentPolygons>(last);
            Assert.Equal("SAS", last.Reason.ToString());
            Assert.Equal("1,2,3", last.ProblemNumbersUsed);
            Assert.Equal(4, last.step);
            // The HTML renders math as MathML, so the vertex letters show up as <mi> elements.
            string html = proof.ToHTML(CultureInfo.InvariantCulture, true);
            Assert.Contains("SAS", html);
            Assert.Contains("<mi>D</mi>", html);
        }

        [Fact]
        public void TheProveTopicOfAProblemGivesTheProofOfItsDrawing()
        {
            // Initialize runs before the Problem is built. Solving the Prove topic with
            // GeomDataItem attached yields one ProofProbStep.
            SolverSetup.Initialize();
            var gd = Kite();
            gd.givenitems.Add(Fact("Segment AC", "is congruent to", "Segment AD"));
            gd.givenitems.Add(Fact("Angle CAB", "is congruent to", "Angle DAB"));
            gd.proveitems.Add(new Prove { shape = "Triangle ABC", _operator = "is congruent to", helper = "Triangle ABD" });
            var problem = new Problem("<div>Prove</div>", "Geometry", 485, "Prove", CultureInfo.InvariantCulture) { GeomDataItem = gd };

            StepHolder steps = problem.Solve();

            Assert.True(problem.success, problem._errorMessage);
            Assert.Equal("SAS", Assert.IsType<ProofProbStep>(Assert.Single(steps)).Statements.Last().Reason.ToString());
        }

        [Fact]
        public void FindsTheThirdAngleOfATriangleFromTheAngleSum()
        {
            var gd = new GeomData();
            Solver.Point a = P("A", 0, 0), b = P("B", 400, 0), c = P("C", 200, 300);
            foreach (var s in new[] { Segment(a, b), Segment(a, c), Segment(b, c) })
                gd.shapes.Add(s);
            gd.givenitems.Add(Fact("Angle CAB", "has a measure of", "50"));
            gd.givenitems.Add(Fact("Angle ABC", "has a measure of", "60"));
            var prover = new Prover.Prover(gd, new Solver.Input.ProblemInfo());
            // With no proveitems, the goal is added directly: the measure of angle ACB. The angle
            // sum gives 180 − 50 − 60 = 70.
            prover.goals.Add(new StmFindMeasure(new Reason(), prover.getAngle("ACB")));

            var found = (StmShapeMeasureNumber)prover.prove().Single();

            Assert.Equal(70, found.getNumber());
        }

        [Fact]
        public void ProvesBaseAnglesByMatchingATriangleWithItself()
        {
            var gd = new GeomData();
            Solver.Point a = P("A", 0, 0), b = P("B", 400, 0), c = P("C", 200, 300);
            foreach (var s in new[] { Segment(a, b), Segment(a, c), Segment(b, c) })
                gd.shapes.Add(s);
            // From AC≅BC, the base angles come by CPCTC, whose single supporting statement is a
            // triangle congruence.
            gd.givenitems.Add(Fact("Segment AC", "is congruent to", "Segment BC"));
            gd.proveitems.Add(new Prove { shape = "Angle CAB", _operator = "is congruent to", helper = "Angle CBA" });
            var prover = new Prover.Prover(gd, new Solver.Input.ProblemInfo());

            Statement found = prover.prove().Single();

            Assert.Equal("CPCTC", found.Reason.ToString());
            Assert.IsType<StmCongruentPolygons>(found.Reason.statments.Single());
        }

        [Fact]
        public void AGoalThatDoesNotFollowIsNotProved()
        {
            // With only a side given, SAS has no included angle, so nothing is proved and the goal
            // stays in goals.
            var gd = Kite();
            gd.givenitems.Add(Fact("Segment AC", "is congruent to", "Segment AD"));
            gd.proveitems.Add(new Prove { shape = "Triangle ABC", _operator = "is congruent to", helper = "Triangle ABD" });
            var prover = new Prover.Prover(gd, new Solver.Input.ProblemInfo());

            Assert.Empty(prover.prove());
            Assert.Single(prover.goals);
        }
    }
}
