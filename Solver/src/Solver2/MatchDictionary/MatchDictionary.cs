/*
 * Builds tries keyed by expression node types and matches expression trees against them to find
 * which rewrite actions apply. Add parses a pattern and walks it in pre-order. For each node, the
 * first match rule whose MakeType returns a type overrides the node's own type; Add then moves one
 * trie level down per node and stores the pattern's factors, its rules and its action at the final
 * trie node. GetMatchNode walks an input tree in the same pre-order, branching on both the exact
 * type and every ancestor type present in the trie, and threads a list of captured nodes through
 * each branch. GetAllActions asks every reached end node for its actions, and Contains and
 * ApplyAll are built on it. The shared dictionaries are created by field initializers and filled
 * in the static constructor, so their rules can refer to each other and to themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2._0.Operators.UnaryOperators;
using FactorCollection = System.Collections.Generic.List<Solver2.Node>;

namespace Solver2.MatchDictionary
{
	/// <summary>
	/// This class essentially is a modified trie. Each node in the tree has a 
	/// type associated with it, and the trie is sorted into layers based on 
	/// the depth. Each layer is a level in the tree parse of a mathematical
	/// object. Basically, and when there is another node on the same layer,
	/// the two can be considered to be different "options" of application of
	/// rules. Nodes at the end of the trees represent return points (rule
	/// applications and strategies).
	/// <para>
	/// The reason this is a modified trie is because at any given node in
	/// the trie, there can be multiple leaves. This is useful for variables
	/// that need special matches, and for addition and multiplication (which
	/// do not match children in exact order). </para>
	/// <para> There are three main
	/// methods for this class: </para>
	/// <list type="bullet">
	/// <item>
	/// <description> Add: adds objects to the trie. In this method, the
	/// strategies and rules are added with their respective match rules. At
	/// the end of every adding to a trie, the last node holds the collected
	/// factors, the match rules and the action. This is necessary so that
	/// the node on the trie can delegate correctly. </description>
	/// </item>
	/// <item>
	/// <description> GetAllActions: The function collects every
	/// <see cref="MatchAction"/> of the nodes returned by
	/// <see cref="GetMatchNode"/>. </description>
	/// </item>
	/// <item>
	/// <description> GetMatchNode: This method takes in a Node, which is
	/// the passed in mathematical object. It traverses down the trie to
	/// find every matching trie node, and returns them in one single
	/// sequence.
	/// <para>Since the leaves of the tree are our targets, each node is
	/// effectively traversed, taking leaves off of the tree and extending
	/// them into paths</para>.
	/// </description>
	/// </item>
	/// </list>
	/// <seealso cref="MatchAction"/>
	/// <seealso cref="Node"/>
	/// </summary>
	public class MatchDictionary
	{
		/// <summary>
		/// Top of the trie. Every Add starts its path here, and GetMatchNode starts here when no
		/// trie node is given.
		/// </summary>
		public MatchDictionaryNode root = new MatchDictionaryNode();
		public static MatchDictionary Integer = new MatchDictionary();
		public static MatchDictionary PositiveInteger = new MatchDictionary();
		/// <summary>
		/// Static field initializers run in textual order, so a dictionary named in one, like
		/// Integer here, must be declared above the field that uses it; a later field would still
		/// be null at this point. The default rule binds "n" to Integer for every entry of
		/// Rational, which is why its "q^n" entry needs no rule of its own for n.
		/// </summary>
		public static MatchDictionary Rational = new MatchDictionary(
			new RuleVarIsMatch("n", Integer));
		public static MatchDictionary Real = new MatchDictionary(
			new RuleVarIsMatch("n", Integer));
		/// <summary>
		/// The defaults make "a" an Integer match and "n" a PositiveInteger match, so the "a" and
		/// "z^n" entries below need no rules for those letters.
		/// </summary>
		public static MatchDictionary GaussianInteger = new MatchDictionary(
			new RuleVarIsMatch("a", Integer),
			new RuleVarIsMatch("n", PositiveInteger));
		public static MatchDictionary RootOfIndeterminate = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarIsMatch("n", PositiveInteger)
			);
		public static MatchDictionary Polynomial = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarIsMatch("a", Integer),
			new RuleVarIsMatch("n", PositiveInteger)
			);
		public static MatchDictionary PolynomialRationalCoefficients = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarIsMatch("a", Integer),
			new RuleVarIsMatch("n", PositiveInteger)
			);
		public static MatchDictionary PolynomialConstantCoefficients = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarDoesNotContainInput("c"),
			new RuleVarIsMatch("n", PositiveInteger));
		/// <summary>
		/// Constrains by value instead of by dictionary: "a" must be an integer RationalNumber and
		/// "n" an integer of at least 2, so an input x^1 fails the "x^n" entry's rule for n.
		/// </summary>
		public static MatchDictionary ExpandedPolynomial = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarIsType<RationalNumber>("a",
				x => x.IsInteger()),
			new RuleVarIsType<RationalNumber>("n",
				x => x.IsInteger() && x.Value >= 2));
		public static MatchDictionary RationalExponentExpression = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarIsMatch("a", Integer),
			new RuleVarIsMatch("q", MatchDictionary.Rational),
			new RuleVarIsMatch("n", PositiveInteger),
			new RuleVarIsMatch("r", RootOfIndeterminate)
			);
		/// <summary>
		/// Names RationalExponentExpression, so it must stay below that field. The reverse
		/// reference, the "R" rule of RationalExponentExpression, is made in the static
		/// constructor, where every field already exists.
		/// </summary>
		public static MatchDictionary RootOfRationalExponentExpression = new MatchDictionary(new RuleVarReplaceWithInput("x"),
			new RuleVarIsMatch("r", MatchDictionary.RationalExponentExpression),
			new RuleVarIsMatch("n", PositiveInteger));
		public static MatchDictionary RationalExpression = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarIsMatch("p", Polynomial));

		/// <summary>
		/// RationalFraction, RationalFactor, RationalTerm and RationalPoly each name the one
		/// declared before, and this declaration order keeps every named field non-null when the
		/// next initializer runs.
		/// </summary>
		public static MatchDictionary RationalFraction = new MatchDictionary(
			new RuleVarIsMatch("n", Integer));

		public static MatchDictionary RationalFactor = new MatchDictionary(
			new RuleVarIsMatch("n", Integer),
			new RuleVarIsMatch("r", RationalFraction));

		
		public static MatchDictionary RationalTerm = new MatchDictionary(
			new RuleVarIsMatch("f", RationalFactor),
			new RuleVarIsMatch("n", Integer));
		public static MatchDictionary RationalPoly = new MatchDictionary(
			new RuleVarIsMatch("t", RationalTerm));
		/// <summary>
		/// These four get no default rules; each gets a single entry in the static constructor
		/// whose type rule decides membership.
		/// </summary>
		public static MatchDictionary Square = new MatchDictionary();
		public static MatchDictionary Cube = new MatchDictionary();
		public static MatchDictionary NegativeSquare = new MatchDictionary();
		public static MatchDictionary NegativeCube = new MatchDictionary();

		public static MatchDictionary DifferenceOfSquares = new MatchDictionary(
			new RuleConstantRationals(),
			new RuleSameVarsMatch()
			);
		public static MatchDictionary DifferenceOfCubes = new MatchDictionary(
			new RuleConstantRationals(),
			new RuleSameVarsMatch()
			);
		public static MatchDictionary SumOfSquares = new MatchDictionary();

		/// <summary>
		/// Every integration entry inherits these rules, so the rules for "c" and "X" in terms of
		/// "x" apply to all patterns below without being repeated.
		/// </summary>
		public static MatchDictionary Integration = new MatchDictionary(
			new RuleConstantRationals(),
			new RuleSameVarsMatch(),
			new RuleConstantWithRespectTo("c", "x"),
			new RuleFunctionOf("X", "x"));

		public static MatchDictionary FactorTable = new MatchDictionary(
			new RuleConstantRationals());

		public static MatchDictionary SqueezeTheorem = new MatchDictionary(
			new RuleConstantRationals(),
			new RuleSameVarsMatch());
		public static MatchDictionary Linear = new MatchDictionary(
			new RuleVarReplaceWithInput("x"),
			new RuleVarDoesNotContainInput("c"));

		/// <summary>
		/// Add places these before each entry's own rules, both when asking MakeType for a node's
		/// trie type and in the rule list stored at the end node. A default that returns a type
		/// therefore wins over an entry rule for the same node.
		/// </summary>
		private List<MatchRule> _defaultMatchRules;

		/// <summary>
		/// With no arguments the list is empty and only entry rules apply; ToList copies the params
		/// array into a new list.
		/// </summary>
		public MatchDictionary(params MatchRule[] defaultMatchRules)
		{
			_defaultMatchRules = defaultMatchRules.ToList();
		}
		
		/// <summary>
		/// Runs after every static field initializer, so each dictionary already exists and can be
		/// passed to RuleVarIsMatch before its own entries are added, including to itself, as in
		/// the recursive Integer entries.
		/// </summary>
		static MatchDictionary()
		{
			// Integer accepts a literal that is an integer RationalNumber, or a sum, product or
			// power built from Integer matches, with the exponent a PositiveInteger match. Trace:
			// 2^3 fits "n^m" because 3 is a positive integer. The composite entries evaluate their
			// rationals when applied.
			Integer.Add("n", new RuleVarIsType<RationalNumber>("n", (x => x.IsInteger())));
			Integer.Add<Addition>(
				"n+n",
				x => x.EvaluateRationals(),
				new RuleVarIsMatch("n", Integer));
			Integer.Add<Multiplication>(
				"n*n",
				x => x.EvaluateRationals(),
				new RuleVarIsMatch("n", Integer));
			Integer.Add<Exponentiation>(
				"n^m",
				x => x.EvaluateRationals(),
				new RuleVarIsMatch("n", Integer),
				new RuleVarIsMatch("m", PositiveInteger));

			// Same shapes as Integer, but literals must also be positive, and every part,
			// including both sides of "m^m", must be a PositiveInteger match.
			PositiveInteger.Add("n", new RuleVarIsType<RationalNumber>("n",
				(x => x.IsInteger() && x.IsPositive())));
			PositiveInteger.Add<Addition>(
				"n+n",
				x => x.EvaluateRationals(),
				new RuleVarIsMatch("n", PositiveInteger));
			PositiveInteger.Add<Multiplication>(
				"n*n",
				x => x.EvaluateRationals(),
				new RuleVarIsMatch("n", PositiveInteger));
			PositiveInteger.Add<Exponentiation>(
				"m^m",
				x => x.EvaluateRationals(),
				new RuleVarIsMatch("m", PositiveInteger));

			// "n" relies on the default Integer rule; quotients, sums, products and powers of
			// Rational matches are simplified when applied.
			Rational.Add("n");
			Rational.Add<Node>("{q}/{r}", x => x.Simplify(),
				new RuleVarIsMatch("q", Rational),
				new RuleVarIsMatch("r", Rational));
			Rational.Add<Node>("q+r", x => x.Simplify(),
				new RuleVarIsMatch("q", Rational),
				new RuleVarIsMatch("r", Rational));
			Rational.Add<Node>("(q)(r)", x => x.Simplify(),
				new RuleVarIsMatch("q", Rational),
				new RuleVarIsMatch("r", Rational));
			Rational.Add<Node>("q^n", x => x.Simplify(),
				new RuleVarIsMatch("q", Rational));

			// Entries added without an action go through Add(Node, ...), which stores the identity
			// x => x as their action.
			GaussianInteger.Add("a");
			GaussianInteger.Add(Imaginary.Unit);
			GaussianInteger.Add("z[1]+z[2]",
				new RuleVarIsMatch("z[1]", GaussianInteger),
				new RuleVarIsMatch("z[2]", GaussianInteger));
			GaussianInteger.Add("z[1]z[2]",
				new RuleVarIsMatch("z[1]", GaussianInteger),
				new RuleVarIsMatch("z[2]", GaussianInteger));
			GaussianInteger.Add("z^n",
				new RuleVarIsMatch("z", GaussianInteger));

			// Same shapes as Rational, with the constant nodes E and Pi added as literals and no
			// simplifying actions.
			Real.Add("n");
			Real.Add(Constant.E);
			Real.Add(Constant.Pi);
			Real.Add("{q}/{r}",
				new RuleVarIsMatch("q", Real),
				new RuleVarIsMatch("r", Real));
			Real.Add("q+r",
				new RuleVarIsMatch("q", Real),
				new RuleVarIsMatch("r", Real));
			Real.Add("(q)(r)",
				new RuleVarIsMatch("q", Real),
				new RuleVarIsMatch("r", Real));
			Real.Add("q^n",
				new RuleVarIsMatch("q", Real));

			// A single radical pattern whose action rewrites the matched radical as an
			// exponentiation.
			RootOfIndeterminate.Add<Radical>("√n:x",
				x => x.RadicalToExponentiation());

			// Constants come from the default "a" rule and powers take the default positive "n";
			// "pq" and "p+p" recursively build products and sums of Polynomial matches.
			Polynomial.Add("a");
			Polynomial.Add("x");
			Polynomial.Add("p^n", new RuleVarIsMatch("p", Polynomial));
			Polynomial.Add("pq",
				new RuleVarIsMatch("p", Polynomial),
				new RuleVarIsMatch("q", Polynomial));
			Polynomial.Add("p+p",
				new RuleVarIsMatch("p", Polynomial));

			PolynomialRationalCoefficients.Add("a");
			PolynomialRationalCoefficients.Add("x");
			PolynomialRationalCoefficients.Add("q^n",
				new RuleVarIsMatch("q", PolynomialRationalCoefficients));
			PolynomialRationalCoefficients.Add("qr",
				new RuleVarIsMatch("q", PolynomialRationalCoefficients),
				new RuleVarIsMatch("r", PolynomialRationalCoefficients));
			PolynomialRationalCoefficients.Add("q+r",
				new RuleVarIsMatch("q", PolynomialRationalCoefficients),
				new RuleVarIsMatch("r", PolynomialRationalCoefficients));
			// Division is allowed only by an "a" term, which the default rule limits to Integer
			// matches.
			PolynomialRationalCoefficients.Add("{q}/{a}",
				new RuleVarIsMatch("q", PolynomialRationalCoefficients));

			// Like Polynomial, but coefficients are "c" terms governed by the default
			// RuleVarDoesNotContainInput rule, and division is by such a "c".
			PolynomialConstantCoefficients.Add("c");
			PolynomialConstantCoefficients.Add("x");
			PolynomialConstantCoefficients.Add("p^n",
				new RuleVarIsMatch("p", PolynomialConstantCoefficients));
			PolynomialConstantCoefficients.Add("pq",
				new RuleVarIsMatch("p", PolynomialConstantCoefficients),
				new RuleVarIsMatch("q", PolynomialConstantCoefficients));
			PolynomialConstantCoefficients.Add("p+p",
				new RuleVarIsMatch("p", PolynomialConstantCoefficients),
				new RuleVarIsMatch("q", PolynomialConstantCoefficients));
			PolynomialConstantCoefficients.Add("{p}/{c}",
				new RuleVarIsMatch("p", PolynomialConstantCoefficients));

			// Lists each allowed term shape explicitly (constant, x, power, coefficient times x or
			// times a power) and joins terms only with "p+q".
			ExpandedPolynomial.Add("a");
			ExpandedPolynomial.Add("x");
			ExpandedPolynomial.Add("x^n");
			ExpandedPolynomial.Add("ax");
			ExpandedPolynomial.Add("ax^n");
			ExpandedPolynomial.Add("p+q",
				new RuleVarIsMatch("p", ExpandedPolynomial),
				new RuleVarIsMatch("q", ExpandedPolynomial));

			// Rational-exponent expressions: rationals, x, x^q, roots from RootOfIndeterminate,
			// quotients, and sums, products and powers of earlier matches. A quotient with a power
			// of x below is rewritten by WriteAsReciprocalToNegOne.
			RationalExponentExpression.Add("q");
			RationalExponentExpression.Add("x");
			RationalExponentExpression.Add("x^q");
			RationalExponentExpression.Add("r");
			RationalExponentExpression.Add("{q}/{r}");
			RationalExponentExpression.Add<Fraction>("{q}/{x^q}",
				x => x.WriteAsReciprocalToNegOne());
			RationalExponentExpression.Add("p^n",
				new RuleVarIsMatch("p", RationalExponentExpression));
			RationalExponentExpression.Add("p*p",
				new RuleVarIsMatch("p", RationalExponentExpression));
			RationalExponentExpression.Add("p+p",
				new RuleVarIsMatch("p", RationalExponentExpression));
			RationalExponentExpression.Add("{p}/{q}",
				new RuleVarIsMatch("p", RationalExponentExpression));
			// Nested powers qualify when q times l is a positive integer. The product is
			// approximated as a double and converted through decimal into a RationalNumber. Trace:
			// q = 1/2, l = 4 gives 2, which is accepted; q = 1/2, l = 1 gives 0.5, which is
			// rejected as not an integer.
			RationalExponentExpression.Add("(p^q)^l",
				new RuleVarIsMatch("p", RationalExponentExpression),
				new RuleVarIsMatch("l", Rational),
				new RuleVarIsType<Node, Node>("q", "l",
					(q, l) =>
						new RationalNumber(
							(decimal) (new Multiplication(q, l))
							.MakeDoubleApproximation()).IsPositive() &&
						new RationalNumber(
							(decimal) (new Multiplication(q, l))
							.MakeDoubleApproximation()).IsInteger())
				);

			// A root raised to a Rational power qualifies when the reciprocal of the radical's
			// left child times l is a positive integer. Trace: left child 3 and l = 6 give 2,
			// which is accepted; l = 2 gives 2/3, which is rejected. The action replaces the base
			// radical with its exponent form.
			RationalExponentExpression.Add<Exponentiation>("R^l",
				x => x.Apply<Radical>((Radical)x.Base,
					y => y.RadicalToExponentiation()),
				new RuleVarIsMatch("R", RootOfRationalExponentExpression),
				new RuleVarIsMatch("l", Rational),
				new RuleVarIsType<Radical, Node>("R", "l",
					(R, l) => new RationalNumber(
							(decimal) (new Multiplication(R.LeftChild.GetReciprocal(), l))
								.MakeDoubleApproximation()).IsPositive() &&
						new RationalNumber(
							(decimal) (new Multiplication(R.LeftChild.GetReciprocal(), l))
								.MakeDoubleApproximation()).IsInteger()));

			// The defaults make "p" a Polynomial match. The entries cover a quotient of two such
			// matches and products with another RationalExpression on either side, which the
			// actions combine into one fraction.
			RationalExpression.Add(Node.Make("{p}/{p}"));
			RationalExpression.Add<Multiplication>(Node.Make("p*r"),
				x => x.CombineFractionsAllowBaseRingElements(),
				new RuleVarIsMatch("r", MatchDictionary.RationalExpression));
			RationalExpression.Add<Multiplication>(Node.Make("r*p"),
				x => x.CombineFractionsAllowBaseRingElements(),
				new RuleVarIsMatch("r", MatchDictionary.RationalExpression));
			RationalExpression.Add<Multiplication>(Node.Make("r*s"),
				x => x.CombineFractions(),
				new RuleVarIsMatch("r", MatchDictionary.RationalExpression),
				new RuleVarIsMatch("s", MatchDictionary.RationalExpression));

			// Square and indexed roots whose radicand "r" is a RationalExponentExpression match
			// through the default rule.
			RootOfRationalExponentExpression.Add(Node.Make("√r"));
			RootOfRationalExponentExpression.Add(Node.Make("√n:r"));

			// A fraction of two Integer matches, reduced when applied.
			RationalFraction.Add<Fraction>("{n}/{n}",
				x => x.Reduce(true));

			// Entries for x, r, n, x^r, x^n and an integer-indexed root of x; r is a
			// RationalFraction match and n an Integer match by default, and the root is converted
			// to exponent form.
			RationalFactor.Add(Node.Make("x"));
			RationalFactor.Add(Node.Make("r"));
			RationalFactor.Add(Node.Make("n"));
			RationalFactor.Add(Node.Make("x^r"));
			RationalFactor.Add(Node.Make("x^n"));
			RationalFactor.Add<Radical>("√n:{x}",
				x => x.RadicalToExponentiation(),
				new RuleVarIsMatch("n", Integer));

			// A term is a factor, a simplified product of terms, a fraction of integers, or a term
			// over an integer whose numerator is handled by FactorNumeratorRight.
			RationalTerm.Add("f");
			RationalTerm.Add<Multiplication>("t*t",
				x => x.Simplify(),
				new RuleVarIsMatch("t", RationalTerm));
			RationalTerm.Add("{n}/{n}");
			RationalTerm.Add<Fraction>("{t}/{n}",
				x => x.FactorNumeratorRight(),
				new RuleVarIsMatch("t", RationalTerm));

			// Sums of RationalPoly matches are reassociated fully to the left, products are
			// simplified, and an integer denominator is distributed.
			RationalPoly.Add("t");
			RationalPoly.Add<Addition>("p+p",
				x => x.AssociateFullyLeft(),
				new RuleVarIsMatch("p", RationalPoly));
			RationalPoly.Add<Multiplication>("p*p",
				x => x.Simplify(),
				new RuleVarIsMatch("p", RationalPoly));
			RationalPoly.Add<Fraction>("{p}/{n}",
				x => x.DistributeIntegerDenominator(),
				new RuleVarIsMatch("p", RationalPoly),
				new RuleVarIsMatch("n", Integer));

			//Radical Definitions
			Square.Add<Node>("s",
				s => s.WriteWithRationalExponent(2),
				new RuleVarIsType<Node>("s",
					x => !x.WriteWithRationalExponent(2).Error));
			// Like Square above, the type rule accepts a node only if the rewrite returns no
			// Error, and the action performs that same rewrite, so the check and the result stay
			// in step.
			NegativeSquare.Add<Node>("s",
				s => s.WriteAsNegativeWithRationalExponent(2),
				new RuleVarIsType<Node>("s",
					x => !x.WriteAsNegativeWithRationalExponent(2).Error));
			// A Square match plus a NegativeSquare match. The "n+s" entry commutes the sum first,
			// so both entries yield the square on the left.
			DifferenceOfSquares.Add("s+n",
				new RuleVarIsMatch("s", Square),
				new RuleVarIsMatch("n", NegativeSquare));
			DifferenceOfSquares.Add<Addition>("n+s",
				x => x.CommuteAddition(),
				new RuleVarIsMatch("s", Square),
				new RuleVarIsMatch("n", NegativeSquare));
			// Quadratics p + q·x + r·x² with rational coefficients that complete to a difference
			// of squares. Trace: p = 3, q = 2, r = -1 gives a = 1, b = -1 and p + b² = 4, whose
			// root 2 is an integer. So 3 + 2x - x² is accepted and rewritten by
			// MakeDiffSquareComplete.
			DifferenceOfSquares.Add<Addition>("p+qx+rx^2",
				MakeDiffSquareComplete,
				new RuleVarIsType<RationalNumber, RationalNumber, RationalNumber>(
					"p", "q", "r",
					(p, q, r) => IsDiffSquareComplete(p, q, r)));


			// A sum of two Square matches.
			SumOfSquares.Add("s+s", new RuleVarIsMatch("s", Square));
			Cube.Add<Node>("c",
				x => x.WriteWithRationalExponent(3),
				new RuleVarIsType<Node>("c",
					x => !x.WriteWithRationalExponent(3).Error));
			// Besides a successful negative cube rewrite, the node needs a leading negative, so a
			// node without one never matches here.
			NegativeCube.Add<Node>("c",
				x => x.WriteAsNegativeWithRationalExponent(3),
				new RuleVarIsType<Node>("c",
					x => x.HasLeadingNegative() &&
						 !x.WriteAsNegativeWithRationalExponent(3).Error));
			
			// A Cube match followed by a NegativeCube match, in that order.
			DifferenceOfCubes.Add("c+n",
				new RuleVarIsMatch("c", Cube),
				new RuleVarIsMatch("n", NegativeCube));

			//Integration methods
			Integration.Add<Integration>("∫[c,x]",
				x => x.ConstantRuleStep());

			// The power rule covers x alone and x^N for any N whose double approximation is not
			// -1; x^{-1} goes to the XToNegativeOneStep entry below instead.
			Integration.Add<Integration>("∫[x,x]",
				x => x.PowerRuleStep());
			Integration.Add<Integration>("∫[x^N,x]",
				x => x.PowerRuleStep(),
				new RuleVarIsType<Node>("N", (N => N.MakeDoubleApproximation() != -1)));
			// Constant-multiple entries for a constant before, after or between integrable
			// factors; IsIntegrable checks each factor against the node bound to "x".
			Integration.Add<Integration>("∫[cY,x]",
				x => x.ConstantMultipleRuleStep(),
				new RuleVarIsType<Node, Variable>("Y", "x", (Y, x) => Y.IsIntegrable(x)));
			Integration.Add<Integration>("∫[Yc,x]",
				x => x.ConstantMultipleRuleStep(),
				new RuleVarIsType<Node, Variable>("Y", "x", (Y, x) => Y.IsIntegrable(x)));
			Integration.Add<Integration>("∫[YcZ,x]",
				x => x.ConstantMultipleRuleStep(),
				new RuleVarIsType<Node, Variable>("Y", "x", (Y, x) => Y.IsIntegrable(x)),
				new RuleVarIsType<Node, Variable>("Z", "x", (Z, x) => Z.IsIntegrable(x)));


			// The sum rule, accepted only when both summands are integrable in x.
			Integration.Add<Integration>("∫[y+z,x]",
				s => s.SumRuleStep(),
				new RuleVarIsType<Node, Variable>("y", "x", (y, x) => y.IsIntegrable(x)),
				new RuleVarIsType<Node, Variable>("z", "x", (z, x) => z.IsIntegrable(x)));
			// Fixed integrands handled by IntegrateByPartsTwiceTrick. GetMatchNodeChildren matches
			// children in position order, so each order of a product appears as its own entry.
			Integration.Add<Integration>("∫[sec(x)^3,x]",
				x => x.IntegrateByPartsTwiceTrick());
			Integration.Add<Integration>("∫[sin(x)e^x,x]",
				x => x.IntegrateByPartsTwiceTrick());
			Integration.Add<Integration>("∫[cos(x)e^x,x]",
				x => x.IntegrateByPartsTwiceTrick());
			Integration.Add<Integration>("∫[e^{x}sin(x),x]",
				x => x.IntegrateByPartsTwiceTrick());
			Integration.Add<Integration>("∫[e^{x}cos(x),x]",
				x => x.IntegrateByPartsTwiceTrick());
			Integration.Add<Integration>("∫[sin(ln(x)),x]",
				x => x.IntegrateByPartsTwiceTrick());
			Integration.Add<Integration>("∫[cos(ln(x)),x]",
				x => x.IntegrateByPartsTwiceTrick());
			// Integration by parts for a product needs a non-Error GetIntegrationByPartsScore for
			// both factors. A single integrand qualifies only when its score equals One or Two.
			Integration.Add<Integration>("∫[yz,x]",
				x => x.IntegrateByParts(),
				new RuleVarIsType<Node, Variable>("y", "x", (y, x) =>
					!y.GetIntegrationByPartsScore(x).Error),
				new RuleVarIsType<Node, Variable>("z", "x", (z, x) =>
					!z.GetIntegrationByPartsScore(x).Error));
			Integration.Add<Integration>("∫[y,x]",
				x => x.IntegrateByParts(),
				new RuleVarIsType<Node, Variable>("y", "x", (y, x) =>
					y.GetIntegrationByPartsScore(x).Equals(RationalNumber.One)
					|| y.GetIntegrationByPartsScore(x).Equals(RationalNumber.Two)));

			// Basic antiderivatives of the six trig functions.
			Integration.Add<Integration>(Node.Make("∫[sin(x),x]"),
				x => x.TrigRuleStep());
			Integration.Add<Integration>(Node.Make("∫[cos(x),x]"),
				x => x.TrigRuleStep());
			Integration.Add<Integration>(Node.Make("∫[tan(x),x]"),
				x => x.TrigRuleStep());
			Integration.Add<Integration>(Node.Make("∫[sec(x),x]"),
				x => x.TrigRuleStep());
			Integration.Add<Integration>(Node.Make("∫[csc(x),x]"),
				x => x.TrigRuleStep());
			Integration.Add<Integration>(Node.Make("∫[cot(x),x]"),
				x => x.TrigRuleStep());

			// Integrands that are derivatives of trig functions, with both orders of each product
			// listed.
			Integration.Add<Integration>("∫[sec(x)^2,x]",
				x => x.DerivativesOfTrigStep());
			Integration.Add<Integration>("∫[csc(x)^2,x]",
				x => x.DerivativesOfTrigStep());
			Integration.Add<Integration>("∫[sec(x)tan(x),x]",
				x => x.DerivativesOfTrigStep());
			Integration.Add<Integration>("∫[tan(x)sec(x),x]",
				x => x.DerivativesOfTrigStep());
			Integration.Add<Integration>("∫[csc(x)cot(x),x]",
				x => x.DerivativesOfTrigStep());
			Integration.Add<Integration>("∫[cot(x)csc(x),x]",
				x => x.DerivativesOfTrigStep());
			// Powers of sin and cos need an integer n of at least 2. tan and cot squared have
			// their own entries, and tan powers of 2 or more also reach
			// IntegralOfTanToOddPowerStep.
			Integration.Add<Integration>("∫[cos(x)^n,x]",
				x => x.TrigIntegralPowerStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value >= 2));
			Integration.Add<Integration>("∫[sin(x)^n,x]",
				x => x.TrigIntegralPowerStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value >= 2));
			Integration.Add<Integration>("∫[tan(x)^2,x]",
				x => x.TrigIntegralPowerStep());
			Integration.Add<Integration>("∫[cot(x)^2,x]",
				x => x.TrigIntegralPowerStep());
			Integration.Add<Integration>("∫[tan(x)^n,x]",
				x => x.IntegralOfTanToOddPowerStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value >= 2));
			// Products of powers, each order registered separately; both exponents must be
			// integers above 1.
			Integration.Add<Integration>("∫[sin(x)^ncos(x)^m,x]",
				x => x.TrigIntegralProductStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value > 1),
				new RuleVarIsType<RationalNumber>(
					"m", x => x.IsInteger() && x.Value > 1));
			Integration.Add<Integration>("∫[cos(x)^nsin(x)^m,x]",
				x => x.TrigIntegralProductStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value > 1),
				new RuleVarIsType<RationalNumber>(
					"m", x => x.IsInteger() && x.Value > 1));
			// In tan·sec products, the sec exponent may be 1 or any integer of 3 or more, because
			// 2 is excluded.
			Integration.Add<Integration>("∫[tan(x)^nsec(x)^m,x]",
				x => x.TrigIntegralProductStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value > 1),
				new RuleVarIsType<RationalNumber>(
					"m", x => x.IsInteger() && x.Value >= 1 && x.Value != 2));
			Integration.Add<Integration>("∫[sec(x)^ntan(x)^m,x]",
				x => x.TrigIntegralProductStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value >= 1 && x.Value != 2),
				new RuleVarIsType<RationalNumber>(
					"m", x => x.IsInteger() && x.Value > 1));
			// Here sec appears without an exponent. The action first rewrites every Sec node
			// through ToExponentiation, then runs TrigIntegralProductStep on the result.
			Integration.Add<Integration>("∫[tan(x)^nsec(x),x]",
				x => ((Integration)x.ApplyRecursively<Sec>(
						 s => s.ToExponentiation(), 
						 true, false))
					 .TrigIntegralProductStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value > 1));
			Integration.Add<Integration>("∫[sec(x)tan(x)^m,x]",
				x => ((Integration)x.ApplyRecursively<Sec>(
						 s => s.ToExponentiation(), 
						 true, false))
					 .TrigIntegralProductStep(),
				new RuleVarIsType<RationalNumber>(
					"m", x => x.IsInteger() && x.Value > 1));
			
			// A quotient of sin and cos powers; both exponents must be integers above 1.
			Integration.Add<Integration>("∫[{sin(x)^n}/{cos(x)^m},x]",
				x => x.TrigIntegralQuotientStep(),
				new RuleVarIsType<RationalNumber>(
					"n", x => x.IsInteger() && x.Value > 1),
				new RuleVarIsType<RationalNumber>(
					"m", x => x.IsInteger() && x.Value > 1));

			// 1/x and x^{-1} are different tree shapes, so each has its own entry.
			Integration.Add<Integration>("∫[{1}/{x},x]",
				x => x.OneOverXStep());
			Integration.Add<Integration>("∫[x^{-1},x]",
				x => x.XToNegativeOneStep());
			// A numerator of any shape, since its rule accepts everything, over x to a Rational
			// power other than 1; the next entry also allows a Rational coefficient B.
			Integration.Add<Integration>("∫[{A}/{x^n},x]",
				x => x.XToAPowerInDenominatorStep(),
				new RuleVarIsType<Node>("A", A => true),
				new RuleVarIsMatch("n", MatchDictionary.Rational),
				new RuleVarIsType<Node>("n", n => !n.Equals(RationalNumber.One)));
			Integration.Add<Integration>("∫[{A}/{Bx^n},x]",
				x => x.XToAPowerInDenominatorStep(),
				new RuleVarIsType<Node>("A", A => true),
				new RuleVarIsMatch("B", MatchDictionary.Rational),
				new RuleVarIsMatch("n", MatchDictionary.Rational),
				new RuleVarIsType<Node>("n", n => !n.Equals(RationalNumber.One)));

			// L must contain a node equal to the variable bound to "x", so only exponents that
			// depend on x qualify.
			Integration.Add<Integration>("∫[{A}/{c^L},x]",
				x => x.ExponentialInDenominatorStep(),
				new RuleVarIsType<Node>("A", A => true),
				new RuleVarIsType<Node, Variable>("L", "x",
					(L, v) => L.Any<Node>(z => z.Equals(v))));

			// Radicals, alone, over a numerator or with a Rational coefficient, are converted to
			// rational exponents. The x^n forms exclude n = 1, which the plain x forms cover.
			Integration.Add<Integration>("∫[√{n},x]",
				x => x.ConvertFromRadicalStep());
			Integration.Add<Integration>("∫[√c:{n},x]",
				x => x.ConvertFromRadicalStep());
			Integration.Add<Integration>("∫[√c:{x^n},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsMatch("n", Rational),
				new RuleVarIsType<Node>("n",
					n => !n.Equals(RationalNumber.One)));
			Integration.Add<Integration>("∫[{A}/{√{x}},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsType<Node>("A", A => true));
			Integration.Add<Integration>("∫[{A}/{√c:{x}},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsType<Node>("A", A => true));
			Integration.Add<Integration>("∫[{A}/{√c:{x^n}},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsType<Node>("A", A => true),
				new RuleVarIsMatch("n", Rational),
				new RuleVarIsType<Node>("n",
					n => !n.Equals(RationalNumber.One)));
			Integration.Add<Integration>("∫[{A}/{B√{x}},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsType<Node>("A", A => true),
				new RuleVarIsMatch("B", MatchDictionary.Rational));
			Integration.Add<Integration>("∫[{A}/{B√c:{x}},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsType<Node>("A", A => true),
				new RuleVarIsMatch("B", MatchDictionary.Rational));
			Integration.Add<Integration>("∫[{A}/{B√c:{x^n}},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsType<Node>("A", A => true),
				new RuleVarIsMatch("B", MatchDictionary.Rational),
				new RuleVarIsMatch("n", Rational),
				new RuleVarIsType<Node>("n",
					n => !n.Equals(RationalNumber.One)));

			// Inverse trig forms, either written out or reached through DifferenceOfSquares and
			// SumOfSquares matches for the radicand or the denominator.
			Integration.Add<Integration>("∫[{1}/{√{c^2-x^2}},x]",
				x => x.ArcsinStep());
			Integration.Add<Integration>(
				"∫[{1}/{√{d}},x]",
				x => x.ArcsinStep(),
				new RuleVarIsMatch("d", DifferenceOfSquares));
			Integration.Add<Integration>("∫[{1}/{c^2+x^2},x]",
				x => x.ArctanStep());
			Integration.Add<Integration>("∫[{1}/{x^2+c^2},x]",
				x => x.ArctanStep());
			Integration.Add<Integration>(
				"∫[{1}/{s},x]",
				x => x.ArctanStep(),
				new RuleVarIsMatch("s", SumOfSquares));
			Integration.Add<Integration>(
				"∫[{c}/{x√{x^2-c^2}},x]",
				x => x.ArcsecStep(),
				new RuleVarIsMatch("c", MatchDictionary.Rational));
			Integration.Add<Integration>(
				"∫[{c}/{x√{d}},x]",
				x => x.ArcsecStep(),
				new RuleVarIsMatch("c", MatchDictionary.Rational),
				new RuleVarIsMatch("d", DifferenceOfSquares));
			Integration.Add<Integration>("∫[c^x,x]",
				x => x.ExponentialStep());

			// The same polynomial pattern is registered three times, differing only in the mapping
			// given for "x": none, one that wraps it in Cos, and one that wraps it in Sin.
			Integration.Add<Integration>(
				"∫[p,x]",
				x => x.PolynomialStep(),
				new RuleVarIsMatch("p", PolynomialRationalCoefficients));
			Integration.Add<Integration>(
				"∫[p,x]",
				x => x.PolynomialStep(),
				new RuleVarIsMatch("p", PolynomialRationalCoefficients, "x", x => new Cos(x)));
			Integration.Add<Integration>(
				"∫[p,x]",
				x => x.PolynomialStep(),
				new RuleVarIsMatch("p", PolynomialRationalCoefficients, "x", x => new Sin(x)));

			Integration.Add<Integration>("∫[p*√c:{n},x]",
				x => x.ConvertFromRadicalStep(),
				new RuleVarIsMatch("p", MatchDictionary.PolynomialRationalCoefficients));
			// A polynomial times a rational power of x.
			Integration.Add<Integration>(
				"∫[p*x^r,x]",
				x => x.PolynomialTimesPowerOfXStep(),
				new RuleVarIsMatch("p", PolynomialRationalCoefficients),
				new RuleVarIsMatch("r", Rational));

			// A change of variables is chosen when the named predicates find a polynomial in tan
			// or sin together with its derivative.
			Integration.Add<Integration>("∫[p,x]",
				x => x.ChangeVariablesOptimally(),
				new RuleVarIsType<Node, Variable>("p", "x",
					(p, x) => p.IsPolyInTanWithDerivative(x)));
			Integration.Add<Integration>("∫[p,x]",
				x => x.ChangeVariablesOptimally(),
				new RuleVarIsType<Node, Variable>("p", "x",
					(p, x) => p.IsPolyInSinWithDerivative(x)));
			Integration.Add<Integration>("∫[r,x]",
				x => x.RationalExpressionStep(),
				new RuleVarIsMatch("r", RationalExpression));
			// Substitutes the radicand when the numerator's degree is one less than the
			// radicand's. Trace: x/√(x²+1) has degrees 1 and 2, so x²+1 is passed to
			// ChangeVariables. The action casts the argument to Fraction and its denominator to
			// Radical, matching this pattern's shape.
			Integration.Add<Integration>("∫[{p}/{√{q}},x]",
				x => x.ChangeVariables(
					((Radical)((Fraction)x.Arg).Denominator)
					.Radicand),
				new RuleVarIsMatch("p", Polynomial),
				new RuleVarIsMatch("q", Polynomial),
				new RuleVarIsType<Node, Node, Variable>("p", "q", "x",
					(p, q, x) =>
						p.GetPolynomialDegree(x).Value ==
						q.GetPolynomialDegree(x).Value - 1));
			// Trig substitution candidates: a polynomial times, over or under a square root of a
			// polynomial.
			Integration.Add<Integration>("∫[p√{q},x]",
				x => x.TrigSubstitutionStep(),
				new RuleVarIsMatch("p", Polynomial),
				new RuleVarIsMatch("q", Polynomial));
			Integration.Add<Integration>("∫[√{q},x]",
				x => x.TrigSubstitutionStep(),
				new RuleVarIsMatch("q", Polynomial));
			Integration.Add<Integration>("∫[{p}/{√{q}},x]",
				x => x.TrigSubstitutionStep(),
				new RuleVarIsMatch("p", Polynomial),
				new RuleVarIsMatch("q", Polynomial));
			Integration.Add<Integration>("∫[{√{p}}/{q},x]",
				x => x.TrigSubstitutionStep(),
				new RuleVarIsMatch("p", Polynomial),
				new RuleVarIsMatch("q", Polynomial));
			Integration.Add<Integration>("∫[{1}/{p√{q}},x]",
				x => x.TrigSubstitutionStep(),
				new RuleVarIsMatch("p", Polynomial),
				new RuleVarIsMatch("q", Polynomial));
			// A polynomial in cos over cos squared, handled by expanding the numerator and
			// distributing the denominator.
			Integration.Add<Integration>(
				"∫[{p}/{cos(x)^2},x]",
				x => x.ExpandNumeratorDistributeDenominator(),
				new RuleVarIsMatch("p", Polynomial, "x",
					x => new Cos(x)));
			Integration.Add<Integration>("∫[{sin(x)}/{1-sin(x)^2},x]",
				x => x.ApplyPythagoreanIdentities());
			Integration.Add<Integration>(
				"∫[{sin(x)}/{(1-sin(x)^2)^n},x]",
				x => x.ApplyPythagoreanIdentities(),
				new RuleVarIsMatch("n", Integer));
			Integration.Add<Integration>("∫[{sin(x)^3}/{cos(x)},x]",
				x => x.IntegratePowerOfSinOverCos());

			/*
			 * THESE MUST HAPPEN LAST
			 * And in this exact order
			 * */
			Integration.Add<Integration>(
				"∫[pq,x]",
				x => x.ProductOfPolynomialsStep(),
				new RuleVarIsMatch("p", Polynomial, "x",
					x => x),
				new RuleVarIsMatch("q", Polynomial, "x",
					x => x));
			Integration.Add<Integration>(
				"∫[p,x]",
				x => x.ProductOfPolynomialsStep(),
				new RuleVarIsMatch("p", Polynomial, "x",
					x => x));
			// Products of two RationalExponentExpression matches also use
			// ProductOfPolynomialsStep.
			Integration.Add<Integration>(
				"∫[pq,x]",
				x => x.ProductOfPolynomialsStep(),
				new RuleVarIsMatch("p", RationalExponentExpression),
				new RuleVarIsMatch("q", RationalExponentExpression));
			// c^{A+B} is split when A is a polynomial with rational coefficients and B is a Log
			// whose base equals c, as IsExpSameBaseAsLog checks.
			Integration.Add<Integration>(
				"∫[{c}^{A+B},x]",
				x => x.SplitExponentStep(),
				new RuleVarIsMatch("A", PolynomialRationalCoefficients),
				new RuleVarIsType<Constant, Node>("c", "B", IsExpSameBaseAsLog));

			// Factors differences of squares, differences of cubes and sums of cubes, each
			// recognised through the dictionaries above.
			FactorTable.Add<Addition>("d",
				x => x.FactorByDifferenceOfSquares(),
				new RuleVarIsMatch("d", DifferenceOfSquares));
			FactorTable.Add<Addition>("c+d",
				x => x.FactorByDifferenceOfCubes(),
				new RuleVarIsMatch("c", Cube),
				new RuleVarIsMatch("d", NegativeCube));
			FactorTable.Add<Addition>("c+c",
				x => x.FactorBySumOfCubes(),
				new RuleVarIsMatch("c", Cube));

			// Limit axioms; each entry passes two bounding expressions to SqueezeTheoremAxiom.
			SqueezeTheorem.Add<Limit>(Node.Make("lim[x:0,{sin(x)}/{x}]"),
				x => x.SqueezeTheoremAxiom(Node.Make("cos(x)"),
					Node.Make("1")));
			SqueezeTheorem.Add<Limit>(Node.Make("lim[x:0,{1-cos(x)}/{x}]"),
				x => x.SqueezeTheoremAxiom(Node.Make("0"),
					Node.Make("{x}/{2}")));
		}

		/// <summary>
		/// Adds a <see cref="Node"/>, given as text, to the dictionary.
		/// </summary>
		/// <param name="node"><see cref="Node"/> input.</param>
		/// <param name="matchRules"><see cref="MatchRule"/> parameters.</param>
		public void Add(string node, params MatchRule[] matchRules)
		{
			// Parses the text with Node.Make and delegates, so text and node patterns build
			// identical trie paths.
			Add(Node.Make(node), matchRules);
		}
		
		public void Add(Node node, params MatchRule[] matchRules)
		{
			// Without an action, the identity x => x is stored as the action.
			Add<Node>(node, x => x, matchRules);
		}
		
		public void Add<T>(string node, Func<T, Node> action,
			params MatchRule[] matchRules) where T : Node
		{
			Add(Node.Make(node), action, matchRules);
		}

		public void Add<T>(Node node, Func<T, Node> action,
			params MatchRule[] matchRules) where T : Node
		{
			// Factor nodes of the pattern, in pre-order, the same order in which GetMatchNode
			// collects nodes from an input.
			FactorCollection factors = new FactorCollection();
			MatchDictionaryNode currentMdn = root;
			// Every pattern node, in the order MatchChildren gives, moves one trie level down, so
			// a pattern with k nodes ends k levels below root.
			foreach (var n in PreOrder(node))
			{
				if (n is Factor)
				{
					factors.Add(n);
				}

				// A node's trie key is its runtime type unless some rule's MakeType returns a type
				// for it; only the first such rule counts.
				Type type = n.GetType();
				foreach (MatchRule mr in _defaultMatchRules.Concat(matchRules))
				{
					Type tempType = mr.MakeType(n);
					if (tempType != null)
					{
						type = tempType;
						break;
					}
				}

				currentMdn = currentMdn.Add(type);
			}

			// Marks the last trie node reached as an end, with the pattern's factors, the combined
			// default-then-entry rule list and the action.
			currentMdn.SetEnd(
				factors,
				_defaultMatchRules.Concat(matchRules).ToList(), action);
		}

		public virtual bool Contains(Node node, Node input = null)
		{
			// True once any match yields at least one action; Any stops the lazy enumeration at
			// the first one.
			return GetAllActions(node, input).Any();
		}
		/// <summary>
		/// Returns every <see cref="MatchDictionaryNode"/> within the trie
		/// that matches <paramref name="node"/>, together with the factors
		/// collected on the way there.
		/// </summary>
		/// <param name="node">The node to match.</param>
		/// <param name="mdn">The trie node to start from; the root if null.</param>
		/// <param name="nodeList">The factors collected so far.</param>
		/// <returns>The matched trie nodes with their factors.</returns>
		protected virtual IEnumerable<Tuple<FactorCollection, 
			MatchDictionaryNode>> GetMatchNode(Node node, 
			MatchDictionaryNode mdn = null, 
			FactorCollection nodeList = null)
		{
			// Top-level calls start at root with an empty capture list; recursive calls pass both.
			if (mdn == null) { mdn = root; }

			if (nodeList == null) { nodeList = new FactorCollection(); }

			Type type = node.GetType();
			MatchDictionaryNode newMdn;
			// Exact-type branch: the input node is consumed here, and any children are matched one
			// by one below this trie node.
			if (mdn.TryGetValue(type, out newMdn))
			{
				// Copied so this branch's captures do not leak into the ancestor-type branches
				// below or into sibling options, which share nodeList.
				FactorCollection newNodeList = new FactorCollection(nodeList);
				if (node is Factor) { newNodeList.Add(node); }

				// A leaf ends the walk for this subtree; the caller continues with the next
				// sibling from newMdn.
				if (!node.Children().Any())
				{
					yield return new Tuple<FactorCollection,
						MatchDictionaryNode>(newNodeList, newMdn);
				}
				else
				{
					// Uses MatchChildren, so an Integration is matched as argument then variable,
					// mirroring PreOrder in Add.
					foreach (var match in GetMatchNodeChildren(
						MatchChildren(node).ToList(), newMdn, newNodeList))
					{
						yield return match;
					}
				}
			}

			// Ancestor-type branch: for each base class of the node's type, up to and including
			// Node, a trie entry keyed by that class matches the whole subtree at once. The node
			// is captured whether or not it is a Factor, and both branches can yield for the same
			// node.
			Type curType = type.BaseType;
			FactorCollection retList = new FactorCollection(nodeList) { node };
			// Stops at the first base class outside the Node hierarchy, such as object.
			while (curType != null && typeof(Node).IsAssignableFrom(curType))
			{
				if (mdn.TryGetValue(curType, out newMdn))
				{
					yield return
						new Tuple<FactorCollection, MatchDictionaryNode>(
							retList, newMdn);
				}
				curType = curType.BaseType;
			}
		}

		private IEnumerable<Tuple<FactorCollection, MatchDictionaryNode>> 
			GetMatchNodeChildren(
			List<Node> children, MatchDictionaryNode mdn,
			FactorCollection nodeList, int pos = 0)
		{
			// Passes the trie node and captures from one child to the next, so the results are
			// every combination that matches all children in order. An empty list would throw on
			// children[0]; GetMatchNode reaches here only after Children() was found non-empty.
			foreach (var tup in GetMatchNode(children[pos], mdn, nodeList))
			{
				if (pos < children.Count - 1)
				{
					foreach (var m in 
							 GetMatchNodeChildren(
								 children, tup.Item2,
								 tup.Item1, pos + 1))
					{
						yield return m;
					}
				}
				else
				{
					yield return tup;
				}
			}
		}

		protected virtual IEnumerable<Tuple<FactorCollection, MatchAction>>
			GetAllActions(Node node, Node input)
		{
			// Each matched end node produces its actions from the captured nodes and input, and
			// all results are flattened into one lazy sequence.
			return GetMatchNode(node).SelectMany
				(x => x.Item2.GetAllActions(x.Item1, input));
		}

		public virtual IEnumerable<Node> ApplyAll(Node node, Node input = null)
		{
			// Each action is applied to the whole input node with that match's captures. The
			// sequence is lazy, so a caller taking First, as MakeDiffSquareComplete does, runs
			// only one action.
			return GetAllActions(node, input)
				.Select(x => x.Item2.Apply(node, x.Item1, input));
		}
		
		/// <summary>
		/// Returns the proper children that this node should look at when
		/// matching. An integration matches its argument and the variable
		/// of integration; every other node matches its children.
		/// </summary>
		/// <param name="node">
		/// The node in which we want to examine the children.
		/// </param>
		/// <returns>
		/// Returns the relevant children of <paramref name="node"/>.
		/// </returns>
		public static IEnumerable<Node> MatchChildren(Node node)
		{
			// This is the only special case; PreOrder uses the same list, so insertion and lookup
			// visit nodes in the same order.
			if (node is Integration intNode)
			{
				return new List<Node>() {intNode.Arg, intNode.WithRespectTo};
			}
			else
			{
				return node.Children();
			}
		}
		/// <summary>
		/// Yields a node before its descendants, depth first and left to right over MatchChildren;
		/// Add relies on this order matching the recursion in GetMatchNode.
		/// </summary>
		public static IEnumerable<Node> PreOrder(Node node)
		{
			yield return node;
			foreach (Node child in MatchChildren(node))
			{
				foreach (Node newChild in PreOrder(child))
				{
					yield return newChild;
				}
			}
		}

		#region HelperFunctions

		private static RationalNumber GetASqrForDiffSquraeComplete(
			RationalNumber p, RationalNumber q, RationalNumber r)
		{
			// Only a negative x² coefficient can complete here; every other case returns null.
			// With r = -a² and b = -q/(2a), p + qx + rx² equals (p + b²) - (ax + b)².
			if (r.IsNegative())
			{
				RationalNumber a = r.NegateRational().Sqrt();
				if (a.IsInteger())
				{
					// a is a nonzero integer here because r is negative, so the division is
					// defined; b must also be an integer.
					RationalNumber b = new RationalNumber(-q.Value/(2*a.Value));
					if (b.IsInteger())
					{
						// Returns p + b², the value that must be a perfect square. Trace: p = 3, q
						// = 2, r = -1 gives a = 1, b = -1 and result 4.
						return new RationalNumber(p.Value + b.Value*b.Value);
					}
				}
			}

			return null;
		}

		private static bool IsExpSameBaseAsLog(Constant c, Node n)
		{
			// False for any n that is not a Log; otherwise compares the log's base with c.
			return (n as Log)?.Base.Equals(c) ?? false;
		}
		private static bool IsDiffSquareComplete(
			RationalNumber p, RationalNumber q, RationalNumber r)
		{
			RationalNumber a = GetASqrForDiffSquraeComplete(p, q, r);
			// Accepts when completion succeeds and p + b² has an integer square root. Trace: p = 3
			// gives 4 with root 2, accepted; p = 2 with the same q and r gives 3, rejected.
			return a != null && a.Sqrt().IsInteger();
		}
		private static Addition MakeDiffSquareComplete(Addition n)
		{
			// Reads p, q and r from the shape ((p + q·x) + r·x²) that the "p+qx+rx^2" entry
			// matched; any other shape throws InvalidCastException. The entry's rule checks
			// IsDiffSquareComplete for the same p, q and r, so a is expected to be non-null.
			RationalNumber p = (RationalNumber)((Addition)n.LeftChild).LeftChild;
			RationalNumber q = (RationalNumber)((Multiplication)
				((Addition)n.LeftChild).RightChild).LeftChild;
			RationalNumber r = (RationalNumber)((Multiplication)n.RightChild).LeftChild;
			RationalNumber a = GetASqrForDiffSquraeComplete(p, q, r);
			// Holds b² = (p + b²) - p; trace: 4 - 3 = 1.
			RationalNumber aSqr = new RationalNumber(a.Value - p.Value);
			// p is rewritten by RewriteAsSum with -b², which is -1 in the trace.
			Addition rewritten = (Addition)n.Apply<RationalNumber>(p,
				x => x.RewriteAsSum(aSqr.NegateRational()));
			// Each cast assumes the previous step kept the expected Addition or Multiplication
			// shape. The steps reassociate right twice, regroup the right part to the left, factor
			// out its negative and factor that inner sum as a perfect square.
			Addition newNode = (Addition)rewritten.AssociateRight();
			newNode = (Addition)newNode.AssociateRight();
			newNode = (Addition)newNode.Apply<Addition>((Addition)newNode.RightChild,
				x => x.AssociateLeft());
			newNode = (Addition)newNode.Apply<Addition>((Addition)newNode.RightChild,
				x => x.FactorOutNegative());
			newNode = (Addition)newNode.Apply<Addition>(
				(Addition)((Multiplication) newNode.RightChild).RightChild,
				x => x.FactorByPerfectSquare());
			// The regrouping steps are passed through SkipIntermediateSteps with rewritten. The
			// first DifferenceOfSquares result is returned, and First throws if none matches.
			newNode = (Addition)newNode.SkipIntermediateSteps(rewritten);
			return (Addition)DifferenceOfSquares.ApplyAll(newNode).First();
		}
		#endregion
	}
}
