/*
 * Keeps a fixed glossary of maths, physics and chemistry terms, each paired with an Explanation
 * that holds its definition, and uses it to turn plain explanation text into HTML with clickable
 * terms. The static constructor builds the entries, sorts them, numbers each with its array
 * position as Id, and builds a trie over them for matching. GlossarizeExplanation scans a text
 * with that trie and wraps each matched term in a span whose index attribute is the entry's Id.
 * GetDefinition turns such an Id back into HTML for the term and its definition, which works only
 * because Id equals array position. GetEntries and GetEntriesStartingWith give term-ordered
 * listings, and no method here reassigns the two fields after the static constructor.
 */
using System.Linq;

namespace Solver.Solver2.Explanations
{
    /// <summary>
    /// Static class, so the table is built once per application domain and shared by every caller;
    /// there is no per-instance glossary and nothing to construct or dispose.
    /// </summary>
    public static class Glossary
    {
        /// <summary>
        /// All glossary entries, sorted by the static constructor. After it finishes, each entry's
        /// Id equals its index in this array, and GetDefinition relies on that to read an entry
        /// straight from a span's index value.
        /// </summary>
        private static GlossaryEntry[] _glossary;
        /// <summary>
        /// Trie over the same entry objects as the array, used only by GlossarizeExplanation to
        /// find where a term starts and ends inside running text.
        /// </summary>
        private static GlossaryTrie _glossaryTrie;

        /// <summary>
        /// Runs once, before the first use of any static member, so every public method sees a
        /// table that is already sorted, numbered and indexed. If anything in here throws, every
        /// later use of Glossary fails with a TypeInitializationException rather than retrying.
        /// More placeholder counts for entries built with new Explanation: Chain Rule and radical
        /// each have only placeholder 0 and one argument; parentheses, parenthesis and percent have
        /// placeholders 0 and 1 and two arguments; determinant has placeholders 0 to 3 and four
        /// arguments, two strings around two Multiplication nodes.
        /// </summary>
        static Glossary()
        {
            // The order in this list does not matter, because the array is sorted right after.
            // Adding or removing a term shifts the Id of every entry that sorts after it. Any
            // index value stored in HTML generated earlier would then open a different definition.
            // Entries built with new Explanation use numbered placeholders filled from the
            // arguments that follow the text, in order. For example, the logarithm entry has
            // placeholders 0 to 6 and exactly seven arguments after the text. The Euler's formula
            // entry has placeholders 0 to 3 and four arguments. When editing such an entry, the
            // count and order of the arguments must keep matching the placeholders. Plain texts go
            // through Explanation.MakeFromSolver, already delimited: maths between # marks, the rest words.
            _glossary = new GlossaryEntry[]
            {
    new GlossaryEntry("abscissa",Explanation.MakeFromSolver("The first element in a coordinate pair.  When graphed in the coordinate plane, it is the distance from the y-axis.  Frequently called the x coordinate.", true)),
    new GlossaryEntry("absolute value",Explanation.MakeFromSolver("The distance of a number from zero; the positive value of a number.", true)),
    new GlossaryEntry("acid",Explanation.MakeFromSolver("Traditionally considered any chemical compound that, when dissolved in water, gives a solution with a hydrogen ion activity greater than in pure water (a pH less than #7.0# ).", true)),
    new GlossaryEntry("acute angle",Explanation.MakeFromSolver("A positive angle measuring less than #90# degrees.", true)),
    new GlossaryEntry("acute triangle",Explanation.MakeFromSolver("A triangle with all angles measuring less than #90# degrees.", true)),
    new GlossaryEntry("addend",Explanation.MakeFromSolver("A number which is involved in addition.  Numbers being added are considered to be the addends.", true)),
    new GlossaryEntry("addition",Explanation.MakeFromSolver("Calculating a sum by adding two or more numbers.", true)),
    new GlossaryEntry("additive inverse",Explanation.MakeFromSolver("The additive inverse of any number #x# is the number that gives zero when added to #x#. Example: the additive inverse of #5# is #-5#.", true)),
    new GlossaryEntry("adjacent angles",Explanation.MakeFromSolver("Two angles that share both a side and a vertex.", true)),
    new GlossaryEntry("algebra",Explanation.MakeFromSolver("A branch of mathematics in which variables are substituted for unknown values to solve a particular problem.", true)),
    new GlossaryEntry("algorithm",Explanation.MakeFromSolver("A step-by-step procedure for carrying out computation.", true)),
    new GlossaryEntry("alternate angles",Explanation.MakeFromSolver("Two angles that are in opposite locations when lines are cut by a transversal.", true)),
    new GlossaryEntry("altitude",Explanation.MakeFromSolver("Length from the uppermost point of a triangle to the line opposite.", true)),
    new GlossaryEntry("angle",Explanation.MakeFromSolver("The union of two rays with a common endpoint, called the vertex.", true)),
    new GlossaryEntry("anion",Explanation.MakeFromSolver("An ion with more electrons than protons, giving it a net negative charge.", true)),
    new GlossaryEntry("annulus",Explanation.MakeFromSolver("The portion of a plane bounded by two concentric circles in the plane.", true)),
    new GlossaryEntry("antiderivative",Explanation.MakeFromSolver("An antiderivative of a function #f# is a function #F# whose derivative is equal to #f# .  Example: #F'=f# .", true)),
    new GlossaryEntry("approximate",Explanation.MakeFromSolver("Estimate.", true)),
    new GlossaryEntry("arc",Explanation.MakeFromSolver("A portion of the circumference of a circle.", true)),
    new GlossaryEntry("area",Explanation.MakeFromSolver("The number of square units covering a shape or figure.", true)),
    new GlossaryEntry("arithmetic",Explanation.MakeFromSolver("Method of computing using addition, subtraction, multiplication, or division.", true)),
    new GlossaryEntry("arithmetic sequence",Explanation.MakeFromSolver("A sequence with the difference between two consecutive terms constant. The difference is called the common difference.", true)),
    new GlossaryEntry("array",Explanation.MakeFromSolver("A set of numbers that will follow a specific pattern.  An orderly arrangement often in rows, columns or a matrix.", true)),
    new GlossaryEntry("associative property",Explanation.MakeFromSolver("When performing an operation on three or more numbers, the result is unchanged by the way the numbers are grouped.", true)),
    new GlossaryEntry("associative property of addition",Explanation.MakeFromSolver("#(a+b)+c=a+(b+c)#", true)),
    new GlossaryEntry("associative property of multiplication",Explanation.MakeFromSolver("#(a*b)*c=a*(b*c)#", true)),
    new GlossaryEntry("asymptote",Explanation.MakeFromSolver("On a graph, a line which is approached by a curve but never reached.", true)),
    new GlossaryEntry("atom",Explanation.MakeFromSolver("A basic unit of matter consisting of a dense, central nucleus surrounded by a cloud of negatively charged electrons.", true)),
    new GlossaryEntry("atomic mass",Explanation.MakeFromSolver("The mass of an atom, most often expressed in unified atomic mass units.", true)),
    new GlossaryEntry("atomic number",Explanation.MakeFromSolver("The number of protons found in the nucleus of an atom and therefore identical to the charge number of the nucleus.", true)),
    new GlossaryEntry("attribute",Explanation.MakeFromSolver("A characteristic to describe an object usually within a pattern.  The attribute usually refers to the shape, size, or color.", true)),
    new GlossaryEntry("average",Explanation.MakeFromSolver("A number that represents the characteristics of a data set, calculated by adding a group of numbers then dividing by the number of elements in that group.", true)),
    new GlossaryEntry("axiom",Explanation.MakeFromSolver("A basic assumption about a mathematical system from which theorems can be deduced.  For example, the system could be the points and lines in the plane.  Then an axiom would be that given any two distinct points in the plane, there is a unique line through them.", true)),
    new GlossaryEntry("axis",Explanation.MakeFromSolver("The horizontal and vertical lines that form the quadrants of the coordinate plane.  The horizontal axis is usually called the x-axis, the vertical axis is usually called the y-axis.", true)),
    new GlossaryEntry("axis of symmetry",Explanation.MakeFromSolver("A line that passes through a figure in such a way that the part of the figure on one side of the line is a mirror reflection of the part on the other side of the line.", true)),
    new GlossaryEntry("base",Explanation.MakeFromSolver("1. The bottom of a plane figure or three-dimensional figure.  2. The number that is raised to various powers to generate the principal counting units of a number system.  3. An aqueous substance that can accept hydrogen ions.", true)),
    new GlossaryEntry("base 10",Explanation.MakeFromSolver("the numbering system in common use, in which each place to the left or right of the decimal represents a power of #10#.", true)),
    new GlossaryEntry("bar graph",Explanation.MakeFromSolver("A visual representation of horizontal and vertical bars or lines to represent data.", true)),
    new GlossaryEntry("bell curve",Explanation.MakeFromSolver("The shape of the graph that indicates the normal distribution.", true)),
    new GlossaryEntry("benchmark",Explanation.MakeFromSolver("Point of reference used in estimation.", true)),
    new GlossaryEntry("binomial",Explanation.MakeFromSolver("A polynomial with two terms.  Example: #(2x+3)#", true)),
    new GlossaryEntry("binomial distribution",Explanation.MakeFromSolver("In probability, a binomial distribution gives the probabilities of #k# outcomes #A# (or #n-k# outcomes #B#) in #n# independent trials for a two-outcome experiment in which the possible outcomes are denoted #A# and #B#.", true)),
    new GlossaryEntry("binomial theorem",Explanation.MakeFromSolver("In mathematics, a theorem that specifies the complete expansion of a binomial raised to any positive integer power.", true)),
    new GlossaryEntry("bisect",Explanation.MakeFromSolver("To divide into two congruent parts.", true)),
    new GlossaryEntry("box-and-whiskers plot",Explanation.MakeFromSolver("A type of graph used in data management particularly useful in showing the spread of the distribution of the data.", true)),
    new GlossaryEntry("broken-line graph",Explanation.MakeFromSolver("A type of graph used in data management where the data points are joined by line segments.", true)),
    new GlossaryEntry("calculate",Explanation.MakeFromSolver("To compute or simplify.", true)),
    new GlossaryEntry("calculator",Explanation.MakeFromSolver("A machine used for computation.", true)),
    new GlossaryEntry("calculus",Explanation.MakeFromSolver("The branch of mathematics involving derivatives and integrals.  The study of motion in which changing values are studied.", true)),
    new GlossaryEntry("capacity",Explanation.MakeFromSolver("The amount a container holds.", true)),
    new GlossaryEntry("cardinal number",Explanation.MakeFromSolver("A whole number, used to answer the question \"how many?\"", true)),
    new GlossaryEntry("Cartesian coordinates",Explanation.MakeFromSolver("A system in which points on a plane are identified by an ordered pair of numbers, representing the distances to two or three perpendicular axes.", true)),
    new GlossaryEntry("cation",Explanation.MakeFromSolver("An ion with more protons than electrons.", true)),
    new GlossaryEntry("Celsius",Explanation.MakeFromSolver("A temperature scale in which water freezes at #0<E>o<e># and boils at #100<E>o<e>#.", true)),
    new GlossaryEntry("census",Explanation.MakeFromSolver("Information gathered from all people in a population.", true)),
    new GlossaryEntry("centi-",Explanation.MakeFromSolver("In the metric system, a prefix meaning hundredth.", true)),
    new GlossaryEntry("central angle",Explanation.MakeFromSolver("An angle that has its vertex at the center of a circle.", true)),
    new GlossaryEntry("center of rotation",Explanation.MakeFromSolver("The point around which an object is rotated.", true)),
    new GlossaryEntry("Chain Rule",new Explanation("A formula for the derivative of the composite of two functions: {0}",new Solver.Solver2.Operators.BinaryOperators.Equality(new Solver.Solver2.LiteralNodes.PrimeLiteral(new Solver.Solver2.LiteralNodes.CompositeFunctionLiteral((global::Solver2.Node)new global::Solver2.Factors.Variable("f"), (global::Solver2.Node)new global::Solver2.Factors.Variable("g"), (global::Solver2.Node)null, (Explanation)null), 1, null, null), new global::Solver2.Operators.BinaryOperators.Multiplication((global::Solver2.Node)new Solver.Solver2.LiteralNodes.CompositeFunctionLiteral((global::Solver2.Node)new Solver.Solver2.LiteralNodes.PrimeLiteral(new global::Solver2.Factors.Variable("f"), 1, null, null), (global::Solver2.Node)new global::Solver2.Factors.Variable("g"), (global::Solver2.Node)null, (Explanation)null), (global::Solver2.Node)new Solver.Solver2.LiteralNodes.PrimeLiteral(new global::Solver2.Factors.Variable("g"), 1, null, null), false, true, false, false, (global::Solver2.Node)null, (Explanation)null), null, null))),
    new GlossaryEntry("chemical element",Explanation.MakeFromSolver("A pure chemical substance consisting of one type of atom distinguished by its atomic number, which is the number of protons in its nucleus.", true)),
    new GlossaryEntry("chemical reaction",Explanation.MakeFromSolver("A process that leads to the transformation of one set of chemical substances to another.", true)),
    new GlossaryEntry("chord",Explanation.MakeFromSolver("A line segment that connects two points on a curve.", true)),
    new GlossaryEntry("circle",Explanation.MakeFromSolver("The set of points in a plane that are a fixed distance from a given point, called the center.", true)),
    new GlossaryEntry("circle graph",Explanation.MakeFromSolver("A pictorial way of displaying how an entire thing, represented by the circle's interior, is distributed.", true)),
    new GlossaryEntry("circumference",Explanation.MakeFromSolver("The distance around a circle.", true)),
    new GlossaryEntry("closed curve",Explanation.MakeFromSolver("A string of connected points in which the beginning of the string joins the end of the string.", true)),
    new GlossaryEntry("coefficient",Explanation.MakeFromSolver("A constant that multiplies a variable.", true)),
    new GlossaryEntry("collinear",Explanation.MakeFromSolver("Points are collinear if they lie on the same line.", true)),
    new GlossaryEntry("combination",Explanation.MakeFromSolver("A selection in which order has no importance.", true)),
    new GlossaryEntry("combine",Explanation.MakeFromSolver("To join, or bring together.", true)),
    new GlossaryEntry("combined gas law",Explanation.MakeFromSolver("A gas law which combines Charles's law, Boyle's law, and Gay-Lussac's law.", true)),
    new GlossaryEntry("commission",Explanation.MakeFromSolver("Earnings based on the amount of total sales.", true)),
    new GlossaryEntry("common denominator",Explanation.MakeFromSolver("A denominator shared by two or more fractions.", true)),
    new GlossaryEntry("common factor",Explanation.MakeFromSolver("A factor of two or more numbers.", true)),
    new GlossaryEntry("common multiple",Explanation.MakeFromSolver("A multiple of two or more numbers.", true)),
    new GlossaryEntry("commutative property",Explanation.MakeFromSolver("The order of numbers in a calculation does not affect the result.", true)),
    new GlossaryEntry("commutative property of addition",Explanation.MakeFromSolver("#a+b=b+a#", true)),
    new GlossaryEntry("commutative property of multiplication",Explanation.MakeFromSolver("#a*b=b*a#", true)),
    new GlossaryEntry("compass",Explanation.MakeFromSolver("An instrument used for drawing circles, describing circles, or measuring distances.  Consists of two hinged, movable legs.", true)),
    new GlossaryEntry("compatible numbers",Explanation.MakeFromSolver("Numbers that are easy to manipulate mentally.  Example: #25*4# , #8+2#", true)),
    new GlossaryEntry("compensation",Explanation.MakeFromSolver("Adjusting an estimated answer up or down to more closely approximate the value.", true)),
    new GlossaryEntry("complement",Explanation.MakeFromSolver("The difference between a right angle and the angle.", true)),
    new GlossaryEntry("complementary angles",Explanation.MakeFromSolver("Two angles whose sum is #90<E>o<e>#.", true)),
    new GlossaryEntry("complement set",Explanation.MakeFromSolver("A set whose elements do not belong to a given set.", true)),
    new GlossaryEntry("complex numbers",Explanation.MakeFromSolver("Numbers that have the form #a+bi# where #a# and #b# are real numbers and #i# satisfies the equation #i<E>2<e>=-1#.", true)),
    new GlossaryEntry("composite",Explanation.MakeFromSolver("A natural number that is not prime.", true)),
    new GlossaryEntry("compound bar graph",Explanation.MakeFromSolver("A bar graph that compares two or more quantities simultaneously.", true)),
    new GlossaryEntry("compound event",Explanation.MakeFromSolver("The outcome of a probability experiment that involves more than one object.  Example: when you roll two dice and the result is a #5# on one and a #2# on the other, this is a compound event.", true)),
    new GlossaryEntry("compound inequality",Explanation.MakeFromSolver("Two or more inequalities that may have a common solution.", true)),
    new GlossaryEntry("concave polygon",Explanation.MakeFromSolver("A polygon with at least one interior angle with measure greater than #180<E>o<e>#.", true)),
    new GlossaryEntry("concentration",Explanation.MakeFromSolver("The measure of how much of a given substance there is mixed with another substance.", true)),
    new GlossaryEntry("concentric",Explanation.MakeFromSolver("With reference to circles, having the same center.", true)),
    new GlossaryEntry("cone",Explanation.MakeFromSolver("A three-dimensional figure with a circular base and one vertex.", true)),
    new GlossaryEntry("congruent",Explanation.MakeFromSolver("Angles or figures that have the same size and shape.", true)),
    new GlossaryEntry("conic section",Explanation.MakeFromSolver("The section formed by the intersection of a plane and a cone.", true)),
    new GlossaryEntry("conjecture",Explanation.MakeFromSolver("An educated guess.", true)),
    new GlossaryEntry("consecutive",Explanation.MakeFromSolver("Following, in succession, without interruption.", true)),
    new GlossaryEntry("consistent system",Explanation.MakeFromSolver("A system of equations that has at least one solution.", true)),
    new GlossaryEntry("constant",Explanation.MakeFromSolver("A fixed value that does not change.", true)),
    new GlossaryEntry("convex polygon",Explanation.MakeFromSolver("A polygon with each interior angle measuring less than #180<E>o<e>#.", true)),
    new GlossaryEntry("coordinate",Explanation.MakeFromSolver("A number in an ordered pair that names the location of a point on the coordinate plane.  The first number in the ordered pair is called the abscissa and the second number is the ordinate.", true)),
    new GlossaryEntry("coordinate plane",Explanation.MakeFromSolver("The plane determined by a horizontal number line, called the x-axis, and a vertical number line, called the y-axis, intersecting at a point called the origin.  Each point in the coordinate plane can be specified by an ordered pair of numbers.", true)),
    new GlossaryEntry("coplanar",Explanation.MakeFromSolver("Points that lie within the same plane.", true)),
    new GlossaryEntry("correlation",Explanation.MakeFromSolver("A type of relationship between two variables.  Two variables may be related as a positive correlation, a negative correlation, or illustrate no correlation.", true)),
    new GlossaryEntry("corresponding angles",Explanation.MakeFromSolver("Angles that have the same relative positions.", true)),
    new GlossaryEntry("cosecant",Explanation.MakeFromSolver("In a right triangle, the ratio of the length of the hypotenuse to the length of the opposite side; the reciprocal of the sine.", true)),
    new GlossaryEntry("cosine",Explanation.MakeFromSolver("In a right triangle, the ratio of the length of the adjacent side to the length of the hypotenuse.", true)),
    new GlossaryEntry("cotangent",Explanation.MakeFromSolver("In a right triangle, the ratio of the length of the adjacent side to the length of the opposite side; the reciprocal of the tangent.", true)),
    new GlossaryEntry("counting numbers",Explanation.MakeFromSolver("The natural numbers, or the numbers used to count.", true)),
    new GlossaryEntry("counting principle",Explanation.MakeFromSolver("If a first event has #n# outcomes and a second event has #m# outcomes, then the first event followed by the second event has #n# times #m# outcomes.", true)),
    new GlossaryEntry("Cramer's Rule",Explanation.MakeFromSolver("A theorem in linear algebra, which gives the solution of a system of linear equations in terms of determinants.", true)),
    new GlossaryEntry("critical points",Explanation.MakeFromSolver("A critical point of a function of a real variable is any value in the domain where either the function is not differentiable or its derivative is 0.", true)),
    new GlossaryEntry("cross multiply",Explanation.MakeFromSolver("In a proportion, to rewrite the equation so that the product of the means equals the product of the extremes.", true)),
    new GlossaryEntry("cross product",Explanation.MakeFromSolver("A product found by multiplying the numerator of one fraction by the denominator of another fraction and the denominator of the first fraction by the numerator of the second.", true)),
    new GlossaryEntry("cube",Explanation.MakeFromSolver("A solid figure with six square faces.", true)),
    new GlossaryEntry("cube root",Explanation.MakeFromSolver("A number that when cubed (taken to the power of #3# ) gives the original number.", true)),
    new GlossaryEntry("cubic",Explanation.MakeFromSolver("Having the shape of a cube.  When referring to volume, describing in terms of the volume of a cube with the indicated length edge.", true)),
    new GlossaryEntry("curve",Explanation.MakeFromSolver("The graphic representation of an algebraic equation; a connected set of points.", true)),
    new GlossaryEntry("cylinder",Explanation.MakeFromSolver("A three-dimensional figure having two parallel bases that are congruent circles.", true)),
    new GlossaryEntry("Dalton's law",Explanation.MakeFromSolver("States that the total pressure exerted by a gaseous mixture is equal to the sum of the partial pressures of each individual component in a gas mixture.", true)),
    new GlossaryEntry("data",Explanation.MakeFromSolver("Gathered information.", true)),
    new GlossaryEntry("decimal number",Explanation.MakeFromSolver("The numbers in the base #10# number system, having one or more places to the right of a decimal point.", true)),
    new GlossaryEntry("decimal point",Explanation.MakeFromSolver("A symbol (looking exactly like a period) used to separate the whole number part (on the left) from the fractional part (on the right).", true)),
    new GlossaryEntry("degree",Explanation.MakeFromSolver("A unit of measure for angles equal to #1/360# of a full circle.", true)),
    new GlossaryEntry("denominator",Explanation.MakeFromSolver("The bottom part of a fraction.", true)),
    new GlossaryEntry("density",Explanation.MakeFromSolver("Mass per unit volume of a substance.", true)),
    new GlossaryEntry("dependent events",Explanation.MakeFromSolver("Two events in which the outcome of the second is influenced by the outcome of the first.", true)),
    new GlossaryEntry("dependent system",Explanation.MakeFromSolver("The equations of a system are dependent if all the solutions of one equation are also solutions of the other equation.", true)),
    new GlossaryEntry("depreciation",Explanation.MakeFromSolver("A decrease in value.", true)),
    new GlossaryEntry("derivative",Explanation.MakeFromSolver("A measurement of how a function changes when the values of its inputs change.", true)),
    new GlossaryEntry("determinant", new Explanation("A function depending on {0} that associates a scalar {1} to every {2} square matrix {3}.", "n", new global::Solver2.Operators.BinaryOperators.Multiplication((global::Solver2.Node)new Solver.Solver2.LiteralNodes.WordLiteral("determinant"), (global::Solver2.Node)new global::Solver2.Factors.Variable("A"), true, true, false, true, (global::Solver2.Node)null, (Explanation)null), new global::Solver2.Operators.BinaryOperators.Multiplication((global::Solver2.Node)new global::Solver2.Factors.Variable("n"), (global::Solver2.Node)new global::Solver2.Factors.Variable("n"), global::Solver2.Operators.BinaryOperators.MultiplicationType.Cross, true, false, false, (global::Solver2.Node)null, (Explanation)null), "A")),
    new GlossaryEntry("diagonal",Explanation.MakeFromSolver("A line segment connecting two nonadjacent vertices in a polygon.", true)),
    new GlossaryEntry("diagram",Explanation.MakeFromSolver("A figure, usually a line drawing, that illustrates a geometrical theorem.", true)),
    new GlossaryEntry("diameter",Explanation.MakeFromSolver("A line segment joining two points on a circle and passing through the center of the circle.", true)),
    new GlossaryEntry("difference",Explanation.MakeFromSolver("The result of subtracting two numbers.", true)),
    new GlossaryEntry("digit",Explanation.MakeFromSolver("The ten symbols #0#, #1#, #2#, #3#, #4#, #5#, #6#, #7#, #8#, and #9#.  The number #215# has three digits: #2#, #1#, and #5#.", true)),
    new GlossaryEntry("dilatation",Explanation.MakeFromSolver("The enlargement or reduction of a plane figure.", true)),
    new GlossaryEntry("dimension",Explanation.MakeFromSolver("A facet, aspect, or side of an object.", true)),
    new GlossaryEntry("directrix",Explanation.MakeFromSolver("A fixed line associated with a parabola.", true)),
    new GlossaryEntry("discriminant",Explanation.MakeFromSolver("In algebra, the discriminant of a polynomial with real or complex coefficients is a certain expression in the coefficients of the polynomial which is equal to zero if and only if the polynomial has a multiple root (a root with multiplicity greater than one) in the complex numbers.", true)),
    new GlossaryEntry("distance",Explanation.MakeFromSolver("Length, as between two points.", true)),
    new GlossaryEntry("distributive property",Explanation.MakeFromSolver("#a(b+c)=ab+ac#", true)),
    new GlossaryEntry("divide",Explanation.MakeFromSolver("To perform the operation of division.", true)),
    new GlossaryEntry("dividend",Explanation.MakeFromSolver("In #a/b=c#, #a# is the dividend.", true)),
    new GlossaryEntry("divisible",Explanation.MakeFromSolver("Capable of being evenly divided by a number, without a remainder.", true)),
    new GlossaryEntry("division",Explanation.MakeFromSolver("The process of dividing two numbers.", true)),
    new GlossaryEntry("divisor",Explanation.MakeFromSolver("In #a/b=c#, #b# is the divisor.", true)),
    new GlossaryEntry("domain",Explanation.MakeFromSolver("The set of all first coordinates in a function.", true)),
    new GlossaryEntry("double",Explanation.MakeFromSolver("To multiply by #2# ; determine twice as much.", true)),
    new GlossaryEntry("edge",Explanation.MakeFromSolver("The line segment where two faces of a polyhedron meet.", true)),
    new GlossaryEntry("electron",Explanation.MakeFromSolver("A subatomic particle that carries a negative electric charge.", true)),
    new GlossaryEntry("element",Explanation.MakeFromSolver("A member of a set.  See also chemical element.", true)),
    new GlossaryEntry("eliminate",Explanation.MakeFromSolver("To remove, to get rid of.", true)),
    new GlossaryEntry("ellipse",Explanation.MakeFromSolver("The set of all points in a plane such that the sum of the distances to two fixed points is a constant.", true)),
    new GlossaryEntry("empirical formula",Explanation.MakeFromSolver("A simple expression of the relative numbers of each type of atom in it, or the simplest whole number ratio of atoms of each element present in a compound.", true)),
    new GlossaryEntry("empty set",Explanation.MakeFromSolver("A set that contains no elements.", true)),
    new GlossaryEntry("endpoint",Explanation.MakeFromSolver("On a ray, segment, arc, or vector, a point at which the curve begins or ends; a point which touches only one other point on the curve.", true)),
    new GlossaryEntry("equals",Explanation.MakeFromSolver("To be the same in value (symbol: #=#).", true)),
    new GlossaryEntry("equation",Explanation.MakeFromSolver("A mathematical statement that says two expressions have the same value; any number sentence with an #=# .", true)),
    new GlossaryEntry("equidistant",Explanation.MakeFromSolver("The same distance.", true)),
    new GlossaryEntry("equilateral",Explanation.MakeFromSolver("A figure containing all equal sides.", true)),
    new GlossaryEntry("equilateral triangle",Explanation.MakeFromSolver("A triangle that has three equal sides.", true)),
    new GlossaryEntry("equivalent",Explanation.MakeFromSolver("Two or more expressions that have the same value.", true)),
    new GlossaryEntry("equivalent equations",Explanation.MakeFromSolver("Two equations with the same solutions.", true)),
    new GlossaryEntry("equivalent fractions",Explanation.MakeFromSolver("Fractions that reduce to the same number.", true)),
    new GlossaryEntry("error of measurement",Explanation.MakeFromSolver("The difference between an approximate measurement and the actual measure taken.", true)),
    new GlossaryEntry("estimate",Explanation.MakeFromSolver("An approximate calculation of a value.", true)),
    new GlossaryEntry("Euler's formula",new Explanation("A formula relating the number of vertices {0}, faces {1} and edges {2} of a polyhedron.  Formula: {3}","V","F",new global::Solver2.Factors.Variable("E"),new Solver.Solver2.Operators.BinaryOperators.Equality(new global::Solver2.Operators.BinaryOperators.Addition(new global::Solver2.Operators.BinaryOperators.Addition(new global::Solver2.Factors.Variable("V"), new global::Solver2.Factors.Variable("F"), true, false, false, null, null), new global::Solver2.Factors.Variable("E").Negate(), true, false, false, null, null), global::Solver2.Factors.RationalNumber.Two, null, null))),
    new GlossaryEntry("evaluate",Explanation.MakeFromSolver("To substitute number values into an expression.", true)),
    new GlossaryEntry("even number",Explanation.MakeFromSolver("A natural number that is evenly divisible by #2# .", true)),
    new GlossaryEntry("event",Explanation.MakeFromSolver("In probability, a set of outcomes.", true)),
    new GlossaryEntry("expanded notation",Explanation.MakeFromSolver("Method of writing numbers as the sum of powers of ten or as the sum of its units, tens, hundreds, ...", true)),
    new GlossaryEntry("exponent",Explanation.MakeFromSolver("A number that indicates the operation of repeated multiplication.", true)),
    new GlossaryEntry("exponential function",Explanation.MakeFromSolver("A function in which the base #e#, the base of the natural logs, is raised to some power.", true)),
    new GlossaryEntry("expression",Explanation.MakeFromSolver("A mathematical symbol, or combination of symbols, representing a value, or relation.  Example: #2+2=4#", true)),
    new GlossaryEntry("exterior angle of a polygon",Explanation.MakeFromSolver("The angle outside a polygon formed by extending one of its sides.", true)),
    new GlossaryEntry("face",Explanation.MakeFromSolver("A flat surface of a three-dimensional figure.", true)),
    new GlossaryEntry("factor",Explanation.MakeFromSolver("One of two or more expressions that are multiplied together to get a product.", true)),
    new GlossaryEntry("factor tree",Explanation.MakeFromSolver("A diagram representing a systematic way of determining all the prime factors of a number.", true)),
    new GlossaryEntry("factoring",Explanation.MakeFromSolver("To break a number into its factors.", true)),
    new GlossaryEntry("Fahrenheit",Explanation.MakeFromSolver("Temperature scale in which water boils at #212<E>o<e># and freezes at #32<E>o<e># .", true)),
    new GlossaryEntry("Fibonacci Sequence",Explanation.MakeFromSolver("A sequence whereby each number is the sum of the two numbers preceding it.", true)),
    new GlossaryEntry("figure",Explanation.MakeFromSolver("Two dimensional shapes are often referred to as figures.", true)),
    new GlossaryEntry("finite",Explanation.MakeFromSolver("Not infinite.  Finite has an end.", true)),
    new GlossaryEntry("flip",Explanation.MakeFromSolver("A reflection of a two dimensional shape, a mirror image of a shape.", true)),
    new GlossaryEntry("focus",Explanation.MakeFromSolver("Imaginary point used in parabolas, hyperbolas, and ellipses.", true)),
    new GlossaryEntry("FOIL",Explanation.MakeFromSolver("A technique for distributing two binomials. The letters FOIL stand for First, Outer, Inner, Last. First means multiply the terms which occur first in each binomial, Outer means multiply the outermost terms in the product, Inner means multiply the innermost terms, and Last means multiply the terms which occur last in each binomial.", true)),
    new GlossaryEntry("formula",Explanation.MakeFromSolver("An equation that states a rule or a fact.", true)),
    new GlossaryEntry("fraction",Explanation.MakeFromSolver("A number used to name a part of a group or a whole.  The number below the division line is the denominator, and the number above the division line is the numerator.", true)),
    new GlossaryEntry("frequency",Explanation.MakeFromSolver("The number of times a particular item occurs in a data set.", true)),
    new GlossaryEntry("frequency table",Explanation.MakeFromSolver("A data listing which also lists the frequencies of the data.", true)),
    new GlossaryEntry("function",Explanation.MakeFromSolver("A set of ordered pairs where each first element is paired with one and only one second element and no element in either pair is without a partner.", true)),
    new GlossaryEntry("Fundamental Theorem of Algebra",Explanation.MakeFromSolver("Every polynomial equation having complex coefficients and degree #>=1# has at least one complex root.", true)),
    new GlossaryEntry("gas",Explanation.MakeFromSolver("A state of matter, consisting of a collection of particles (molecules, atoms, ions, electrons, etc.) without a definite shape or volume that are in more or less random motion.", true)),
    new GlossaryEntry("GCF",Explanation.MakeFromSolver("Greatest Common Factor; the largest number that divides two or more numbers evenly.", true)),
    new GlossaryEntry("geometric sequence",Explanation.MakeFromSolver("A sequence with the ratio between two consecutive terms constant. This ratio is called the common ratio.", true)),
    new GlossaryEntry("geometry",Explanation.MakeFromSolver("The study of lines, angles, shapes and their properties.  Geometry is concerned with physical shapes and the dimensions of the objects.", true)),
    new GlossaryEntry("golden rectangle",Explanation.MakeFromSolver("A rectangle where the ratio of its length to its width is #(1+~5~)/2:1# (about #1.618:1# ).", true)),
    new GlossaryEntry("gradian",Explanation.MakeFromSolver("A unit of measure for angles equal to #1/400# of a full circle.", true)),
    new GlossaryEntry("gram",Explanation.MakeFromSolver("A unit of mass (symbol: #g# ).", true)),
    new GlossaryEntry("graph",Explanation.MakeFromSolver("A visual representation of data.", true)),
    new GlossaryEntry("greatest common factor",Explanation.MakeFromSolver("The largest number that divides two or more numbers evenly.", true)),
    new GlossaryEntry("greatest integer function",Explanation.MakeFromSolver("The function which produces the greatest integer less than or equal to the number operated upon.", true)),
    new GlossaryEntry("grouping symbols",Explanation.MakeFromSolver("Parentheses, brackets, braces, or fraction bars used to group together terms of an expression.", true)),
    new GlossaryEntry("half",Explanation.MakeFromSolver("Either of the two quantities or pieces created when something is divided into two equal pieces.", true)),
    new GlossaryEntry("height",Explanation.MakeFromSolver("The dimension used to describe the length from lowest point to highest point; how tall something is.", true)),
    new GlossaryEntry("hexagon",Explanation.MakeFromSolver("A polygon that has six angles and six sides.", true)),
    new GlossaryEntry("histogram",Explanation.MakeFromSolver("A type of statistical graph that uses bars, where each bar represents a range of values and the data is continuous.", true)),
    new GlossaryEntry("horizontal",Explanation.MakeFromSolver("A line with zero slope.", true)),
    new GlossaryEntry("hyperbola",Explanation.MakeFromSolver("A curved line where the difference of the distances from imaginary points (foci) to each point on the curve is constant.", true)),
    new GlossaryEntry("hypotenuse",Explanation.MakeFromSolver("The side opposite the right angle in a right triangle.", true)),
    new GlossaryEntry("identity",Explanation.MakeFromSolver("A number that when operating with it on any other number leaves the number unchanged.", true)),
    new GlossaryEntry("identity matrix",Explanation.MakeFromSolver("A square matrix with #1#'s along the diagonal from upper left to lower right and #0#'s in all other positions.", true)),
    new GlossaryEntry("identity property of addition",Explanation.MakeFromSolver("The sum of any number and #0# is that number.", true)),
    new GlossaryEntry("identity property of multiplication",Explanation.MakeFromSolver("The product of #1# and any number is that number.", true)),
    new GlossaryEntry("image",Explanation.MakeFromSolver("The result of a transformation on an object.", true)),
    new GlossaryEntry("imaginary number",Explanation.MakeFromSolver("An even root of a negative number; the square root of #-1# is symbolized by #i# .", true)),
    new GlossaryEntry("implicit differentiation",Explanation.MakeFromSolver("An application of the chain rule allowing one to calculate the derivative of a function given implicitly.", true)),
    new GlossaryEntry("improper fraction",Explanation.MakeFromSolver("A fraction with a numerator that is greater than the denominator.", true)),
    new GlossaryEntry("inclusive",Explanation.MakeFromSolver("Including the ends.  Example: List the odd numbers from #3# to #9# , inclusive: #3# , #5# , #7# , #9#", true)),
    new GlossaryEntry("inconsistent system",Explanation.MakeFromSolver("A system of equations is inconsistent if it does not have a solution.", true)),
    new GlossaryEntry("increase",Explanation.MakeFromSolver("An addition.", true)),
    new GlossaryEntry("independent events",Explanation.MakeFromSolver("Two events in which the outcome of the second is not affected by the outcome of the first.", true)),
    new GlossaryEntry("independent system",Explanation.MakeFromSolver("The equations of a system are independent if they share only one solution - the point of intersection.", true)),
    new GlossaryEntry("indeterminate form",Explanation.MakeFromSolver("In calculus and other branches of mathematical analysis, an indeterminate form is an algebraic expression whose limit cannot be evaluated by substituting the limits of the subexpressions.", true)),
    new GlossaryEntry("index",Explanation.MakeFromSolver("The superscript at the beginning of a radical sign indicating the root to be taken, or extracted.", true)),
    new GlossaryEntry("inequality",Explanation.MakeFromSolver("A mathematical expression which shows that two quantities are not equal.", true)),
    new GlossaryEntry("infinity",Explanation.MakeFromSolver("A limitless quantity.", true)),
    new GlossaryEntry("inflection point",Explanation.MakeFromSolver("A point on a curve at which the concavity changes sign from plus to minus or from minus to plus.  The curve changes from being concave upwards to concave downwards, or vice versa.", true)),
    new GlossaryEntry("inscribed angle",Explanation.MakeFromSolver("An angle placed inside a circle with its vertex on the circle and whose sides contain chords of the circle.", true)),
    new GlossaryEntry("inscribed polygon",Explanation.MakeFromSolver("A polygon placed inside a circle so that each vertex of the polygon touches the circle.", true)),
    new GlossaryEntry("integer",Explanation.MakeFromSolver("A whole number in the set of numbers containing zero, the natural numbers, and all of the negatives of the natural numbers.", true)),
    new GlossaryEntry("integral",Explanation.MakeFromSolver("Given a function #f(x)# of a real variable #x# and an interval #[a,b]# of the real line, the integral #<A>integral,a,b,f(x),x<a># is equal to the area of a region in the xy-plane bounded by the graph of #f#, the x-axis, and the vertical lines #x=a# and #x=b#, with areas below the x-axis being subtracted.", true)),
    new GlossaryEntry("intercept",Explanation.MakeFromSolver("The x-intercept of a line or curve is the point where it crosses the x-axis, and the y-intercept of a line or curve is the point where it crosses the y-axis.", true)),
    new GlossaryEntry("intercepted arc",Explanation.MakeFromSolver("The arc of a circle within an inscribed angle.", true)),
    new GlossaryEntry("interest",Explanation.MakeFromSolver("Amount paid or received for the loaning of money or the borrowing of money.", true)),
    new GlossaryEntry("interior angles of a polygon",Explanation.MakeFromSolver("Angles within a polygon formed by the intersection of two sides.", true)),
    new GlossaryEntry("interpolation",Explanation.MakeFromSolver("A method for estimating values that lie between two known values.", true)),
    new GlossaryEntry("intersect",Explanation.MakeFromSolver("With lines or curves, to cross or have a point in common.", true)),
    new GlossaryEntry("intersecting lines",Explanation.MakeFromSolver("Lines that have only one point in common.", true)),
    new GlossaryEntry("intersection",Explanation.MakeFromSolver("With sets, the operation that creates a new set containing only those elements common to the original sets.", true)),
    new GlossaryEntry("interval",Explanation.MakeFromSolver("A set of values between two endpoints.", true)),
    new GlossaryEntry("inverse",Explanation.MakeFromSolver("Opposite. #-5# is the additive inverse of #5#, because their sum is zero. #1/3# is the multiplicative inverse of #3# , because their product is #1# .", true)),
    new GlossaryEntry("inverse operations",Explanation.MakeFromSolver("Two operations that have the opposite effect, such as addition and subtraction.", true)),
    new GlossaryEntry("ion",Explanation.MakeFromSolver("An atom or molecule where the total number of electrons is not equal to the total number of protons, giving it a net positive or negative electrical charge.", true)),
    new GlossaryEntry("irrational number",Explanation.MakeFromSolver("A number that cannot be expressed as the ratio of two integers.", true)),
    new GlossaryEntry("isosceles",Explanation.MakeFromSolver("A polygon with two sides equal in length.", true)),
    new GlossaryEntry("isosceles triangle",Explanation.MakeFromSolver("A triangle with at least two equal sides.", true)),
    new GlossaryEntry("kilometer",Explanation.MakeFromSolver("A unit of measure that equals #1000# meters.", true)),
    new GlossaryEntry("knot",Explanation.MakeFromSolver("A curve formed by an interlacing piece of spring by joining the ends.", true)),
    new GlossaryEntry("LCD",Explanation.MakeFromSolver("Least Common Denominator; the smallest multiple of the denominators of two or more fractions.", true)),
    new GlossaryEntry("LCM",Explanation.MakeFromSolver("Least Common Multiple; the smallest non-zero number that is a multiple of two or more numbers.", true)),
    new GlossaryEntry("least common denominator",Explanation.MakeFromSolver("The smallest multiple of the denominators of two or more fractions.", true)),
    new GlossaryEntry("least common multiple",Explanation.MakeFromSolver("The smallest non-zero number that is a multiple of two or more numbers.", true)),
    new GlossaryEntry("length",Explanation.MakeFromSolver("Measure of distance; a dimension of a solid or rectangle.", true)),
    new GlossaryEntry("l'Hospital's Rule",Explanation.MakeFromSolver("Rule that uses derivatives to help compute limits with indeterminate forms.", true)),
    new GlossaryEntry("like fractions",Explanation.MakeFromSolver("Fractions that have the same denominator.", true)),
    new GlossaryEntry("like terms",Explanation.MakeFromSolver("Terms that have the same variables raised to the same exponent.  Example: #3x<E>2<e># and #-2x<E>2<e># .", true)),
    new GlossaryEntry("limit",Explanation.MakeFromSolver("A number that a function approaches as the independent variable of the function approaches a given value.", true)),
    new GlossaryEntry("line",Explanation.MakeFromSolver("A straight set of points that extends into infinity in both directions.", true)),
    new GlossaryEntry("linear equation",Explanation.MakeFromSolver("An equation whose graph is a line, that is, an equation that has a degree of one.  Example: #y=3x-2#", true)),
    new GlossaryEntry("line of symmetry",Explanation.MakeFromSolver("Line that divides a geometric figure into two congruent portions.", true)),
    new GlossaryEntry("line segment",Explanation.MakeFromSolver("Two points on a line, and all the points between those two points.", true)),
    new GlossaryEntry("locus",Explanation.MakeFromSolver("A path of points.", true)),
    new GlossaryEntry("logarithm", new Explanation("The exponent of the power to which a base number must be raised to equal a given number.  Example: {0} is the logarithm of {1} to the base {2}; {3} ( {4} must be raised to the power of {5} in order to equal {6} )",2,100,10,new Solver.Solver2.Operators.BinaryOperators.Equality((global::Solver2.Node)2,new global::Solver2.Operators.BinaryOperators.Log((global::Solver2.Node)10,(global::Solver2.Node)100,true,null,null),null,null),10,2,100)),
    new GlossaryEntry("logarithmic function",Explanation.MakeFromSolver("Rule that returns for each argument the exponent to which the base must be raised in order to get the argument; the inverse of the exponential function.", true)),
    new GlossaryEntry("logic",Explanation.MakeFromSolver("The study of sound reasoning.", true)),
    new GlossaryEntry("lowest terms",Explanation.MakeFromSolver("Simplest form; when the GCF of the numerator and the denominator of a fraction is #1# .", true)),
    new GlossaryEntry("major arc",Explanation.MakeFromSolver("The larger of two arcs created when a circle is intersected at two points.", true)),
    new GlossaryEntry("mantissa",Explanation.MakeFromSolver("Nonintegral, decimal part of a logarithm.", true)),
    new GlossaryEntry("mass",Explanation.MakeFromSolver("The amount of matter in a particle or object.", true)),
    new GlossaryEntry("matrix",Explanation.MakeFromSolver("A rectangular array of numbers, algebraic symbols, or mathematical functions.", true)),
    new GlossaryEntry("matrix adjoint",Explanation.MakeFromSolver("A square matrix obtained from a given square matrix and having the property that its product with the given matrix is equal to the determinant of the given matrix times the identity matrix.", true)),
    new GlossaryEntry("matter",Explanation.MakeFromSolver("Traditionally refers to the substance that objects are made of.", true)),
    new GlossaryEntry("maximum (max)",Explanation.MakeFromSolver("Largest.", true)),
    new GlossaryEntry("mean",Explanation.MakeFromSolver("In a data set, the sum of all the data points, divided by the number of data points; average.", true)),
    new GlossaryEntry("measure",Explanation.MakeFromSolver("Dimension, capacity.", true)),
    new GlossaryEntry("median",Explanation.MakeFromSolver("The middle number in a data set when the data are put in order.", true)),
    new GlossaryEntry("minimum (min)",Explanation.MakeFromSolver("Smallest.", true)),
    new GlossaryEntry("minor arc",Explanation.MakeFromSolver("The smaller of two arcs made by the two point intersection of a circle.", true)),
    new GlossaryEntry("minuend",Explanation.MakeFromSolver("In subtraction, the number which is decreased.", true)),
    new GlossaryEntry("minus",Explanation.MakeFromSolver("Subtract; decrease by; lessen by.", true)),
    new GlossaryEntry("minute",Explanation.MakeFromSolver("A unit of measure for angles equal to #1/60# of a degree.", true)),
    new GlossaryEntry("mixed number",Explanation.MakeFromSolver("A number written as a whole number and a fraction.", true)),
    new GlossaryEntry("mixture",Explanation.MakeFromSolver("When two or more different substances are mixed together but not combined chemically.", true)),
    new GlossaryEntry("mode",Explanation.MakeFromSolver("The number (or numbers) that occurs most frequently in a set of data.", true)),
    new GlossaryEntry("molar mass",Explanation.MakeFromSolver("The mass of one mole of a substance (chemical element or chemical compound).", true)),
    new GlossaryEntry("mole",Explanation.MakeFromSolver("The amount of substance of a system that contains as many elemental entities (atoms, molecules, ions, electrons) as there are atoms in #12g# of carbon-12.  A mole has #6.0221415*10<E>23<e># atoms or molecules of the pure substance being measured.", true)),
    new GlossaryEntry("molecule",Explanation.MakeFromSolver("A sufficiently stable, electrically neutral group of at least two atoms in a definite arrangement held together by very strong (covalent) chemical bonds.", true)),
    new GlossaryEntry("monatomic ion",Explanation.MakeFromSolver("An ion consisting of one or more atoms of a single element.", true)),
    new GlossaryEntry("monomial",Explanation.MakeFromSolver("A number, a variable or a product of numbers and variables.", true)),
    new GlossaryEntry("multiple",Explanation.MakeFromSolver("A multiple of a number is the product of that number and any other whole number. Zero is a multiple of every number.", true)),
    new GlossaryEntry("multiplication",Explanation.MakeFromSolver("The process of repeating additions of the same number.", true)),
    new GlossaryEntry("multiplicative inverse",Explanation.MakeFromSolver("The reciprocal of a number.", true)),
    new GlossaryEntry("multiply",Explanation.MakeFromSolver("To compute a product; to perform a multiplication.", true)),
    new GlossaryEntry("mutually exclusive events",Explanation.MakeFromSolver("Two or more events that cannot occur at the same time.", true)),
    new GlossaryEntry("natural logarithm",Explanation.MakeFromSolver("A logarithm that has #e# as a base.", true)),
    new GlossaryEntry("natural numbers",Explanation.MakeFromSolver("The counting numbers.", true)),
    new GlossaryEntry("negative number",Explanation.MakeFromSolver("A real number that is less than zero.", true)),
    new GlossaryEntry("net",Explanation.MakeFromSolver("A plane figure obtained by opening and flattening a 3-D object.", true)),
    new GlossaryEntry("neutron",Explanation.MakeFromSolver("A subatomic particle with no net electric charge and a mass slightly larger than that of a proton.", true)),
    new GlossaryEntry("norm",Explanation.MakeFromSolver("The mean or the average - an established pattern or form.", true)),
    new GlossaryEntry("normal",Explanation.MakeFromSolver("Perpendicular.", true)),
    new GlossaryEntry("nth root",Explanation.MakeFromSolver("The n<E>th<e> root of a number is the number needed to multiply by itself #n# times in order to get that number.  Example: the 4<E>th<e> root of #3# is #81# because #3*3*3*3=81# .", true)),
    new GlossaryEntry("nucleus",Explanation.MakeFromSolver("The collection of protons and neutrons in the center of an atom, also composed of subatomic matter.", true)),
    new GlossaryEntry("number line",Explanation.MakeFromSolver("A line on which every point represents a real number, usually increasing in value from left to right.", true)),
    new GlossaryEntry("numeral",Explanation.MakeFromSolver("A written symbol referring to a number.", true)),
    new GlossaryEntry("numerator",Explanation.MakeFromSolver("The top part of a fraction.", true)),
    new GlossaryEntry("numeric",Explanation.MakeFromSolver("Referring to a number or numbers.", true)),
    new GlossaryEntry("oblique angle",Explanation.MakeFromSolver("An angle that is neither a right, acute or obtuse angle.", true)),
    new GlossaryEntry("obtuse angle",Explanation.MakeFromSolver("An angle whose measure is greater than #90<E>o<e>#.", true)),
    new GlossaryEntry("obtuse triangle",Explanation.MakeFromSolver("A triangle with an obtuse angle.", true)),
    new GlossaryEntry("octagon",Explanation.MakeFromSolver("A polygon with #8# sides.", true)),
    new GlossaryEntry("odd number",Explanation.MakeFromSolver("A whole number that is not evenly divisible by #2# .", true)),
    new GlossaryEntry("odds",Explanation.MakeFromSolver("The ratio of the probability that an event will occur compared with the probability of it not occurring.", true)),
    new GlossaryEntry("operation",Explanation.MakeFromSolver("Addition, subtraction, multiplication, and division are the basic arithmetic operations.", true)),
    new GlossaryEntry("operator",Explanation.MakeFromSolver("The symbol that expresses the operation to be performed.", true)),
    new GlossaryEntry("opposites",Explanation.MakeFromSolver("Two numbers that are located the same distance from #0# on the number line but in opposite directions.  The sum of opposite numbers is #0# .", true)),
    new GlossaryEntry("ordered pair",Explanation.MakeFromSolver("Set of two numbers in which the order has an agreed-upon meaning, such as the Cartesian coordinates #(x,y)# , where the first coordinate represents the horizontal position, and the second coordinate represents the vertical position.", true)),
    new GlossaryEntry("order of operations",Explanation.MakeFromSolver("A set of rules for the order in which to solve mathematical problems.  Start by multiplying and dividing, then adding and subtracting, always working within parentheses first.", true)),
    new GlossaryEntry("ordinal number",Explanation.MakeFromSolver("A number used to indicate place or position within a set or group.", true)),
    new GlossaryEntry("ordinate",Explanation.MakeFromSolver("The second element in a coordinate pair.  When graphed in the coordinate plane, it is the distance from the x-axis.  Frequently called the y coordinate.", true)),
    new GlossaryEntry("origin",Explanation.MakeFromSolver("The point #(0,0)# on a coordinate plane, where the x-axis and the y-axis intersect.", true)),
    new GlossaryEntry("outcome",Explanation.MakeFromSolver("In probability, a possible result of an experiment.", true)),
    new GlossaryEntry("oxidation state",Explanation.MakeFromSolver("An indicator of the degree of oxidation of an atom in a chemical compound.", true)),
    new GlossaryEntry("parabola",Explanation.MakeFromSolver("Set of points equally distant from a focus and a directrix.", true)),
    new GlossaryEntry("parallel",Explanation.MakeFromSolver("Two lines are parallel if they are in the same plane and never intersect.", true)),
    new GlossaryEntry("parallelogram",Explanation.MakeFromSolver("A quadrilateral with opposite sides parallel.", true)),
    new GlossaryEntry("parentheses", new Explanation("Marks of inclusion (symbols: {0} and {1} ).  Parentheses is the plural form of parenthesis.",Solver.Solver2.LiteralNodes.OperatorLiteral.LeftParen,Solver.Solver2.LiteralNodes.OperatorLiteral.RightParen)),
    new GlossaryEntry("parenthesis",new Explanation("Marks of inclusion (symbols: {0} and {1} ).",Solver.Solver2.LiteralNodes.OperatorLiteral.LeftParen,Solver.Solver2.LiteralNodes.OperatorLiteral.RightParen)),
    new GlossaryEntry("pentagon",Explanation.MakeFromSolver("A five-sided polygon.", true)),
    new GlossaryEntry("percent", new Explanation("A fraction or ratio in which the denominator is assumed to be {0}. The symbol {1} is used for percent.",100,Solver.Solver2.LiteralNodes.OperatorLiteral.Percent)),
    new GlossaryEntry("perfect square",Explanation.MakeFromSolver("A whole number that is the square of an integer.  Example: #16# is a perfect square because #4*4=16# .", true)),
    new GlossaryEntry("perimeter",Explanation.MakeFromSolver("The sum of the lengths of the sides of a polygon.", true)),
    new GlossaryEntry("periodic table",Explanation.MakeFromSolver("A tabular display of the chemical elements.", true)),
    new GlossaryEntry("permutation",Explanation.MakeFromSolver("A way to arrange things in which order is important.", true)),
    new GlossaryEntry("perpendicular",Explanation.MakeFromSolver("Two lines are perpendicular if the angle between them is #90<E>o<e># .", true)),
    new GlossaryEntry("pH",Explanation.MakeFromSolver("A measure of the acidity or basicity of a solution.", true)),
    new GlossaryEntry("Pi",Explanation.MakeFromSolver("The ratio of the circumference of a circle to its diameter (symbol: #`#), equaling #3.1415926# ...", true)),
    new GlossaryEntry("plane",Explanation.MakeFromSolver("A flat surface that stretches into infinity.", true)),
    new GlossaryEntry("plane of symmetry",Explanation.MakeFromSolver("A plane that divides a 3-D object into two parts, each a mirror image of the other.", true)),
    new GlossaryEntry("plot",Explanation.MakeFromSolver("To draw or graph a point on a number line or on a coordinate plane.", true)),
    new GlossaryEntry("plus",Explanation.MakeFromSolver("Symbol indicating addition (symbol: #+# ).", true)),
    new GlossaryEntry("pOH",Explanation.MakeFromSolver("Sometimes used as a measure of the concentration of hydroxide ions, OH-, or alkalinity.", true)),
    new GlossaryEntry("point",Explanation.MakeFromSolver("A location in a plane or in space, having no dimensions.", true)),
    new GlossaryEntry("point-slope equation of a line",Explanation.MakeFromSolver("An equation of the form #y-y「1」=m(x-x「1」)#, where #m# is the slope and #(x「1」,y「1」)# is a point on the line.", true)),
    new GlossaryEntry("polar",Explanation.MakeFromSolver("Expressed in terms of distance (from a point called the pole) and angle (with a ray as the initial side of the angle).", true)),
    new GlossaryEntry("polyatomic ion",Explanation.MakeFromSolver("A charged species (ion) composed of two or more atoms covalently bonded or of a metal complex that can be considered as acting as a single unit in the context of acid and base chemistry or in the formation of salts.", true)),
    new GlossaryEntry("polygon",Explanation.MakeFromSolver("A closed plane figure made up of several line segments that are joined together.", true)),
    new GlossaryEntry("polyhedron",Explanation.MakeFromSolver("A three-dimensional solid that is bounded by plane polygons.", true)),
    new GlossaryEntry("polynomial",Explanation.MakeFromSolver("An algebraic expression consisting of one or more summed terms, each term consisting of a constant multiplier and one or more variables raised to integral powers.", true)),
    new GlossaryEntry("polynomial equation",Explanation.MakeFromSolver("An equation of the form #P(x)=0# , where #P(x)# is a polynomial.", true)),
    new GlossaryEntry("population",Explanation.MakeFromSolver("In statistics, population refers to the entire group about which data are being collected.", true)),
    new GlossaryEntry("positive number",Explanation.MakeFromSolver("A real number greater than zero.", true)),
    new GlossaryEntry("power",Explanation.MakeFromSolver("A number that indicates the operation of repeated multiplication.", true)),
    new GlossaryEntry("prime",Explanation.MakeFromSolver("A natural number which has exactly two distinct natural number divisors: #1# and itself.", true)),
    new GlossaryEntry("prime factorization",Explanation.MakeFromSolver("Calculation of all prime factors in a number.", true)),
    new GlossaryEntry("principal",Explanation.MakeFromSolver("In business, the amount lent or borrowed.", true)),
    new GlossaryEntry("prism",Explanation.MakeFromSolver("A geometric solid with two bases that are congruent, parallel polygons and all other faces are parallelograms.", true)),
    new GlossaryEntry("probability",Explanation.MakeFromSolver("For an experiment, the total number of successful events divided by the total number of possible events.", true)),
    new GlossaryEntry("product",Explanation.MakeFromSolver("The result of two numbers being multiplied together.", true)),
    new GlossaryEntry("Product Rule",Explanation.MakeFromSolver("In calculus, the product rule (also called Leibniz's law) governs the differentiation of products of differentiable functions.  It may be stated as: #<O>fogmode,fog<o>'=f'*g+f*g'#", true)),
    new GlossaryEntry("proper fraction",Explanation.MakeFromSolver("A fraction whose numerator is less than its denominator.", true)),
    new GlossaryEntry("proportion",Explanation.MakeFromSolver("An equation of fractions in the form: #a/b=c/d#", true)),
    new GlossaryEntry("proportional",Explanation.MakeFromSolver("A statement of equality in which each member is a fraction.", true)),
    new GlossaryEntry("proton",Explanation.MakeFromSolver("A subatomic particle with an electric charge of #+1# elementary charge.", true)),
    new GlossaryEntry("protractor",Explanation.MakeFromSolver("A device for measuring angles.", true)),
    new GlossaryEntry("pyramid",Explanation.MakeFromSolver("A three-dimensional figure that has a polygon for a base and all of the faces are triangles having a common vertex.", true)),
    new GlossaryEntry("Pythagorean Theorem",Explanation.MakeFromSolver("The theorem that relates the three sides of a right triangle: #a<E>2<e>+b<E>2<e>=c<E>2<e>#", true)),
    new GlossaryEntry("quadrant",Explanation.MakeFromSolver("One of the quarters of the plane of the Cartesian coordinate system.", true)),
    new GlossaryEntry("quadratic equation",Explanation.MakeFromSolver("A polynomial equation of the second degree. The general form is #ax<E>2<e>+bx+x=0# , where #a$0# .", true)),
    new GlossaryEntry("quadratic formula",Explanation.MakeFromSolver("#x=(-b\\~b^2^-4ac~)/2a#", true)),
    new GlossaryEntry("quadrilateral",Explanation.MakeFromSolver("A polygon with four sides.", true)),
    new GlossaryEntry("quadruple",Explanation.MakeFromSolver("To multiply or to be multiplied by #4# .", true)),
    new GlossaryEntry("qualitative",Explanation.MakeFromSolver("A general description of properties that cannot be written in numbers.", true)),
    new GlossaryEntry("quantity",Explanation.MakeFromSolver("An amount; a number or expression having value.", true)),
    new GlossaryEntry("quartic",Explanation.MakeFromSolver("A polynomial having a degree of #4# .", true)),
    new GlossaryEntry("quartile",Explanation.MakeFromSolver("Any one of the values in a frequency distribution that divides the distribution into four parts of equal frequency.", true)),
    new GlossaryEntry("quintic",Explanation.MakeFromSolver("A polynomial having a degree of #5# .", true)),
    new GlossaryEntry("quotient",Explanation.MakeFromSolver("The answer to a division problem.", true)),
    new GlossaryEntry("Quotient Rule",Explanation.MakeFromSolver("In calculus, the quotient rule is a method of finding the derivative of a function that is the quotient of two other functions for which derivatives exist.", true)),
    new GlossaryEntry("radian",Explanation.MakeFromSolver("In angle measure, #2`# of a revolution.", true)),
    new GlossaryEntry("radical", new Explanation("A root sign (symbol: {0} ).", new global::Solver2.Operators.BinaryOperators.Radical((global::Solver2.Node)2, new Solver.Solver2.LiteralNodes.EmptyLiteral(), false, null, null))),
    new GlossaryEntry("radicand",Explanation.MakeFromSolver("The number under the inclusion bar of the radical sign.", true)),
    new GlossaryEntry("radius",Explanation.MakeFromSolver("The distance from the center to a point on a circle; the line segment from the center to a point on a circle.", true)),
    new GlossaryEntry("random",Explanation.MakeFromSolver("A number chosen without definite aim, reason, or pattern.", true)),
    new GlossaryEntry("range",Explanation.MakeFromSolver("In statistics, the difference between the largest and the smallest numbers in a data set.", true)),
    new GlossaryEntry("rate",Explanation.MakeFromSolver("A ratio that compares different kinds of units.", true)),
    new GlossaryEntry("ratio",Explanation.MakeFromSolver("A pair of numbers that compares different types of units.", true)),
    new GlossaryEntry("rational expression",Explanation.MakeFromSolver("The quotient of two polynomials.", true)),
    new GlossaryEntry("rational number",Explanation.MakeFromSolver("A number that can be expressed as the ratio of two integers.", true)),
    new GlossaryEntry("ray",Explanation.MakeFromSolver("Part of a line, containing one endpoint and extending to infinity in one direction.", true)),
    new GlossaryEntry("reaction",Explanation.MakeFromSolver("See chemical reaction.", true)),
    new GlossaryEntry("reciprocal",Explanation.MakeFromSolver("The number which, when multiplied times a particular fraction, gives a result of #1# .", true)),
    new GlossaryEntry("rectangle",Explanation.MakeFromSolver("A quadrilateral with four #90<E>o<e># angles.", true)),
    new GlossaryEntry("reference angle",Explanation.MakeFromSolver("In trigonometry, an acute angle which may be used as a reference or to compute the trigonometric functions of non-acute angles.", true)),
    new GlossaryEntry("reflection",Explanation.MakeFromSolver("A transformation resulting from a flip.", true)),
    new GlossaryEntry("reflex angle",Explanation.MakeFromSolver("An angle whose measure is between #180<E>o<e># and #360<E>o<e># .", true)),
    new GlossaryEntry("regular polygon",Explanation.MakeFromSolver("A polygon in which all the angles are equal and all of the sides are equal.", true)),
    new GlossaryEntry("remainder",Explanation.MakeFromSolver("The portion of the dividend that is not evenly divisible by the divisor.", true)),
    new GlossaryEntry("repeating decimal",Explanation.MakeFromSolver("A decimal in which the digits endlessly repeat a pattern.", true)),
    new GlossaryEntry("rhombus",Explanation.MakeFromSolver("A parallelogram with four equal sides.", true)),
    new GlossaryEntry("right angle",Explanation.MakeFromSolver("An angle whose measure is #90<E>o<e># .", true)),
    new GlossaryEntry("right triangle",Explanation.MakeFromSolver("A triangle that contains a right angle.", true)),
    new GlossaryEntry("rise",Explanation.MakeFromSolver("The vertical change between two points used to determine the slope of a line.", true)),
    new GlossaryEntry("root",Explanation.MakeFromSolver("The root of an equation is the same as the solution to the equation.", true)),
    new GlossaryEntry("rotation",Explanation.MakeFromSolver("A transformation in which a figure is rotated through a given angle, about a point.", true)),
    new GlossaryEntry("run",Explanation.MakeFromSolver("The horizontal change between two points used to determine the slope of a line.", true)),
    new GlossaryEntry("sample",Explanation.MakeFromSolver("Refers to a representative portion of the population from which information is gathered.", true)),
    new GlossaryEntry("sample space",Explanation.MakeFromSolver("For an experiment, the sample space includes all the possible outcomes.", true)),
    new GlossaryEntry("scale drawing",Explanation.MakeFromSolver("A drawing that is a reduction or enlargement of the original.", true)),
    new GlossaryEntry("scale factor",Explanation.MakeFromSolver("The ratio of a distance measured on a scale drawing to the corresponding distance measured on the actual object.", true)),
    new GlossaryEntry("scalene triangle",Explanation.MakeFromSolver("A triangle with three unequal sides.", true)),
    new GlossaryEntry("scattergram",Explanation.MakeFromSolver("A graph with points plotted on a coordinate plane.", true)),
    new GlossaryEntry("scientific notation",Explanation.MakeFromSolver("A method for writing extremely large or small numbers compactly in which the number is shown as the product of two factors.", true)),
    new GlossaryEntry("secant",Explanation.MakeFromSolver("Ratio of the hypotenuse to the adjacent side of a right angled triangle.", true)),
    new GlossaryEntry("secant of circle",Explanation.MakeFromSolver("A line that intersects a circle in two points.", true)),
    new GlossaryEntry("second",Explanation.MakeFromSolver("A unit of measure for angles equal to #1/60# of a minute.", true)),
    new GlossaryEntry("second derivative",Explanation.MakeFromSolver("Measures how the rate of change of a quantity is itself changing.  For example, the slope represents the rate of change, and the rate of change of the slope is the second derivative.", true)),
    new GlossaryEntry("secondary data",Explanation.MakeFromSolver("Data obtained indirectly from sources such as a book or computer database.", true)),
    new GlossaryEntry("sector",Explanation.MakeFromSolver("An area between an arc and two radiuses of a circle.  Sometimes referred to as a wedge.", true)),
    new GlossaryEntry("segment",Explanation.MakeFromSolver("A piece of a line with two endpoints.", true)),
    new GlossaryEntry("sequence",Explanation.MakeFromSolver("A set of numbers, called terms, arranged in some particular order.", true)),
    new GlossaryEntry("set",Explanation.MakeFromSolver("A well-defined group of objects.", true)),
    new GlossaryEntry("similar",Explanation.MakeFromSolver("Two polygons are similar if their corresponding sides are proportional.", true)),
    new GlossaryEntry("simplest form (lowest terms)",Explanation.MakeFromSolver("A fraction is in simplest form if both its numerator and denominator are whole numbers and their only common factor is #1# .", true)),
    new GlossaryEntry("simplified fraction",Explanation.MakeFromSolver("A fraction in simplest form.", true)),
    new GlossaryEntry("sine",Explanation.MakeFromSolver("In a right triangle, the ratio of the length of the side opposite the angle to the length of the hypotenuse.", true)),
    new GlossaryEntry("simplifying",Explanation.MakeFromSolver("Reducing to lowest terms.", true)),
    new GlossaryEntry("skew lines",Explanation.MakeFromSolver("Lines that are not in the same plane and that do not intersect.", true)),
    new GlossaryEntry("slope",Explanation.MakeFromSolver("The steepness of a line expressed as a ratio, using any two points on the line.", true)),
    new GlossaryEntry("slope-intercept",Explanation.MakeFromSolver("An equation of the form #y=mx+b# , where #m# is the slope and #b# is the y-intercept.", true)),
    new GlossaryEntry("solute",Explanation.MakeFromSolver("A homogeneous mixture composed of two or more substances.", true)),
    new GlossaryEntry("solution",Explanation.MakeFromSolver("1. The value of a variable that makes an equation true.  2. In chemistry, a solution is a homogeneous mixture composed of only one phase.", true)),
    new GlossaryEntry("specific heat",Explanation.MakeFromSolver("The measure of the heat energy required to increase the temperature of a unit quantity of a substance by a certain temperature interval.", true)),
    new GlossaryEntry("sphere",Explanation.MakeFromSolver("A three-dimensional figure with all points in space a fixed distance from a given point, called the center.", true)),
    new GlossaryEntry("spreadsheet",Explanation.MakeFromSolver("A computer generated arrangement of data in rows and columns.", true)),
    new GlossaryEntry("square",Explanation.MakeFromSolver("A quadrilateral with four equal sides and four #90<E>o<e># angles.", true)),
    new GlossaryEntry("square root",Explanation.MakeFromSolver("The square root of #x# is the number that, when multiplied by itself, gives the number #x# .", true)),
    new GlossaryEntry("standard deviation",Explanation.MakeFromSolver("A statistic that measures the dispersion of a sample.", true)),
    new GlossaryEntry("standard notation",Explanation.MakeFromSolver("Decimal notation.", true)),
    new GlossaryEntry("statistics",Explanation.MakeFromSolver("The science of collecting, organizing, and analyzing data.", true)),
    new GlossaryEntry("stem-and-leaf plot",Explanation.MakeFromSolver("In statistics, a way of recording, organizing and displaying numerical data so that the original data remains intact.", true)),
    new GlossaryEntry("stoichiometry",Explanation.MakeFromSolver("The calculation of quantitative (measurable) relationships of the reactants and products in a balanced chemical reaction (chemicals).", true)),
    new GlossaryEntry("straight angle",Explanation.MakeFromSolver("An angle that measures #180<E>o<e># .", true)),
    new GlossaryEntry("subset",Explanation.MakeFromSolver("A set that forms one part of a larger set.", true)),
    new GlossaryEntry("subtraction",Explanation.MakeFromSolver("The process of finding the difference between two numbers.", true)),
    new GlossaryEntry("sum",Explanation.MakeFromSolver("The result of adding numbers.", true)),
    new GlossaryEntry("superset",Explanation.MakeFromSolver("A set that consists of a collection of smaller subsets.", true)),
    new GlossaryEntry("supplementary angles",Explanation.MakeFromSolver("Two angles are supplementary if their sum is #180<E>o<e># .", true)),
    new GlossaryEntry("surface area",Explanation.MakeFromSolver("For a three-dimensional figure, the sum of the areas of all the faces.", true)),
    new GlossaryEntry("symmetry",Explanation.MakeFromSolver("A correspondence of parts.", true)),
    new GlossaryEntry("system of equations",Explanation.MakeFromSolver("A collection of two or more equations with a same set of unknowns.", true)),
    new GlossaryEntry("tangent",Explanation.MakeFromSolver("In a right triangle, the ratio of the length of the side opposite an angle to the length of the side adjacent to the angle.", true)),
    new GlossaryEntry("term",Explanation.MakeFromSolver("Any expression written as a product or quotient.  Example: #2xy# , #4m<E>2<e># , or #-3x<E>2<e>y<E>3<e>z#", true)),
    new GlossaryEntry("terminating decimal",Explanation.MakeFromSolver("A fraction whose decimal representation contains a finite number of digits.", true)),
    new GlossaryEntry("tessellate",Explanation.MakeFromSolver("The repeated use of geometric figures to completely cover a plane without overlapping.", true)),
    new GlossaryEntry("theoretical probability",Explanation.MakeFromSolver("Probability that is determined on the basis of reasoning, not through experimentation.", true)),
    new GlossaryEntry("transformation",Explanation.MakeFromSolver("A change in the position, shape, or size of a geometric figure.", true)),
    new GlossaryEntry("translation",Explanation.MakeFromSolver("A transformation, or change in position, resulting from a slide with no turn.", true)),
    new GlossaryEntry("transversal",Explanation.MakeFromSolver("A line that intersects two other lines.", true)),
    new GlossaryEntry("trapezoid",Explanation.MakeFromSolver("A quadrilateral that has exactly two sides parallel.", true)),
    new GlossaryEntry("tree diagram",Explanation.MakeFromSolver("A diagram that shows outcomes of an experiment.", true)),
    new GlossaryEntry("trend",Explanation.MakeFromSolver("The general drift or tendency in a set of data.", true)),
    new GlossaryEntry("triangle",Explanation.MakeFromSolver("A three-sided polygon.", true)),
    new GlossaryEntry("trigonometry",Explanation.MakeFromSolver("Study of triangles, the measurements of their parts and of angle functions and relations.", true)),
    new GlossaryEntry("trinomial",Explanation.MakeFromSolver("A polynomial consisting of three terms.", true)),
    new GlossaryEntry("uniform",Explanation.MakeFromSolver("All the same.  Having the same size, texture, color, design, ...", true)),
    new GlossaryEntry("union",Explanation.MakeFromSolver("A set containing each of the elements of the two sets which were united.", true)),
    new GlossaryEntry("unit",Explanation.MakeFromSolver("A standard quantity used in measurement.  Example: an inch is a unit of length, a centimeter is a unit of length, and a pound is a unit of weight.", true)),
    new GlossaryEntry("unit circle",Explanation.MakeFromSolver("A circle with a diameter of one.", true)),
    new GlossaryEntry("unit price",Explanation.MakeFromSolver("Price per unit of measure.", true)),
    new GlossaryEntry("unlike terms",Explanation.MakeFromSolver("Terms with different variables or the same variables raised to different exponents.  Example: #3x<E>2<e># and #4x<E>3<e>#", true)),
    new GlossaryEntry("variable",Explanation.MakeFromSolver("A letter used to represent a number value in an expression or an equation.", true)),
    new GlossaryEntry("vector",Explanation.MakeFromSolver("Quantity that has magnitude (length) and direction.  It may be represented as a directed line segment.", true)),
    new GlossaryEntry("Venn Diagram",Explanation.MakeFromSolver("A Venn diagram is often two circles (can be other shapes) that overlap.  The overlapping part usually contains information that is pertinent to the labels on both sides of the Venn diagram.", true)),
    new GlossaryEntry("vertex",Explanation.MakeFromSolver("The point on an angle where the two sides intersect.", true)),
    new GlossaryEntry("vertical",Explanation.MakeFromSolver("Perpendicular to horizontal; up and down as opposed to left and right.", true)),
    new GlossaryEntry("vertical angles",Explanation.MakeFromSolver("A pair of opposite angles that is formed by intersecting lines.", true)),
    new GlossaryEntry("vertical line test",Explanation.MakeFromSolver("A way of testing a graphed relation to determine if it is a function.", true)),
    new GlossaryEntry("vertically opposite angles",Explanation.MakeFromSolver("Two angles formed by the intersection of two lines.  They share a common vertex but no sides or interior points.", true)),
    new GlossaryEntry("voltage",Explanation.MakeFromSolver("Commonly used as a short name for electrical potential difference. Its corresponding SI unit is the volt (symbol: #V# ).", true)),
    new GlossaryEntry("volume",Explanation.MakeFromSolver("A measurement of space, or capacity.", true)),
    new GlossaryEntry("weight",Explanation.MakeFromSolver("A measure of how heavy something is.", true)),
    new GlossaryEntry("whole number",Explanation.MakeFromSolver("The set of numbers that includes zero and all of the natural numbers; also called integer.", true)),
    new GlossaryEntry("width",Explanation.MakeFromSolver("Measure of a (usually horizontal) distance.", true)),
    new GlossaryEntry("x-axis",Explanation.MakeFromSolver("The horizontal axis in a Cartesian coordinate plane.", true)),
    new GlossaryEntry("x-coordinate",Explanation.MakeFromSolver("The abscissa.", true)),
    new GlossaryEntry("x-intercept",Explanation.MakeFromSolver("The value of #x# at the point where a line or curve crosses the x-axis.", true)),
    new GlossaryEntry("y-axis",Explanation.MakeFromSolver("The vertical axis in a Cartesian coordinate system.", true)),
    new GlossaryEntry("y-coordinate",Explanation.MakeFromSolver("The ordinate.", true)),
    new GlossaryEntry("y-intercept",Explanation.MakeFromSolver("The value of #y# at the point where a curve crosses the y-axis.", true)),
    new GlossaryEntry("zero",Explanation.MakeFromSolver("The additive identity; the number that, when added to another number #n# , gives #n# .", true)),
    new GlossaryEntry("zero property of multiplication",Explanation.MakeFromSolver("The product of zero and any number is zero.", true)),
    new GlossaryEntry("z-score",Explanation.MakeFromSolver("A standard, normally distributed with a mean of #0# and a standard deviation of #1# .", true)),
            };

            // With no comparer, Array.Sort orders the entries by GlossaryEntry's own IComparable
            // implementation, so the final order depends on that comparison and not on the
            // listing. If the entries could not be compared, this call would throw and the whole
            // type would fail to initialise. The sort is not stable, so two entries that compare
            // equal could land in either order, and their Ids would then not follow the order in
            // which they are written.
            System.Array.Sort(_glossary);

            // Must run after the sort: each Id becomes the entry's final position. For example,
            // the entry sorted first gets Id 0, its spans carry index='0', and GetDefinition(0)
            // reads _glossary[0], which is that same entry.
            for (int i = 0; i < _glossary.Length; i++)
                _glossary[i].Id = i;

            // Built last, from the sorted and numbered array, so any entry the trie hands back
            // already carries its final Id. The culture here is fixed to English and is created
            // independently of any culture later passed to GlossarizeExplanation.
            _glossaryTrie = new GlossaryTrie(_glossary, new System.Globalization.CultureInfo("en"));
        }

        /// <summary>
        /// Returns desc with each recognised glossary term wrapped in a GlossaryTerm span, scanning
        /// left to right and taking at most one match per starting position. The returned string is
        /// meant for HTML output, and each span's index attribute is the value GetDefinition
        /// expects.
        /// </summary>
        public static string GlossarizeExplanation(string desc, System.Globalization.CultureInfo ci = null)
        {
            ci = ci ?? new System.Globalization.CultureInfo("en");

            // Returns the text unchanged when the array is null, so no trie lookup is attempted. A
            // null desc is not caught here and fails at the Replace call below.
            if (_glossary == null)
                return desc;

            // The glossary terms separate their words with single spaces, and this brings text
            // such as "acute  angle" to that spacing before scanning. String.Replace makes one
            // pass without rescanning what it produced. Three spaces therefore become two, and
            // four become two.
            desc = desc.Replace("  ", " ");

            // Collects the output: matched terms as spans, every other character copied through.
            var sb = new System.Text.StringBuilder();

            // The index is advanced inside the body when a term matches, so positions covered by a
            // match are skipped instead of scanned again.
            for (int i = 0; i < desc.Length; i++)
            {
                // Receives the entry whose term matched at position i; it is read only when
                // MatchAt returns a non-negative value.
                GlossaryEntry e;
                // As used here, a non-negative result is the exclusive end position of the term
                // that starts at i, and a negative result means no term starts there. The code
                // after this call depends on that contract for both the substring length and the
                // jump.
                int index = _glossaryTrie.MatchAt(desc, i, out e);
                if (index >= 0)
                {
                    // The index attribute holds the entry's Id, which equals its position in
                    // _glossary, so the same number passed to GetDefinition yields this entry's
                    // definition.
                    sb.Append("<span class='GlossaryTerm' index='" + e.Id + "'>");
                    // Copies the matched text from desc itself, so the wording and casing the
                    // reader sees stay as written in the explanation; the stored term is shown
                    // only later by GetDefinition. The length is end minus start, for example 14 -
                    // 3 = 11 characters.
                    sb.Append(desc.Substring(i, index - i));
                    sb.Append("</span>");
                    // Set to one before the end because the loop's i++ follows. Example: in "an
                    // acute angle", if MatchAt at i = 3 returns 14, the span holds "acute angle",
                    // i becomes 13, then 14, and the loop stops. "angle" at position 9 is never
                    // tested on its own, so spans never nest or overlap.
                    i = index - 1;
                }
                else
                {
                    // No term starts here, so this single character is copied as-is and the next
                    // position is tried.
                    sb.Append(desc[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Prefix lookup over all terms, for example for suggestions as the user types. The result
        /// is built lazily, so the filtering and sorting happen only when the caller enumerates it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<GlossaryEntry> GetEntriesStartingWith(string start, System.Globalization.CultureInfo ci = null)
        {
            // A null culture becomes the invariant culture, which then governs the
            // case-insensitive prefix comparison below.
            ci = ci ?? System.Globalization.CultureInfo.InvariantCulture;
            // Case is ignored, so "ce" finds Celsius, census, centi-, central angle and center of
            // rotation. OrderBy then sorts by Term with the default string comparer, not with ci,
            // and puts "center of rotation" before "central angle" because e precedes r at the
            // fifth letter. An empty start matches every entry. Because the lambda runs only
            // during enumeration, a null start throws there, not at this call.
            return _glossary.Where(x => x.Term.StartsWith(start, true, ci)).OrderBy(x => x.Term);
        }

        /// <summary>
        /// Lists every entry ordered by term, without filtering.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<GlossaryEntry> GetEntries(System.Globalization.CultureInfo ci = null)
        {
            ci = ci ?? System.Globalization.CultureInfo.InvariantCulture;
            // OrderBy builds a new ordered sequence and leaves the array as it is, so Ids stay
            // equal to array positions. Because this order comes from Term rather than from the
            // array, callers that need a value for GetDefinition should read each entry's Id
            // rather than its position in this sequence.
            return _glossary.OrderBy(x => x.Term);
        }

        /// <summary>
        /// Reverses GlossarizeExplanation: takes the index value of a GlossaryTerm span and returns
        /// an HTML fragment with the stored term as a bold heading and the definition underneath.
        /// </summary>
        public static string GetDefinition(int index, System.Globalization.CultureInfo ci = null)
        {
            // A null culture becomes the invariant culture, which is passed on to the definition's
            // ToHTML call.
            ci = ci ?? System.Globalization.CultureInfo.InvariantCulture;
            // The index is used directly as an array position, and that works because each Id
            // equals its entry's position. Any value outside 0 to Length - 1 throws
            // IndexOutOfRangeException, since there is no range check.
            var e = _glossary[index];
            // The heading shows the stored Term, for example "Cartesian coordinates", whatever the
            // casing in the text that was glossarised. A line break follows, and then the
            // Explanation rendered to HTML with the chosen culture.
            return "<span style='font-weight:bold;font-size:13;'>" + e.Term + "</span><br/>" + e.Definition.ToHTML(ci, true);
        }

    }
}
