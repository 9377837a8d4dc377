/*
 * Models division of two expression-tree nodes and holds the rewrite rules a step-by-step solver
 * applies to quotients, along with their text, LaTeX, MathML and pattern-matching forms. Rules
 * build new nodes for their results and record how they got there through SkipIntermediateSteps or
 * MakeMoreDetail with an Explanation and a difficulty, so each result carries its own shown steps.
 * Most rules signal that they do not apply by returning an error node rather than throwing, so
 * callers chain attempts and stop at the first non-error result. SimplifyStepInternal runs that
 * chain in a fixed priority order, and SimplifyStep wraps it with a per-instance record of options
 * that already failed. Small rewrites such as SeparateFractions, Cancel and FactorNumeratorLeft
 * are the pieces the larger rules are built from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2.Parser;
using Solver.Solver2.Operators.UnaryOperators;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.Factors;
using Solver.Solver2.Explanations;

namespace Solver2.Operators.BinaryOperators {
	// The left operand is referred to as the numerator; the right operand as the denominator.
	class Fraction : BinaryOperation {
		/// <summary>
		/// Pattern a+bi for a complex denominator. MakeDenominatorReal matches the denominator
		/// against it with rules that bind a and b to rational numbers, forbid b = 0 and make a
		/// optional, so both 3+4i and 4i can match.
		/// </summary>
		internal static readonly Addition ComplexNumberRule = (Addition)Node.Make("a+bi");

		/// <summary>
		/// Each pattern below is parsed once, when the type is first used, and handed to Transform
		/// by one of the Transform methods further down; the braces group numerator and
		/// denominator, the same syntax ToString writes. In every call the fraction-shaped pattern
		/// is the first argument and the single trig function the second, so the pairs named Goal
		/// and Start are passed goal first, in step with the others.
		/// </summary>
		readonly static Node OneOverSec          = Node.Make ("{1}/{sec(x)}");
		readonly static Node Cosx                = Node.Make ("cos(x)");
		readonly static Node OneOverCsc          = Node.Make ("{1}/{csc(x)}");
		readonly static Node Sinx                = Node.Make ("sin(x)");
		readonly static Node SinOverTan          = Node.Make ("{sin(x)}/{tan(x)}");
		readonly static Node CosOverCot          = Node.Make ("{cos(x)}/{cot(x)}");
		/// <summary>
		/// tan(2x) = 2tan(x)/(1 − tan(x)²), the tangent double-angle identity.
		/// </summary>
		readonly static Node TwoTanOverOneMinusTanSqr	= Node.Make ("{2tan(x)}/{1-tan(x)^2}");
		readonly static Node TanTwo    				= Node.Make ("tan(2x)");
		/// <summary>
		/// tan(3x) = (3tan(x) − tan(x)³)/(1 − 3tan(x)²), the tangent triple-angle identity.
		/// </summary>
		readonly static Node TanTripleAnlgeGoal		= Node.Make ("{3tan(x)-tan(x)^3}/{1-3tan(x)^2}");
		readonly static Node TanTripleAnlgeStart	= Node.Make ("tan(3x)");

		/// <summary>
		/// csc(3x) = csc(x)/(2cos(2x) + 1), which follows from sin(3x) = sin(x)(2cos(2x) + 1).
		/// </summary>
		readonly static Node CscTripleAnlgeGoal    = Node.Make ("{csc(x)}/{2cos(2x) + 1}");
		readonly static Node CscTripleAnlgeStart   = Node.Make ("csc(3x)");

		/// <summary>
		/// sec(2x) = 1/(cos(x)² − sin(x)²), since cos(2x) = cos(x)² − sin(x)².
		/// </summary>
		readonly static Node OneOverCosSquareMinueSinSquare		= Node.Make ("{1}/{cos(x)^2-sin(x)^2}");
		readonly static Node SecDoubleAngle 					= Node.Make ("sec(2x)");

		/// <summary>
		/// sec(3x) = sec(x)/(2cos(2x) − 1), which follows from cos(3x) = cos(x)(2cos(2x) − 1).
		/// </summary>
		readonly static Node SecOverTwoCosDoubleAngleMinusOne	= Node.Make ("{sec(x)}/{2cos(2x)-1}");
		readonly static Node SecTripleAngle						= Node.Make ("sec(3x)");

		/// <summary>
		/// cot(2x) = (cot(x) − tan(x))/2.
		/// </summary>
		readonly static Node CotDoubleAnlgeGoal		= Node.Make ("{cot(x)-tan(x)}/{2}");
		readonly static Node CotDoubleAnlgeStart    = Node.Make ("cot(2x)");

		/// <summary>
		/// cot(3x) = cos(3x)/sin(3x); dividing the two factorizations noted above gives (2cos(2x) −
		/// 1)cot(x)/(2cos(2x) + 1).
		/// </summary>
		readonly static Node CotTripleAnlgeGoal		= Node.Make ("{(2cos(2x)-1)cot(x)}/{2cos(2x)+1}");
		readonly static Node CotTripleAnlgeStart    = Node.Make ("cot(3x)");

		/// <summary>
		/// Whether the numerator or denominator is drawn inside explicit parentheses. Both flags
		/// take part in Equals and GetHashCode, so a fraction with a flag set is not equal to the
		/// same fraction without it; that is what lets RemoveOuterParentheses count as a
		/// simplification step. Every output format reads them.
		/// </summary>
		internal readonly bool NumeratorParen;
		internal readonly bool DenominatorParen;

		/// <summary>
		/// Numerator and Denominator are plain aliases for the binary children, so rewrites written
		/// with either naming touch the same nodes.
		/// </summary>
		internal Node Numerator { get { return LeftChild; } }
		internal Node Denominator { get { return RightChild; } }
		/// <summary>
		/// x/1 = x and 0/x = 0: the base class reaches these through GetRightIdentity and
		/// GetLeftAnnihilator, and ApplyRightIdentity and ApplyLeftAnnihilator below rely on them.
		/// </summary>
		internal static Node RightIdentity { get { return RationalNumber.One; } }
		internal static Node LeftAnnihilator { get { return RationalNumber.Zero; } }

		/// <summary>
		/// Builds a quotient node; stepParent and explanation link it into the shown solution path.
		/// A denominator equal to the literal zero marks the node Undefined with an explanation,
		/// but the node is still built, so callers must read Status. A denominator that only
		/// simplifies to zero, such as 1−1, is not equal to zero here and is the case
		/// CheckIfUndefined looks for.
		/// </summary>
		internal Fraction (Node numerator, Node denominator, 
			bool numeratorParen = false, bool denominatorParen = false, Node stepParent = null,
			Explanation explanation = null)
			: base (numerator, denominator, stepParent, explanation) {

			if (denominator.Equals (RationalNumber.Zero)) {
				Status = StatusEnum.Undefined;
				UndefinedExplanation = new Explanation ("The expression contains a division by #0#. The expression is undefined.");
			}

			FixSyntax (numerator, denominator, ref numeratorParen, ref denominatorParen);
			NumeratorParen = numeratorParen;
			DenominatorParen = denominatorParen;
		}

		static void FixSyntax (Node numerator, Node denominator, ref bool numeratorParen, ref bool denominatorParen) {
		}

		/// <summary>
		/// Returns this same instance when the flag already has the requested value, so callers can
		/// test for "no change" by reference, as RemoveOuterParentheses and SimplifyStepInternal
		/// do.
		/// </summary>
		internal Fraction SetNumeratorParen (bool numeratorParen) {
			if (NumeratorParen == numeratorParen) {
				return this;
			}
			// The rebuilt fraction has no step parent; the check below trips only if construction
			// did not keep the requested flag, and then an error fraction is returned.
			Fraction replace = new Fraction (Numerator, Denominator, numeratorParen, DenominatorParen);
			if (replace.NumeratorParen != numeratorParen) {
				return MakeError (new Solver.Solver2.Explanations.Explanation("Could not set numeratorParen to {0} on node {1}", numeratorParen, this));
			}
			// The rebuilt node is linked back to this one as a single explained step, so the
			// parentheses change appears in the solution path.
			return (Fraction)replace.SkipIntermediateSteps(this, new Explanation("Remove the parentheses in the numerator."), DifficultyMap.RemoveParentheses);
		}

		internal Fraction SetDenominatorParen (bool denominatorParen) {
			if (DenominatorParen == denominatorParen) {
				return this;
			}
			Fraction replace = new Fraction (Numerator, Denominator, NumeratorParen, denominatorParen);
			// Equal values returned early, so DenominatorParen being true here means the call asks
			// to remove the parentheses; that removal is refused while the denominator is
			// negative, so a form like 3/(−2) keeps them.
			if (DenominatorParen && replace.Denominator.IsNegative()) {
				return MakeError (new Solver.Solver2.Explanations.Explanation("Could not set denominatorParen to {0} on node {1}", denominatorParen, this));
			}
			if (replace.DenominatorParen != denominatorParen) {
				return MakeError (new Solver.Solver2.Explanations.Explanation("Could not set denominatorParen to {0} on node {1}", denominatorParen, this));
			}

			return (Fraction)replace.SkipIntermediateSteps(this, new Explanation("Remove the parentheses in the denominator."), DifficultyMap.RemoveParentheses);
		}

		/// <summary>
		/// Adds the type and both parentheses flags to the base hash, matching Equals, which also
		/// compares those flags.
		/// </summary>
		public override int GetHashCode () {
			return MakeHash (typeof (Fraction), base.GetHashCode (), NumeratorParen, DenominatorParen);
		}

		/// <summary>
		/// The base comparison runs first; only when it passes are the parentheses flags compared,
		/// so two fractions with equal children but different flags are unequal.
		/// </summary>
		public override bool Equals (object obj) {
			if (!base.Equals (obj)) {
				return false;
			}
			Fraction other = obj as Fraction;
			if (other != null) {
				return NumeratorParen.Equals (other.NumeratorParen) && DenominatorParen.Equals (other.DenominatorParen);
			}
			return false;
		}

		internal override bool GetLeftChildParen() { return NumeratorParen; }
		internal override bool GetRightChildParen() { return DenominatorParen; }

		internal override Node GetRightIdentity() { return RightIdentity; }
		internal override Node GetLeftAnnihilator() { return LeftAnnihilator; }

		/// <summary>
		/// A retraction undoes this operation with one operand held fixed. With the numerator
		/// fixed, no operation here recovers the denominator, so an error is returned.
		/// </summary>
		internal override BinaryOperation GetRetractionFixLeft() {
			return MakeError (new Solver.Solver2.Explanations.Explanation("Fraction with a fixed left operand does not have a retraction."));
		}

		/// <summary>
		/// With the denominator d fixed, multiplying by d undoes the division: for a/d the result
		/// is d·(a/d), which equals a.
		/// </summary>
		internal override BinaryOperation GetRetractionFixRight() {
			return new Multiplication (RightChild, this, true, true);
		}

		/// <summary>
		/// Deep-copies both children, keeps the parentheses flags and explanation, and sets this
		/// node as the copy's step parent. The failed simplify options are copied into a new
		/// HashSet, so failures recorded later on the clone do not change this node's record, and
		/// the reverse.
		/// </summary>
		internal override Node Clone () {
			return new Fraction (LeftChild.Clone (), RightChild.Clone (), NumeratorParen, DenominatorParen, this, Explanation){failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts.ToList())}
				;
		}

		/// <summary>
		/// Assuming that the left child is numeric, e.g., 3 / 4, resolve to a single value, e.g., 0.75.
		/// This may lead to a loss of information. E.g., 2 / 3 evaluates to 0.666..., and as a result
		/// the exact result cannot be expressed except by 2 / 3.  In general, use of this function should
		/// be conditioned on one being able to express the exact value when using a rational number
		/// (same, but different representation), or when using a numerical result to state that the result
		/// was approximated.
		/// </summary>
		internal override RationalNumber EvaluateRationals () {
			// Numerator and denominator as rational numbers, or null when a child is some other
			// kind of node.
			RationalNumber leftAsRN = LeftChild as RationalNumber;
			RationalNumber rightAsRN = RightChild as RationalNumber;
			// When the numerator is a named constant and the denominator already has decimal
			// digits, the constant is swapped for its double approximation and the whole
			// evaluation restarts, so π/0.5 becomes 3.14159…/0.5 and then about 6.2832. A NaN
			// approximation skips the swap. The double-to-decimal cast keeps at most 15
			// significant digits, and an infinite approximation makes it throw OverflowException.
			if (LeftChild is Constant && rightAsRN != null && rightAsRN.DecimalDigits > 0) {
				double rightTimesFrac = ((Constant)LeftChild).MakeDoubleApproximation ();
				if (!Double.IsNaN (rightTimesFrac)) {
					return ((Fraction)ReplaceLeft(new RationalNumber ((decimal)rightTimesFrac), false).
						SkipIntermediateSteps(this, new Explanation("Replace with decimal approximation.")))
						.EvaluateRationals();
				}
			}
			// The mirror case: a constant denominator under a decimal numerator, as in 0.5/π, is
			// replaced by its approximation before dividing.
			if (RightChild is Constant && leftAsRN != null && leftAsRN.DecimalDigits > 0) {
				double rightFrac = ((Constant)RightChild).MakeDoubleApproximation ();
				if (!Double.IsNaN (rightFrac)) {
					return ((Fraction)ReplaceRight(new RationalNumber ((decimal)rightFrac), false).
						SkipIntermediateSteps(this, new Explanation("Replace with decimal approximation.")))
						.EvaluateRationals();
				}
			}

			// Past the constant swaps, both children must be rational numbers and the denominator
			// nonzero; each failure returns an error rational naming the part that could not be
			// evaluated.
			if (leftAsRN == null) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Division of rationals cannot evaluate {0}.", LeftChild));
			} else if (rightAsRN == null) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Division of rationals cannot evaluate {0}.", RightChild));
			} else if (rightAsRN.Value.Equals (RationalNumber.Zero.Value)) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Division by zero is not defined."));
			}

			// decimal.Divide rounds to decimal precision, so 3/4 gives exactly 0.75 while 2/3
			// gives 0.6666666666666666666666666667; PerformRationalDivision is the checked wrapper
			// that refuses such inexact results for integer inputs.
			RationalNumber retval = new RationalNumber (decimal.Divide (leftAsRN.Value, rightAsRN.Value));
			Explanation expl = new Solver.Solver2.Explanations.Explanation("Divide {0} by {1} to get {2}.", leftAsRN, rightAsRN, retval);
			return (RationalNumber) retval.SkipIntermediateSteps(this, expl, DifficultyMap.DivideRationals);
		}

		/// <summary>
		/// Used by base operations that rebuild a node from new children; the result has both
		/// parentheses flags false and no step parent or explanation, whatever this node had.
		/// </summary>
		internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn) {
			return new Fraction (lhn, rhn);
		}

		/// <summary>
		/// (a+b)/c becomes a/c + b/c by distributing the denominator over the numerator's sum
		/// through _DistributeRight. A numerator that is not an Addition gives an error, which
		/// DistributeLeftOrRight and SimplifyStepInternal treat as "rule does not apply".
		/// </summary>
		internal Addition DistributeDenominator () {
			if (!(LeftChild is Addition)) {
				return Addition.MakeError (new Solver.Solver2.Explanations.Explanation("Fractions only distribute over addition."));
			}

			return (Addition)((Addition)_DistributeRight ())
				.SkipIntermediateSteps (this, new Explanation ("Split the fraction {0} into two fractions.", this));
		}

		/// <summary>
		/// The error result is a fraction of two placeholder variables with Error set and the
		/// reason as its explanation; its denominator is not zero, so it is not also marked
		/// Undefined.
		/// </summary>
		internal static Fraction MakeError (Solver.Solver2.Explanations.Explanation expl) {
			return new Fraction (new Variable ("error"), new Variable ("error")) { Explanation = expl, Error = true };
		}

		/// <summary>
		/// a/b becomes a·b^−1 with this fraction as step parent and a "Rewrite … as …" explanation;
		/// FactorNumeratorLeft and MoveNegativeOneFromDenominator start from this form.
		/// </summary>
		internal Multiplication ToMultiplication () {
			Node left = Numerator;
			Node right = new Exponentiation (Denominator, RationalNumber.NegativeOne);
			Multiplication retval = new Multiplication (left, right, stepParent: this);

			retval.Explanation = new Solver.Solver2.Explanations.Explanation("Rewrite {0} as {1}.", this, retval);
			return retval;
		}

		/// <summary>
		/// 1/b becomes b and any other a/b becomes b/a. The swap goes through the constructor, so
		/// 0/b turns into b/0 and the new node is marked Undefined.
		/// </summary>
		internal override Node GetReciprocal () {
			if (Numerator.Equals (RationalNumber.One)) {
				return Denominator;
			} else {
				return new Fraction (Denominator, Numerator);
			}
		}

		/// <summary>
		/// Only 1/(c/d) is flipped: the inner fraction's reciprocal is returned, so 1/(2/3) gives
		/// 3/2 and 1/(1/x) gives x. Any other shape returns an error fraction.
		/// </summary>
		internal Node FlipFraction () {
			if (Numerator.Equals (RationalNumber.One) && Denominator is Fraction) {
				return Denominator.GetReciprocal ().SkipIntermediateSteps (this, new Explanation ("Flip the fraction {0}.", Denominator));
			} else {
				return MakeError (new Solver.Solver2.Explanations.Explanation("Fraction {0} can't be flipped.", this));
			}
		}

		/// <summary>
		/// (a·b)/(c·d) becomes (a/c)·(b/d), pairing the top-level left factors and the top-level
		/// right factors. Both children must be Multiplication nodes, so callers such as Cancel and
		/// CancelTrigRatios first move the factor they want paired into position.
		/// impliedMultiplication is passed on to the new product.
		/// </summary>
		internal Multiplication SeparateFractions (bool impliedMultiplication = true) {
			Multiplication leftChildMult = Numerator as Multiplication;
			if (leftChildMult == null) {
				return Multiplication.MakeError (new Solver.Solver2.Explanations.Explanation("Numerator must be a multiplication."));
			}
			Multiplication rightChildMult = Denominator as Multiplication;
			if (rightChildMult == null) {
				return Multiplication.MakeError (new Solver.Solver2.Explanations.Explanation("Denominator must be a multiplication."));
			}

			Fraction newLeft = new Fraction (leftChildMult.LeftChild, rightChildMult.LeftChild);
			Fraction newRight = new Fraction (leftChildMult.RightChild, rightChildMult.RightChild);
			return new Multiplication (newLeft, newRight,
				impliedMultiplication,
				stepParent: this, 
				explanation: new Solver.Solver2.Explanations.Explanation("Separate fractions."));
		}

		/// <summary>
		/// Rewrites a/b as a·(1/b): ToMultiplication yields a·b^−1, a left multiplication identity
		/// is inserted before b^−1, and that inner product is turned back into a fraction. The
		/// intermediate forms are folded into one "Rewrite … as a product" step.
		/// </summary>
		internal Multiplication FactorNumeratorLeft () {
			Multiplication leftProduct = ToMultiplication ();
			Multiplication newRightChild = (Multiplication)leftProduct.ReplaceRight (leftProduct.RightChild.InsertMultiplicationLeftIdentity (), false);

			return (Multiplication)((Multiplication)newRightChild
				.ReplaceRight (((Multiplication)newRightChild.RightChild).ToFraction (), false))
				.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Rewrite {0} as a product.", this));
		}

		/// <summary>
		/// x/x becomes 1 when the two children are equal nodes. Before accepting, factorials are
		/// replaced with 1 and the denominator is simplified; if that gives 0, an error is returned
		/// instead of 1. Unequal children give an error.
		/// </summary>
		internal RationalNumber CancelNumeratorAndDenominator() {
			if (Numerator.Equals(Denominator)) {
				if (((Fraction)ApplyCompletely(new TypeToNode<Factorial>(x => RationalNumber.One), true)).Denominator.Simplify().Equals(RationalNumber.Zero)) {
					return RationalNumber.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot cancel numerator and denominator since denominator simplifies to 0."));
				}
				return RationalNumber.One;
			} else {
				return RationalNumber.MakeError("Cannot cancel numerator and denominator when they do not equal each other.");
			}
		}

		/// <summary>
		/// √a/√b is rewritten as one radical through _FactorLeft; both children must be Radical
		/// nodes. On success the result gets a "Rewrite … as …" explanation; on failure its
		/// explanation is carried into a Radical error.
		/// </summary>
		internal Radical FactorLeft () {
			if (!(LeftChild is Radical) || !(RightChild is Radical)) {
				return Radical.MakeError (new Solver.Solver2.Explanations.Explanation("Only radical factors left out of multiplication."));
			}
			BinaryOperation retval = _FactorLeft () as BinaryOperation;
			if (!retval.Error) {
				retval.Explanation = new Solver.Solver2.Explanations.Explanation("Rewrite {0} as {1}.", this, retval);
				return (Radical)retval;
			} else {
				return Radical.MakeError (retval.Explanation);
			}
		}

		/// <summary>
		/// a^n/b^n is rewritten as (a/b)^n through _FactorRight when both children are powers;
		/// otherwise, or when _FactorRight fails, an Exponentiation error is returned with the
		/// reason carried over.
		/// </summary>
		internal Exponentiation FactorRight () {
			if (!(LeftChild is Exponentiation) || !(RightChild is Exponentiation)) {
				return Exponentiation.MakeError (new Solver.Solver2.Explanations.Explanation("Only exponentiation factors left out of multiplication."));
			}
			BinaryOperation retval = _FactorRight () as BinaryOperation;
			if (!retval.Error) {
				retval.Explanation = new Solver.Solver2.Explanations.Explanation("Rewrite {0} as {1}.", this, retval);
				return (Exponentiation)retval;
			} else {
				return Exponentiation.MakeError (retval.Explanation);
			}
		}

		/// <summary>
		/// The answer is read from the result's error flag: a non-error result is the fraction
		/// found to be undefined, while an error carrying the message that the fraction is defined
		/// means it is not undefined. A node already marked Undefined is returned at once.
		/// </summary>
		internal Fraction CheckIfUndefined () {
			if (Status == StatusEnum.Undefined) {
				return this;
			}

			// Factorials become 1 so they are not evaluated, then only the denominator is
			// simplified repeatedly with default options, and the Status of the rebuilt fraction
			// decides the answer.
			Node numLCDFactored = ApplyCompletely (new TypeToNode<Factorial>(x => RationalNumber.One), true);
			SimplifyOptions so = new SimplifyOptions ();
			Fraction multipliedOut = (Fraction)numLCDFactored.Apply (Denominator, x => x.SimplifyRepeatedly (so));
			if (multipliedOut.Status == StatusEnum.Undefined) {
				return multipliedOut;
			}

			return MakeError ("Fraction is defined.");
		}

		/// <summary>
		/// Factors a given factor out of the fraction as a product. First strategy: take it from
		/// the numerator alone, so for 2x/y and factor x the numerator becomes x·2, the denominator
		/// 1·y, SeparateFractions gives (x/1)·(2/y), and dropping /1 yields x·(2/y). If the
		/// numerator cannot supply it and the factor is itself a fraction p/q, p is factored from
		/// the numerator and q from the denominator. Otherwise the base class handles it.
		/// </summary>
		internal override Multiplication FactorOut (Node factor) {
			Multiplication numFactored = Numerator.FactorOut(factor);
			if (!numFactored.Error) {
				// The denominator gets its 1· before the numerator is replaced, so both children
				// are products when SeparateFractions pairs their left factors (the factor with 1)
				// and right factors (the rest with the denominator).
				Multiplication retval = ((Fraction)Apply(Denominator, x => x.InsertMultiplicationLeftIdentity()).Apply(Numerator, x => numFactored)).SeparateFractions ();
				retval = (Multiplication)retval.Apply ((Fraction)retval.LeftChild, x => x.ApplyRightIdentity ());
				retval.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Factor {0} out of {1}.", retval.LeftChild, this), DifficultyMap.FactorOut);
				return retval;
			} else {
				Fraction factorFraction = factor as Fraction;
				if (factorFraction != null) {
					Multiplication factorFromNum = Numerator.FactorOut (factorFraction.Numerator);
					Multiplication factorFromDenom = Denominator.FactorOut (factorFraction.Denominator);
					if (!factorFromNum.Error && !factorFromDenom.Error) {
						// For a factor p/q: numerator p·r and denominator q·s separate into
						// (p/q)·(r/s), and the right part is then tidied when it can be.
						Multiplication retval = ((Fraction)this.Apply (Numerator, x => factorFromNum).Apply (Denominator, x => factorFromDenom)).SeparateFractions ();
						Fraction retvalFraction = retval.RightChild as Fraction;
						if (retvalFraction != null && !retvalFraction.ApplyRightIdentity ().Error) {
							// if right child is 1...
							retval = (Multiplication)retval.Apply (retvalFraction, x => x.ApplyRightIdentity ());

						}
						retval.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Factor {0} out of {1}.", retval.LeftChild, this), DifficultyMap.FactorOut);
						return retval;
					}
				}

			}
			// Reached when neither strategy produced a non-error result.
			return base.FactorOut (factor);
		}

		/// <summary>
		/// Turns a basic ratio into one trig function: 1/sin → csc, cos/sin → cot, 1/cos → sec and
		/// sin/cos → tan, keeping the argument and the radians flag. The cot and tan cases also
		/// require both functions to share the same argument. Ratios of powers are handled further
		/// down, and any other shape returns a trig error.
		/// </summary>
		internal Node SinCosRatioToTrig () {
			Node retval = null;
			Sin sin = Denominator as Sin;
			if (sin != null) {
				if (Numerator.Equals (RationalNumber.One)) {
					retval = new Csc (sin.Arg, sin.UseRadians);
				}
				Cos cos = Numerator as Cos;
				if (cos != null && cos.Arg.Equals (sin.Arg)) {
					retval = new Cot (sin.Arg, sin.UseRadians);
				}
			}
			Cos coss = Denominator as Cos;
			if (coss != null) {
				if (Numerator.Equals (RationalNumber.One)) {
					retval = new Sec (coss.Arg, coss.UseRadians);
				}
				Sin sins = Numerator as Sin;
				if (sins != null && sins.Arg.Equals (coss.Arg)) {
					retval = new Tan (coss.Arg, coss.UseRadians);
				}
			}
			// A match among the non-power cases is returned straight away as one "Convert from …
			// to …" step, so the power cases below run only when none of them applied.
			if (retval != null) {
				return ((Trig)retval).SkipIntermediateSteps (
					this, new Solver.Solver2.Explanations.Explanation("Convert from {0} to {1}.", this, retval));
			}

			// Power forms: 1/sin(x)^n becomes csc(x)^n and 1/cos(x)^n becomes sec(x)^n; a power of
			// cos over a power of sin gives a cot power, and a power of sin over a power of cos a
			// tan power, when the arguments match.
			Exponentiation expo2 = Denominator as Exponentiation;
			if (expo2 != null) {
				Sin sin2 = expo2.Base as Sin;
				if (sin2 != null) {
					if (Numerator.Equals (RationalNumber.One)) {
						retval = new Exponentiation (new Csc (sin2.Arg, sin2.UseRadians), expo2.Exponent);
					}
					Exponentiation numaserator = Numerator as Exponentiation;
					if (numaserator != null) {
						Cos cos = numaserator.Base as Cos;
						if (cos != null && cos.Arg.Equals (sin2.Arg)) {
							retval = new Exponentiation (new Cot (sin2.Arg, sin2.UseRadians), expo2.Exponent);
						}
					}
				}
				Cos cos2 = expo2.Base as Cos;
				if (cos2 != null) {
					if (Numerator.Equals (RationalNumber.One)) {
						retval = new Exponentiation (new Sec (cos2.Arg, cos2.UseRadians), expo2.Exponent);
					}
					Exponentiation numerator = Numerator as Exponentiation;
					if (numerator != null) {
						Sin sins = numerator.Base as Sin;
						if (sins != null && sins.Arg.Equals (cos2.Arg)) {
							retval = new Exponentiation (new Tan (cos2.Arg, cos2.UseRadians), expo2.Exponent);
						}
					}
				}
			}
			if (retval != null) {
				return ((Exponentiation)retval).SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Convert from {0} to {1}.", this, retval));
			}

			return Trig.MakeError (new Solver.Solver2.Explanations.Explanation("Cannot convert {0} to a basic trig function."));
		}

		/// <summary>
		/// Sorts the terms inside numerator and denominator independently, without moving anything
		/// across the bar. A child is replaced only if its sorted form differs, and this same
		/// instance comes back when neither changed, so callers can test by reference; otherwise
		/// the reorder is one "Reorder terms" step.
		/// </summary>
		internal override Node GetSortedForm(bool descend = true, bool recurse = true) {
			Fraction replace = this;
			Node numSorted = Numerator.GetSortedForm(descend, recurse);
			if (!numSorted.Equals(Numerator)) {
				replace = (Fraction)replace.Apply(Numerator, x => numSorted);
			}
			Node denomSorted = Denominator.GetSortedForm(descend, recurse);
			if (!denomSorted.Equals(Denominator)) {
				replace = (Fraction)replace.Apply(Denominator, x => denomSorted);
			}
			if (replace == this) {
				return this;
			}
			return replace.SkipIntermediateSteps(this, new Explanation("Reorder terms."), DifficultyMap.Move);
		}

		/// <summary>
		/// Yields every way this fraction, used as a pattern, matches source, each with its
		/// bindings in the MatchObject and Steps holding the matched form. With matchPart set,
		/// subexpressions of source are searched as well and each hit's Steps is rebuilt into the
		/// enclosing expression. A child MatchObject is made from any one passed in, so this
		/// attempt records its bindings in its own object.
		/// </summary>
		internal override IEnumerable<MatchObject> Match (Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false) {
			mo = mo == null ? new MatchObject () : mo.MakeChild ();

			// Part matching against a non-fraction descends into each child; limitMatchPartDepth
			// stops this outer descent. When source is itself a fraction, the descent happens in
			// the loop below instead, once per fraction view.
			if (matchPart && !limitMatchPartDepth) {
				if (!(source is Fraction)) {
					foreach (Node child in source.Children()) {
						foreach (MatchObject next in Match(child, mo, true)) {
							// The local copy is what the lambda reads; the child match's Steps is
							// spliced back into source in place of that child.
							MatchObject capturedMatch = next;
							next.Steps = source.Apply(child, x => capturedMatch.Steps);
							yield return next;
						}
					}
				}
			}

			if (mo.IsOptional (Numerator)) {
				// It only makes sense to make the denominator optional. If the denominator is not present, then the
				// fraction evaluates to something else and is hence no longer relevant.
				throw new ArgumentException ("The numerator of a fraction can not be optional.");
			} else if (mo.IsOptional(Denominator)) {
				// If the denominator is present, all matches for the numerator will be found by iterating over just the numerator.
				foreach (MatchObject m in Numerator.Match (source, mo)) {
					yield return m;
				}
			}

			// MakeFraction lists the ways source can be seen as a fraction; for a Fraction it is
			// just the node itself, and for other node types it depends on their own MakeFraction.
			foreach (Fraction fractionTarget in source.MakeFraction()) {
				if (matchPart && (source is Fraction)) {
					foreach (Node child in fractionTarget.Children()) {
						foreach (MatchObject next in Match(child, mo, true, limitMatchPartDepth)) {
							MatchObject capturedMatch = next;
							next.Steps = fractionTarget.Apply(child, x => capturedMatch.Steps);
							yield return next;
						}
					}
				}

				// Numerator first, then the denominator inside each numerator match with moLeft as
				// parent, so bindings made in the numerator are in force while the denominator is
				// matched. Steps is updated after each side, so the final Steps and MatchNode hold
				// a fraction with both matched sides.
				foreach (MatchObject moLeft in Numerator.Match (fractionTarget.Numerator, mo)) {
					moLeft.Steps = fractionTarget.ReplaceLeft (moLeft.Steps, false);

					foreach (MatchObject moRight in Denominator.Match (fractionTarget.Denominator, moLeft)) {
						moRight.Steps = ((Fraction)moLeft.Steps).ReplaceRight (moRight.Steps, false);
						moRight.MatchNode = moRight.Steps;
						yield return moRight;
					}
				}
			}
		}

		/// <summary>
		/// A fraction is already in fraction form, so it is its own single view for Match.
		/// </summary>
		internal override IEnumerable<Fraction> MakeFraction() {
			yield return this;
		}

		/// <summary>
		/// Turns each child into a rational in turn, stopping at the first error, and rejects a
		/// denominator that becomes zero before dividing. For {1+1}/{4}, the numerator becomes 2,
		/// the denominator 4, and EvaluateRationals gives 0.5.
		/// </summary>
		internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null) {
			Fraction retval = this;
			RationalNumber result = retval.Numerator.MakeRationalNumber (so);
			if (result.Error) {
				return result;
			}
			retval = (Fraction)retval.ReplaceLeft ((Node)result);

			result = retval.Denominator.MakeRationalNumber (so);
			if (result.Error) {
				return result;
			}
			retval = (Fraction)retval.ReplaceRight ((Node)result);

			if (result.IsZero()) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Division by zero"));
			}

			return retval.EvaluateRationals ();
		}

		/// <summary>
		/// Plain double division: a zero denominator gives infinity or NaN rather than an error,
		/// and a NaN child gives NaN; the NaN checks elsewhere in this type treat NaN as "not
		/// numeric".
		/// </summary>
		internal override double MakeDoubleApproximation() {
			return Numerator.MakeDoubleApproximation () / Denominator.MakeDoubleApproximation ();
		}

		/// <summary>
		/// Writes an mfrac with numerator and denominator each in its own mrow; a side gets an
		/// mfenced wrapper only when its parentheses flag is set. depth is the number of spaces of
		/// indentation and grows by one for the children.
		/// </summary>
		internal override string ToMathMLUndecorated (CultureInfo ci, int depth) {
			string indent = new string (' ', depth);
			string leftStr = LeftChild.ToMathML (ci, depth + 1);
			if (NumeratorParen) {
				leftStr = indent + "<mfenced><mrow>\n" + leftStr + indent + "</mrow></mfenced>\n";
			}
			string rightStr = RightChild.ToMathML (ci, depth + 1);
			if (DenominatorParen) {
				rightStr = indent + "<mfenced><mrow>\n" + rightStr + indent + "</mrow></mfenced>\n";
			}
			return indent + "<mfrac>\n<mrow>\n" + leftStr + indent + "</mrow><mrow>\n" + rightStr + indent + "</mrow></mfrac>\n";
		}

		/// <summary>
		/// The numerator is marked with "+(" when it has several terms, a leading negative, an
		/// explicit parenthesis, or a power whose base is not a Factor. A leading "+" on the
		/// denominator is stripped; a denominator with a "*" is wrapped, as a "*" ends the fraction.
		/// </summary>
		public override string ToSolverFormatUndecorated() {
			// A numerator string judged to have more than one term, such as x+1, becomes "+(x+1)".
			// The "+" strip runs after wrapping, so it touches only an unwrapped denominator
			// string that starts with "+", turning "+3" into "3".
			string num = Numerator.ToSolverFormat();
			if (NumeratorParen || Numerator is Fraction || SolverParser.SovlerMoreThanOneTerm(num) ||
				Numerator.HasLeadingNegative() || (Numerator is Exponentiation && !(((Exponentiation)Numerator).Base is Factors.Factor))) {
				num = "+(" + num + ")";
			}
			string denom = Denominator.ToSolverFormat();
			if (DenominatorParen || Denominator is Fraction || SolverParser.SovlerMoreThanOneTerm(denom) || denom.Contains("*")) {
				denom = "(" + denom + ")";
			}

			if (denom.StartsWith("+")) {
				denom = denom.Substring(1, denom.Length - 1);
			}
			return num + "/" + denom;
		}

		/// <summary>
		/// The brace form {num}/{den} is the same syntax Node.Make parses in the static patterns
		/// above, with optional parentheses inside the braces.
		/// </summary>
		public override string ToString() {
			string leftStr = LeftChild.ToString();
			if (NumeratorParen) {
				leftStr = "(" + leftStr + ")";
			}
			string rightStr = RightChild.ToString();
			if (DenominatorParen) {
				rightStr = "(" + rightStr + ")";
			}
			return "{" + leftStr + "}/{" + rightStr + "}";
		}
		/// <summary>
		/// Both sides are wrapped in parentheses in every case, so a parentheses flag adds a second
		/// pair: a flagged numerator x over y renders as ((x))/(y).
		/// </summary>
		public override string ToAsciiMath() {
			string leftStr = LeftChild.ToAsciiMath();
			if (NumeratorParen) {
				leftStr = "(" + leftStr + ")";
			}
			string rightStr = RightChild.ToAsciiMath();
			if (DenominatorParen) {
				rightStr = "(" + rightStr + ")";
			}
			return "(" + leftStr + ")/(" + rightStr + ")";
		}

		/// <summary>
		/// Any child that is not a Factor is wrapped, so (x+1)/2 keeps its parentheses in plain
		/// text where no fraction bar groups it.
		/// </summary>
		public override string ToSeoText (SeoTextOptions options) {
			string leftStr = LeftChild.ToSeoText (options);
			if (NumeratorParen || !(Numerator is Factors.Factor)) {
				leftStr = "(" + leftStr + ")";
			}
			string rightStr = RightChild.ToSeoText (options);
			if (DenominatorParen || !(Denominator is Factors.Factor)) {
				rightStr = "(" + rightStr + ")";
			}
			return leftStr + "/" + rightStr;
		}

		/// <summary>
		/// \frac groups each side by itself, so \left( and \right) appear only when a parentheses
		/// flag asks for them.
		/// </summary>
		public override string ToLatex() {
			string leftStr = LeftChild.ToLatex();
			if (NumeratorParen) {
				leftStr = @"\left(" + leftStr + @"\right)";
			}
			string rightStr = RightChild.ToLatex();
			if (DenominatorParen) {
				rightStr = @"\left(" + rightStr + @"\right)";
			}
			return @"\frac{" + leftStr + "}{" + rightStr + "}";
		}

		/// <summary>
		/// Drops a rational or constant denominator to leave the variable part, so x/3 and x/π give
		/// x; infinity is excluded, so x/∞ stays as it is, and any other denominator keeps the
		/// fraction.
		/// </summary>
		internal override Node GetPolyWithoutCoefficient() {
			if (RightChild is RationalNumber || (RightChild is Constant && !(RightChild is Infinity))) {
				return LeftChild;
			}

			return this;
		}

		/// <summary>
		/// A fraction is left whole by Expand; distributing the denominator is done by
		/// DistributeDenominator and related rules instead.
		/// </summary>
		internal override Node Expand() {
			return this;
		}

		/// <summary>
		/// Attempt to perform a rational division. Succeeds when both children are rational numbers and
		/// when the evaluation of the expression as rational numbers does not lead to a loss of information.
		/// For example, 2 / 3 resolves to a RadionalNumber, but approximates 2/3 with 0.666666.. (and indeed
		/// cannot exactly express 2/3). In general, we only wish to represent information through DecimalNumbers
		/// that are integer-valued, e.g. 6 / 2 -> 3, but 7 / 2 -//> DecimalNumber (xDecimal), but rather DecimalNumber (3.5).
		/// Note that this function explicitly checks for loss in information. Use EvaluateRationals for an unchecked version.
		/// </summary>
		/// <returns>A new RationalNumber according to the value of Numerator / Denominator.</returns>
		internal RationalNumber PerformRationalDivision () {
			// Traces through the checks: 6/2 gives 3 because the result is an integer; 0.5/2 gives
			// 0.25 because an input already has decimal digits; 7/2 gives an error because both
			// inputs are integers and 3.5 is not, so the fraction stays 7/2.
			RationalNumber left = LeftChild as RationalNumber;
			if (left == null) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Cannot perform rational division with numerator of {0}.", Numerator));
			}

			RationalNumber right = RightChild as RationalNumber;
			if (right == null) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Cannot perform rational division with denominator of {0}.", Denominator));
			}

			RationalNumber retval = EvaluateRationals ();
			if (!retval.Error) {
				if (retval.IsInteger () || left.DecimalDigits > 0 || right.DecimalDigits > 0) {
					return retval;
				}
			}
			return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Could not divide {0} by {1} with rational division.", Numerator, Denominator));
		}

		/// <summary>
		/// Checks if there is a greater common factorial across the numerator and denominator
		/// and moves that out as to cancel it out. e.g. 12!5!/(10!6!) will move out 10! on both the numerator
		/// and denominator as to cancel them out: 12*11_5!/6!
		/// </summary>
		/// <returns>The fraction with factorials moved out and cancelled.</returns>
		internal Node PullOutFactorials () {
			// Using the summary's example, in 12!5!/(10!6!) the largest factorial with a rational
			// argument is 12! on top and 10! below; 12 > 10, so 12! is rewritten in terms of 10!
			// through RewriteFactorial, and the 10! factors can cancel in a later step. Both
			// children must be products or single factorials.
			if (!(LeftChild is Multiplication) && !(LeftChild is Factorial)) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Cannot cancel factorials with numerator of {0}.", Numerator));
			}

			if (!(RightChild is Multiplication) && !(RightChild is Factorial)) {
				return RationalNumber.MakeError (new Solver.Solver2.Explanations.Explanation("Cannot cancel factorials with denominator of {0}.", Denominator));
			}

			if (Numerator.Any(x => x is Factorial)) {
				// if has a factorial in the numerator
				if (Denominator.Any(x => x is Factorial)) {
					// if has a factorial in the denominator
					Node result = ApplyCompletely<Factorial>(x => x.SimplifyInsideFactorial());
					result = result.MakeMoreDetail (this, new Solver.Solver2.Explanations.Explanation("Simplify the factorials."));
					Fraction resultFraction = result as Fraction;
					// Factorials are gathered from the top-level factors of each side after
					// SimplifyInsideFactorial; a factorial nested deeper than a product factor is
					// not considered.
					IEnumerable<Node> factorialsInNumerator = (result as Fraction).Numerator.EnumerateOver<Multiplication> ().Where (x => x is Factorial);
					IEnumerable<Node> factorialsInDenominator = resultFraction.Denominator.EnumerateOver<Multiplication> ().Where (x => x is Factorial);
					// The search starts from 1! as a floor, so only factorials with a rational
					// argument above 1 can win; if either side has none, its value stays 1 and the
					// rule fails below.
					Factorial maximalNumFactorial = new Factorial (RationalNumber.One);
					RationalNumber numFactorArg = (RationalNumber)maximalNumFactorial.Arg;
					foreach (Node factorNumFactorial in factorialsInNumerator) {
						RationalNumber factorArg = ((Factorial)factorNumFactorial).Arg as RationalNumber;
						if (factorArg != null && factorArg.Value > numFactorArg.Value) {
							maximalNumFactorial = (Factorial)factorNumFactorial;
							numFactorArg = (RationalNumber)maximalNumFactorial.Arg;
						}
					}

					Factorial maximalDenomFactorial = new Factorial (RationalNumber.One);
					RationalNumber denomFactorArg = (RationalNumber)maximalDenomFactorial.Arg;
					foreach (Node factorNumFactorial in factorialsInDenominator) {
						RationalNumber factorArg = ((Factorial)factorNumFactorial).Arg as RationalNumber;
						if (factorArg != null && factorArg.Value > denomFactorArg.Value) {
							maximalDenomFactorial = (Factorial)factorNumFactorial;
							denomFactorArg = (RationalNumber)maximalDenomFactorial.Arg;
						}
					}

					// if greatest common factorial is not 1: e.g. not 5!3!/1
					if (!numFactorArg.Equals (RationalNumber.One) && !denomFactorArg.Equals (RationalNumber.One)) {

						// The side with the larger argument is rewritten down to the other side's
						// argument; with equal arguments the denominator's factorial is rewritten
						// to that same value.
						if (numFactorArg.Value > denomFactorArg.Value) {
							return result.Apply (maximalNumFactorial, x => x.RewriteFactorial (denomFactorArg));
						} else {
							return result.Apply (maximalDenomFactorial, x => x.RewriteFactorial (numFactorArg));
						}
					}
				}
			}
			return Node.MakeError (new Solver.Solver2.Explanations.Explanation("Could not pull out factorials.", Numerator, Denominator));
		}

		/// <summary>
		/// Returns the numerator for n/1 through _ApplyRightIdentity, labelled "Divide … by 1" with
		/// the multiply-by-ones difficulty; callers check the result's Error flag to see whether it
		/// applied.
		/// </summary>
		internal Node ApplyRightIdentity () {
			Node retval = _ApplyRightIdentity ();
			retval.Explanation = new Solver.Solver2.Explanations.Explanation("Divide {0} by {1} to get {0}.", Numerator, 1);
			retval.Difficulty = DifficultyMap.MultiplyByOnes;
			return retval;
		}

		/// <summary>
		/// 0/d becomes 0 through _ApplyLeftAnnihilator, labelled with the multiply-by-zero
		/// difficulty.
		/// </summary>
		internal Node ApplyLeftAnnihilator () {
			Node retval = _ApplyLeftAnnihilator ();
			retval.Explanation = new Solver.Solver2.Explanations.Explanation("Divide {0} by {1} to get {0}.", 0, Denominator);
			retval.Difficulty = DifficultyMap.MultiplyByZero;
			return retval;
		}

		/// <summary>
		/// Only the right identity x/1 applies to a fraction, since 1/x is not x, and on failure
		/// this fraction itself comes back rather than an error.
		/// </summary>
		internal override Node ApplyLeftOrRightIdentity () {
			Node retval = ApplyRightIdentity ();
			if (!retval.Error) {
				return retval;
			}
			return this;
		}

		/// <summary>
		/// Like DistributeDenominator, but only for an integer denominator: (x+2)/3 becomes x/3 +
		/// 2/3, while (x+2)/y and (x+2)/0.5 come back unchanged as this instance rather than as an
		/// error.
		/// </summary>
		internal Node DistributeIntegerDenominator () {
			if (!(LeftChild is Addition)) {
				return Addition.MakeError (new Solver.Solver2.Explanations.Explanation("Fractions only distribute over addition."));
			}
			RationalNumber den = Denominator as RationalNumber;
			if (den != null && den.IsInteger ()) {
				return ((Addition)_DistributeRight ())
					.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Split the fraction {0} into two fractions.", this));
			} else {
				return this;
			}
		}

		/// <summary>
		/// Unlike DistributeDenominator, a failure returns this fraction, so callers compare by
		/// reference to see whether anything happened.
		/// </summary>
		internal override Node DistributeLeftOrRight () {
			Node retval = DistributeDenominator ();
			if (!retval.Error) {
				return retval;
			}
			return this;
		}

		/// <summary>
		/// Divides every part of (a ± b)/c by a common divisor of a, b and c. If b is 0 the ± is
		/// dropped. If a is 0, only b and c take part. If the divisor found for (4 ± 2)/6 is 2, the
		/// parts become 2, 1 and 3, giving (2 ± 1)/3; had the new denominator been 1, just 2 ± 1
		/// would be returned.
		/// </summary>
		internal Node ReducePlusMinus () {
			PlusMinus numAsPlusMinus = Numerator as PlusMinus;
			if (numAsPlusMinus == null) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation("Numerator is not a plus minus operation."));
			}

			Explanation expl = new Solver.Solver2.Explanations.Explanation("Simplify {0}", this);

			if (numAsPlusMinus.RightChild.Equals (RationalNumber.Zero)) {
				return new Fraction (numAsPlusMinus.LeftChild, this.Denominator).SkipIntermediateSteps (this, expl);
			}

			bool leftIsZero = numAsPlusMinus.LeftChild.Equals (RationalNumber.Zero);
			List<Node> divisorCandidates;
			if (!leftIsZero) {
				divisorCandidates = new List<Node> { numAsPlusMinus.LeftChild, numAsPlusMinus.RightChild, this.Denominator };
			} else {
				divisorCandidates = new List<Node> { numAsPlusMinus.RightChild, this.Denominator };
			}

			Node gcd = Node.GetNiceCommonDivisor (divisorCandidates);
			// When the denominator leads with a negative and so does a, or a is zero, the divisor
			// is negated so both signs clear together: (−4 ± 2)/(−6) with divisor −2 gives (2 ±
			// 1)/3.
			if (this.Denominator.HasLeadingNegative () && (numAsPlusMinus.LeftChild.HasLeadingNegative () || leftIsZero)) {
				gcd = gcd.Negate ();
			}

			if (!gcd.Equals(RationalNumber.One)) {
				Node newTopLeft = leftIsZero ? RationalNumber.Zero : new Fraction (numAsPlusMinus.LeftChild, gcd).Simplify ();
				Node newTopRight = new Fraction (numAsPlusMinus.RightChild, gcd).Simplify ();
				// The ± absorbs the sign of b, so a negative quotient there is made positive.
				if (newTopRight.HasLeadingNegative ()) {
					newTopRight = newTopRight.Negate ();
				}
				Node newBottom = new Fraction (this.Denominator, gcd).Simplify ();
				if (!newBottom.Equals(RationalNumber.One)) {
					return new Fraction (new PlusMinus (newTopLeft, newTopRight, leftIsZero), newBottom).SkipIntermediateSteps (this, expl);
				} else {
					return new PlusMinus (newTopLeft, newTopRight, leftIsZero).SkipIntermediateSteps (this, expl);
				}
			} else {
				return this;
			}
		}

		/// <summary>
		/// For a over a mixed number: the mixed number becomes an improper fraction, then
		/// FactorFlippedDenominatorRight gives a times its reciprocal, so 3/(1 1/2) → 3/(3/2) →
		/// 3·(2/3). If the Apply result is not a Fraction, an error is returned.
		/// </summary>
		internal Multiplication MixedNumberFlippedDenominatorRight() {
			Fraction fracDenom = Apply(Denominator as MixedNumber, x => x.ConvertToImproperFraction()) as Fraction;
			if (fracDenom != null) {
				return fracDenom.FactorFlippedDenominatorRight();
			} else {
				return Multiplication.MakeError(new Solver.Solver2.Explanations.Explanation("Mixed Number not found"));
			}
		}

		/// <summary>
		/// a/(b/c) becomes a·(c/b): FactorNumeratorLeft gives a·(1/(b/c)), then FlipFraction is
		/// applied only to that right child, found by reference. For 3/(2/5) the result is 3·(5/2),
		/// shown as one "Multiply by the reciprocal" step.
		/// </summary>
		internal Multiplication FactorFlippedDenominatorRight() {
			Multiplication factoredResult = FactorNumeratorLeft();
			Multiplication unflipped = factoredResult;
			factoredResult = (Multiplication)factoredResult.ApplyRecursivelyWhen<Fraction>(x => x.FlipFraction(), (x) => x == unflipped.RightChild, true, false, false);
			return (Multiplication)factoredResult.SkipIntermediateSteps(this, new Explanation("Multiply by the reciprocal of the fraction to divide by {0}.", RightChild));
		}

		/// <summary>
		/// For a mixed-number numerator: it becomes an improper fraction and the result is a·(1/b),
		/// so (1 1/2)/4 → (3/2)/4 → (3/2)·(1/4).
		/// </summary>
		internal Multiplication MixedNumberFactorNumeratorLeft() {
			Fraction fracNum = Apply(Numerator as MixedNumber, x => x.ConvertToImproperFraction()) as Fraction;
			if (fracNum != null) {
				return fracNum.FactorNumeratorLeft();
			} else {
				return Multiplication.MakeError(new Solver.Solver2.Explanations.Explanation("Mixed Number not found"));
			}
		}

		/// <summary>
		/// a/b becomes (1/b)·a by commuting the product FactorNumeratorLeft builds.
		/// </summary>
		internal Multiplication FactorNumeratorRight() {
			return (Multiplication)FactorNumeratorLeft().CommuteMultiplication().SkipIntermediateSteps(this, new Explanation("Rewrite {0} as a product.", this));
		}

		/// <summary>
		/// Aliases named by the side the denominator's reciprocal lands on: FactorDenominatorLeft
		/// gives (1/b)·a and FactorDenominatorRight gives a·(1/b).
		/// </summary>
		internal Multiplication FactorDenominatorLeft() {
			return FactorNumeratorRight();
		}

		internal Multiplication FactorDenominatorRight() {
			return FactorNumeratorLeft();
		}

		// In the interest of time, this only works with fractions if the numerator or denominator are not fractions. e.g. x / 1/x will fail.
		internal Fraction Cancel () {
			// Example: (2x)/(2y) separates into (2/2)·(x/y), the left quotient evaluates to 1, and
			// the left identity leaves x/y. The left factors of both products must be rationals
			// for EvaluateRationals to succeed, and the explanation names the numerator's left
			// factor as what was cancelled.
			Multiplication andSeparated = SeparateFractions ();
			return (Fraction)((Fraction)((Multiplication)andSeparated
				.ReplaceLeft (((Fraction)andSeparated.LeftChild).EvaluateRationals (), false))
				.ApplyLeftIdentity ()).SkipIntermediateSteps (this, new Explanation("Cancel the {0} in the numerator and the denominator.", ((Multiplication)Numerator).LeftChild), DifficultyMap.CancelFractions);
		}

		/// <summary>
		/// Cancels one factor present in both numerator and denominator. The two must be equal; the
		/// factor is moved to the right end of each product, or a lone side becomes 1·factor, the
		/// fraction splits into (rest/rest)·(factor/factor), the right quotient becomes 1, and the
		/// product's right identity leaves the rest. So (3x)/(5x) gives 3/5, and x/x gives 1/1.
		/// </summary>
		internal Fraction Cancel (Node numFactor, Node denomFactor) {
			if (!numFactor.Equals(denomFactor)) {
				return MakeError(new Solver.Solver2.Explanations.Explanation("Can only cancel equal factors"));
			}

			Fraction replace = this;

			Multiplication multNum = Numerator as Multiplication;
			if (multNum == null) {
				if(!Numerator.Equals(numFactor)) {
					return MakeError(new Solver.Solver2.Explanations.Explanation("Could not find numFactor in Numerator"));
				}
				replace = (Fraction)replace.Apply(replace.Numerator, x => x.InsertMultiplicationLeftIdentity());
			} else {
				// Inside a product the factor is looked up by reference (==), so numFactor must be
				// the very node taken from this numerator, such as one yielded by EnumerateOver,
				// not an equal copy.
				if (!Numerator.EnumerateOver<Multiplication>().Any (x => x == numFactor)) {
					return MakeError(new Solver.Solver2.Explanations.Explanation("Could not find numFactor in Numerator"));
				}
				replace = (Fraction)replace.Apply (multNum, x => x.MoveToRightChild (numFactor));
			}

			Multiplication multDenom = Denominator as Multiplication;
			if (multDenom == null) {
				if(!Denominator.Equals(denomFactor)) {
					return MakeError(new Solver.Solver2.Explanations.Explanation("Could not find denomFactor in Denominator"));
				}
				replace = (Fraction)replace.Apply(replace.Denominator, x => x.InsertMultiplicationLeftIdentity());
			} else {
				if (!Denominator.EnumerateOver<Multiplication>().Any (x => x == denomFactor)) {
					return MakeError(new Solver.Solver2.Explanations.Explanation("Could not find denomFactor in Denominator"));
				}
				replace = (Fraction)replace.Apply (multDenom, x => x.MoveToRightChild (denomFactor));
			}

			Multiplication separated = replace.SeparateFractions ();
			separated = (Multiplication)separated.SkipIntermediateSteps (this);
			// If the factor quotient cannot be cancelled, for instance because its denominator
			// simplifies to 0, the whole cancel fails with an error fraction.
			separated = separated.Apply ((Fraction)separated.RightChild, x => x.CancelNumeratorAndDenominator ()) as Multiplication;

			if (separated == null || separated.Error) {
				return MakeError ("Could not cancel.");
			}

			replace = (Fraction)separated.ApplyRightIdentity ();

			// A display-only chain: the original with both factors crossed out is recorded as the
			// "Cancel the common factor" step, and the final fraction is linked after it, so the
			// solution shows the strike-through before the result.
			Node explanation = Apply (numFactor, x => x.CrossOut ()).Apply (denomFactor, x => x.CrossOut ());
			explanation = explanation.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Cancel the common factor."), DifficultyMap.CancelFractions);

			return (Fraction)replace.SkipIntermediateSteps (explanation, new Solver.Solver2.Explanations.Explanation("Rewrite the expression.", numFactor), DifficultyMap.CancelFractions);
		}

		/// <summary>
		/// Cancels a −1 found anywhere in the numerator against one found anywhere in the
		/// denominator, taking the first of each from FindFirst; (−1·x)/(−1·y) gives x/y. A side
		/// without a −1 returns an error.
		/// </summary>
		internal Fraction CancelNegativeOnesStep () {
			if (!Numerator.Any<RationalNumber> (x => x.Equals (RationalNumber.NegativeOne))) {
				return MakeError ("Could not find negative one in numerator");
			}
			if (!Denominator.Any<RationalNumber> (x => x.Equals (RationalNumber.NegativeOne))) {
				return MakeError ("Could not find negative one in denominator");
			}
			RationalNumber numNegOne = Numerator.FindFirst (-1);
			RationalNumber denNegOne = Denominator.FindFirst (-1);
			return Cancel (numNegOne, denNegOne);
		}

		/// <summary>
		/// Pulls a −1 factor out in front: (−1·x)/y is arranged as (x·(−1))/(y·1), split into
		/// (x/y)·(−1/1), −1/1 evaluates to −1, and commuting gives −1·(x/y), shown as −(x/y). The
		/// numerator is tried first; only if it has no −1 factor is the denominator tried the same
		/// way.
		/// </summary>
		internal Node MoveNegativeOneOutStep() {
			Fraction replace = this;
			Node negOne = null;
			Multiplication multNum = Numerator as Multiplication;

			// A numerator that is exactly −1 becomes the product −1·1 so it has a right child to
			// separate; the implied-negative display is switched off on that product.
			if (multNum == null) {
				if (Numerator.Equals (RationalNumber.NegativeOne)) {
					negOne = Numerator;
					replace = (Fraction)replace.Apply (replace.Numerator, x => x.InsertMultiplicationRightIdentity ());
					replace = (Fraction)replace.Apply (replace.Numerator as Multiplication, x => x.SetImpliedNegativeOne (false));
				
				}
			} else {
				// In a product, the first −1 factor found is moved to the front and then to the
				// right child, where SeparateFractions pairs it with the 1 inserted into the
				// denominator.
				negOne = multNum.EnumerateOver<Multiplication> ().FirstOrDefault (x => x.Equals (RationalNumber.NegativeOne));
				if (negOne != null) {
					Node tempVar = negOne;
					replace = (Fraction)replace.Apply (multNum, x => x.MoveToFirst (tempVar));
				} 
			}
			if (negOne != null) {
				replace = (Fraction)replace.Apply (replace.Denominator, x => x.InsertMultiplicationRightIdentity ());
				replace = (Fraction)replace.Apply (replace.Numerator as Multiplication, x => x.MoveToRightChild (negOne));
				Multiplication separated = replace.SeparateFractions ();
				return ((Multiplication)((Multiplication)separated.Apply ((Fraction)separated.RightChild, x => x.EvaluateRationals ())).Commute ())
						.SetImpliedNegativeOne ()
						.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Move the negative in front of the fraction."), DifficultyMap.MoveNegativeInFrontOfFraction);
			}

			// Denominator case, reached only when the numerator held no −1: x/(−1·y) becomes
			// (x·1)/(y·(−1)), splits into (x/y)·(1/−1), and 1/−1 evaluates to −1.
			Multiplication multDen = Denominator as Multiplication;

			if (multDen == null) {
				if (Denominator.Equals (RationalNumber.NegativeOne)) {
					negOne = Denominator;
					replace = (Fraction)replace.Apply (replace.Denominator, x => x.InsertMultiplicationRightIdentity ());
					replace = (Fraction)replace.Apply (replace.Denominator as Multiplication, x => x.SetImpliedNegativeOne (false));
				}
			} else {
				negOne = multDen.EnumerateOver<Multiplication> ().FirstOrDefault (x => x.Equals (RationalNumber.NegativeOne));
				if (negOne != null) {
					replace = (Fraction)replace.Apply (multDen, x => x.MoveToFirst (negOne));
				} 
			}
			if (negOne != null) {
				replace = (Fraction)replace.Apply (replace.Numerator, x => x.InsertMultiplicationRightIdentity ());
				replace = (Fraction)replace.Apply (replace.Denominator as Multiplication, x => x.MoveToRightChild (negOne));
				Multiplication separated = replace.SeparateFractions ();
				return ((Multiplication)((Multiplication)separated.Apply ((Fraction)separated.RightChild, x => x.EvaluateRationals ())).Commute ())
						.SetImpliedNegativeOne ()
						.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Move the negative in front of the fraction."));
			}
			return MakeError ("Could not find -1 in either numerator or denominator");
		}

		/// <summary>
		/// Moves a −1 factor of a product denominator up to the numerator: x/(−1·y) passes through
		/// (1/−1)·(x/y) and (−1/1)·(x/y) to (−1·x)/(1·y), and the left identity leaves (−1·x)/y.
		/// negOne must equal −1; a denominator that is not a product returns this unchanged.
		/// </summary>
		internal Fraction MoveNegativeOneFromDenominatorToNumerator(Node negOne) {
			if (!negOne.Equals (RationalNumber.NegativeOne)) {
				return MakeError ("bad input");
			}
			Multiplication multDen = Denominator as Multiplication;
			if (multDen != null) {
				Fraction replace = (Fraction)Apply (multDen, x => x.MoveToLeftChild(negOne));
				Multiplication sep = ((Fraction)replace.Apply(replace.Numerator, x => x.InsertMultiplicationLeftIdentity())).SeparateFractions();
				Fraction combined = ((Fraction)((Multiplication)sep.Apply((Fraction)sep.LeftChild, x =>  x.EvaluateRationals().InsertFractionRightIdentity())).CombineFractions());
				return (Fraction)((Fraction)combined.Apply((Multiplication)combined.Denominator, x => x.ApplyLeftIdentity()))
					.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Move a negative from the denominator of {0} to the numerator.", this));
			}
			return this;
		}

		/// <summary>
		/// Tries each pair of a top-level numerator factor and a top-level denominator factor, in
		/// order, and returns the first pair that cancels as one "Reduce" step; (6x)/(4x) can
		/// cancel 6 against 4 first to give (3x)/(2x). With no pair changing anything, this
		/// instance comes back. trySortingTryReordering picks the version that also tries sorted
		/// and sign-flipped factors.
		/// </summary>
		internal Fraction Reduce (bool trySortingTryReordering = true) {
			// Factor lists are copied before the loops, so they reflect the fraction as it was
			// when the call began.
			List<Node> numFactors = Numerator.EnumerateOver<Multiplication> ().ToList();
			List<Node> denomFactors = Denominator.EnumerateOver<Multiplication> ().ToList();
			foreach (Node numFactor in numFactors) {
				foreach (Node denomFactor in denomFactors) {
					Fraction replace = null;
					if (trySortingTryReordering) {
						replace = CancelIfPossibleTrySortingTryNegating (numFactor, denomFactor);
					} else {
						replace = CancelIfPossible(numFactor, denomFactor);
					}
					// Success means a non-error result not equal to this; the cancel helpers
					// return this unchanged when nothing cancels.
					if (!replace.Error && !replace.Equals(this)) {
						replace = (Fraction)replace.MakeMoreDetail(this, new Solver.Solver2.Explanations.Explanation("Reduce the expression {0} by cancelling the common factors.", this), DifficultyMap.CancelFractions, true);
						return replace;
					}
				}
			}
			return this;
		}

		/// <summary>
		/// Same search as Reduce, but the ApplyId cancel variants also turn a leftover /1 into the
		/// numerator and a leftover /(−1) into a leading negative, so (2x)/x can come back as 2
		/// rather than 2/1; the result is therefore not necessarily a Fraction.
		/// </summary>
		internal Node ReduceAndApplyId (bool trySortingTryReordering = true) {
			List<Node> numFactors = Numerator.EnumerateOver<Multiplication> ().ToList();
			List<Node> denomFactors = Denominator.EnumerateOver<Multiplication> ().ToList();
			foreach (Node numFactor in numFactors) {
				foreach (Node denomFactor in denomFactors) {
					Node replace = null;
					if (trySortingTryReordering) {
						replace = CancelIfPossibleTrySortingTryNegatingApplyId (numFactor, denomFactor);
					} else {
						replace = CancelIfPossibleApplyId(numFactor, denomFactor);
					}
					if (!replace.Error && !replace.Equals(this)) {
						replace = replace.MakeMoreDetail(this, new Solver.Solver2.Explanations.Explanation("Reduce the expression by cancelling the common factors."), DifficultyMap.CancelFractions, true);
						return replace;
					}
				}
			}
			return this;
		}

		/// <summary>
		/// Removes extra parentheses throughout product children of the numerator and denominator;
		/// a side that is not a product is left as it is. When neither side is a product this same
		/// instance is returned, which SimplifyStepInternal and BasicSimplifyStep test by
		/// reference.
		/// </summary>
		internal Fraction RemoveExtraParentheses() {
			Multiplication multNum = Numerator as Multiplication;
			Fraction replace = this;
			if (multNum != null) {
				replace = (Fraction)replace.Apply(multNum, x => x.ApplyCompletely<Multiplication>(y => y.RemoveExtraParentheses()));
			}
			Multiplication multDenom = Denominator as Multiplication;
			if (multDenom != null) {
				replace = (Fraction)replace.Apply(multDenom, x => x.ApplyCompletely<Multiplication>(y => y.RemoveExtraParentheses()));
			}
			return replace;
		}

		/// <summary>
		/// FactorOrExpand runs on each side with a false second argument, and a change is detected
		/// by reference. A changed numerator is recorded as a "Simplify the numerator" step; a
		/// changed denominator is swapped in without an explanation of its own.
		/// </summary>
		internal Fraction FactorOrExpandChildren (SimplifyOptions so = null) {
			Fraction retval = this;
			Node numFactored = retval.Numerator.FactorOrExpand(so, false);
			if (numFactored != retval.Numerator) {
				retval = (Fraction)retval.Apply(retval.Numerator, x => numFactored);
				retval = (Fraction)retval.MakeMoreDetail(this, new Solver.Solver2.Explanations.Explanation("Simplify the numerator."), DifficultyMap.Factor, true);
			}
			Node denomFactored = retval.Denominator.FactorOrExpand(so, false);
			if (denomFactored != retval.Denominator) {
				retval = (Fraction)retval.Apply(retval.Denominator, x => denomFactored);

			}
			return retval;
		}

		/// <summary>
		/// Chooses, side by side, between the factored or expanded form (retval) and the
		/// Pythagorean-identity form (pythReplace), by asking which combination lets Reduce cancel
		/// something. The identity is tried only on sides that are sums, and pythReplace is built
		/// from this fraction rather than the factored one, so a side where the identity fails
		/// still holds its original form.
		/// </summary>
		internal Fraction FactorOrExpandChildrenOrApplyPythagoreanIdentities (SimplifyOptions so = null) {
			Fraction retval = this;
			Fraction pythReplace = this;
			retval = retval.FactorOrExpandChildren (so);

			bool didNumerator = false;
			bool didDenominator = false;

			if (pythReplace.Numerator is Addition) {
				Node checkNum = pythReplace.Apply ((Addition)pythReplace.Numerator, x => x.ApplyPythagoreanIdentity ());
				if (!checkNum.Error) {
					pythReplace = (Fraction)checkNum;
					didNumerator = true;
				}
			}
			if (pythReplace.Denominator is Addition) {
				Node checkDenom = pythReplace.Apply ((Addition)pythReplace.Denominator, x => x.ApplyPythagoreanIdentity ());
				if (!checkDenom.Error) {
					pythReplace = (Fraction)checkDenom;
					didDenominator = true;
				}
			}

			// okayUpdateLeft and okayUpdateRight mean "use the factored side"; false means take
			// pythReplace's side. With no identity applied, both factored sides are used. With the
			// identity applied on one side only, that side keeps its identity form unless the
			// fully factored fraction reduces.
			bool okayUpdateLeft = false;
			bool okayUpdateRight = false;
			if (!didNumerator && !didDenominator) {
				// Neither numerator nor denominator was updated with pythagorean identities.
				okayUpdateLeft = true;
				okayUpdateRight = true;
			} else if (!didNumerator) {
				// Only denominator was updated.
				Fraction old = retval;
				Fraction result = old.Reduce ();
				if (!result.Error && !result.Equals (old)) {
					okayUpdateLeft = true;
					okayUpdateRight = true;
				} else {
					okayUpdateLeft = true;
					okayUpdateRight = false;
				}
			} else if (!didDenominator) {
				// Only numerator was updated.
				Fraction old = retval;
				Fraction result = old.Reduce ();
				if (!result.Error && !result.Equals (old)) {
					okayUpdateLeft = true;
					okayUpdateRight = true;
				} else {
					okayUpdateLeft = false;
					okayUpdateRight = true;
				}
			} else {
				// Both numerator and denominator were changed.
				Fraction testReplaceNum = pythReplace;
				// Both sides changed: candidates are tried in this order and the first that
				// reduces wins: both identity forms; identity numerator with factored denominator;
				// factored numerator with identity denominator; both factored. If none reduces,
				// both flags stay false and both identity forms are used.
				Fraction testReplaceDenom = new Fraction (pythReplace.Numerator, retval.Denominator);
				Fraction testReplaceBoth = new Fraction (retval.Numerator, pythReplace.Denominator);
				Fraction old = retval;

				Fraction rResult;
				rResult = testReplaceNum.Reduce ();
				if (!rResult.Error && !rResult.Equals (testReplaceNum)) {
					okayUpdateLeft = false;
					okayUpdateRight = false;
				} else {
					rResult = testReplaceDenom.Reduce ();
					if (!rResult.Error && !rResult.Equals (testReplaceDenom)) {
						okayUpdateLeft = false;
						okayUpdateRight = true;
					} else {
						rResult = testReplaceBoth.Reduce ();
						if (!rResult.Error && !rResult.Equals (testReplaceBoth)) {
							okayUpdateLeft = true;
							okayUpdateRight = false;
						} else {
							rResult = old.Reduce ();
							if (!rResult.Error && !rResult.Equals (old)) {
								okayUpdateLeft = true;
								okayUpdateRight = true;
							}
						}
					}
				}
			}
			// The result is rebuilt from this fraction. Each factored side is recorded as a
			// "Simplify the numerator" or "Simplify the denominator" step, the denominator step
			// chained after the numerator one; an identity side is substituted without its own
			// step.
			Fraction numberReplace = this;
			Fraction afterNumerator = numberReplace;
			if (okayUpdateLeft) {
				numberReplace = (Fraction)numberReplace.Apply (numberReplace.Numerator, x => retval.Numerator);
				numberReplace = (Fraction)numberReplace.MakeMoreDetail (this, new Solver.Solver2.Explanations.Explanation("Simplify the numerator."), DifficultyMap.Factor, true);
				afterNumerator = numberReplace;
			} else {
				numberReplace = (Fraction)numberReplace.Apply (numberReplace.Numerator, x => pythReplace.Numerator);
			}
			if (okayUpdateRight) {
				numberReplace = (Fraction)numberReplace.Apply (numberReplace.Denominator, x => retval.Denominator);
				numberReplace = (Fraction)numberReplace.MakeMoreDetail (afterNumerator, new Solver.Solver2.Explanations.Explanation("Simplify the denominator."), DifficultyMap.Factor, true);
			} else {
				numberReplace = (Fraction)numberReplace.Apply (numberReplace.Denominator, x => pythReplace.Denominator);
			}
			return numberReplace;
		}

		/// <summary>
		/// One expansion step per call: the numerator is tried first, and the denominator only when
		/// the numerator has nothing to expand.
		/// </summary>
		internal Fraction ExpandGaussianIntegerPowerInChild () {
			Node applyToNum = Numerator.SimplifyGaussianIntegerStep ();
			if (!applyToNum.Error) {
				return (Fraction)Apply (Numerator, x => applyToNum);
			}

			Node applyToDenom = Denominator.SimplifyGaussianIntegerStep ();
			if (!applyToDenom.Error) {
				return (Fraction)Apply (Denominator, x => applyToDenom);
			}

			return MakeError ("Could not find a node to expand.");
		}

		/// <summary>
		/// Same one-side-at-a-time pattern as ExpandGaussianIntegerPowerInChild, using
		/// SimplifyBinomialWithRadicalStep.
		/// </summary>
		internal Fraction SimplifyBinomialWithRadicalInChild () {
			Node applyToNum = Numerator.SimplifyBinomialWithRadicalStep ();
			if (!applyToNum.Error) {
				return (Fraction)Apply (Numerator, x => applyToNum);
			}

			Node applyToDenom = Denominator.SimplifyBinomialWithRadicalStep ();
			if (!applyToDenom.Error) {
				return (Fraction)Apply (Denominator, x => applyToDenom);
			}

			return MakeError ("Could not find a node to expand.");
		}

		/// <summary>
		/// Clears one parentheses flag per call, the numerator's first; with neither flag set this
		/// instance is returned, which callers take as "nothing done".
		/// </summary>
		internal Fraction RemoveOuterParentheses () {
			if (NumeratorParen) {
				return SetNumeratorParen (false);
			} else if (DenominatorParen) {
				return SetDenominatorParen (false);
			} else {
				return this;
			}
		}

		/// <summary>
		/// (a + bi)/n with a rational n splits into a/n + bi/n, so (3+4i)/5 → 3/5 + 4i/5. The
		/// numerator must be a Gaussian integer, and exactly one of its two addends may contain the
		/// imaginary unit.
		/// </summary>
		internal Addition SplitGaussian() {
			Addition gauss = Numerator as Addition;
			if (Denominator is RationalNumber && gauss != null && gauss.IsGaussianInteger()) {
				if (!gauss.LeftChild.Any<Imaginary>() && gauss.RightChild.Any<Imaginary>() ||
					!gauss.RightChild.Any<Imaginary>() && gauss.LeftChild.Any<Imaginary>()) {
					return DistributeDenominator();
				}
			}
			return Addition.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot split gaussian."));
		}

		/// <summary>
		/// Wraps SimplifyStepInternal with a per-node record of the options under which it failed,
		/// so repeated passes over an unchanged node skip the whole rule chain. A result that is an
		/// error or this same instance counts as a failure. Membership uses SimplifyOptions' own
		/// equality, and Clone copies the record.
		/// </summary>
		internal override Node SimplifyStep (SimplifyOptions so = null) {
			if (so == null) {
				so = new SimplifyOptions ();
			}

			if (failedSimplifyAttempts.Contains(so))
				return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Not attempting simplification because it failed previously."));

			Node result = SimplifyStepInternal (so);

			if (result.Error || result == this)
				failedSimplifyAttempts.Add(so);
			return result;
		}
		/// <summary>
		/// Runs the fraction rules in a fixed priority order and returns the first that applies, so
		/// each call makes one step and the caller repeats. Returning this at the end means no rule
		/// applied. Parentheses removal and exact division come first; factoring, rationalising and
		/// decimal approximation come later, so moving a rule changes which form appears first in
		/// the solution.
		/// </summary>
		internal Node SimplifyStepInternal (SimplifyOptions so = null) {
			if (so == null) {
				so = new SimplifyOptions ();
			}

			Node retval = RemoveOuterParentheses ();
			if (retval != this && !retval.Error) {
				return retval;
			}

			// Exact integer quotients such as 6/2 → 3 are settled before any structural rewrite
			// can act on them.
			retval = PerformRationalDivision ();
			if (!retval.Error) {
				return retval;
			}

			retval = PullOutFactorials();
			if (!retval.Error) {
				return retval;
			}

			// Trig ratio rules are skipped only when the options prefer sin and cos and every trig
			// node in the fraction is already a sin or cos; otherwise ratios are turned into tan,
			// cot, sec or csc.
			if (!so.PreferSinAndCos || !All<Trig>(x => x is Sin || x is Cos)) {
				retval = FindTrigRatioAndConvertToTrig(so);
				if (!retval.Error) {
					return retval;
				}

				retval = FactorRightFromTrigRatio();
				if (!retval.Error) {
					return retval;
				}
			}

			// The double- and triple-angle recombinations run only when the options do not prefer
			// expanded double angles, each tried in turn against its pattern pair.
			if (!so.PreferExpandDoubleAngles) {
				retval = TransformTwoTanOverOneMinusTanSqrToTanTwo ();
				if (!retval.Error) {
					return retval;
				}

				retval = TransfromInverseTanTripleAngle ();
				if (!retval.Error) {
					return retval;
				}

				retval = TransfromExpandedCscToCscTripleAngle ();
				if (!retval.Error) {
					return retval;
				}


				retval = TransfromExpandedSecToSecDoubleAngle ();
				if (!retval.Error) {
					return retval;
				}

				retval = TransfromExpandedSecToSecTripleAngle ();
				if (!retval.Error) {
					return retval;
				}

				retval = TransfromExpandedCotToCotDoubleAngle ();
				if (!retval.Error) {
					return retval;
				}

				retval = TransfromExpandedCotToCotTripleAngle ();
				if (!retval.Error) {
					return retval;
				}
			}

			// Pulls the imaginary unit out of every radical that allows it; accepted only when
			// something changed.
			retval = ApplyCompletely<Radical> (x => x.PullOutImaginaryUnit ());
			if (!retval.Error && !retval.Equals (this)) {
				return retval.MakeMoreDetail (this, new Explanation ("Pull out imaginary unit i."));
			}

			retval = CancelImaginaries();
			if (!retval.Error) {
				return retval;
			}

			retval = CombineRadicalsStep ();
			if (!retval.Error) {
				return retval;
			}

			// Making the denominator real is skipped when the options say not to convert to real
			// form.
			if (!so.DontConvertToReal) {
				retval = MakeDenominatorReal (so);
				if (!retval.Error) {
					return retval;
				}
			}

			// These two rules are compared by reference, since they return this instance for "no
			// change"; the second is also checked for an error.
			retval = RemoveExtraParentheses ();
			if (retval != this) {
				return retval;
			}

			retval = MultiplyComplexFractionByLCD ();
			if (retval != this) {
				if (!retval.Error) {
					return retval;
				}
			}

			retval = MultiplyNumeratorByReciprocalOfDenominator ();
			if (!retval.Error) {
				return retval;
			}

			// Cancelling common factors counts only when it produced something not equal to this
			// fraction.
			retval = ReduceAndApplyId ();
			if (!retval.Error && !Equals (retval)) {
				return retval;
			}

			// Splitting a Gaussian fraction runs only when unlike terms are not being combined.
			if (!so.CombineUnlikeTerms) {
				retval = SplitGaussian ();
				if (!retval.Error) {
					return retval;
				}
			}

			// With NoCheckMultiplyOut set and factoring allowed, the base class's step runs with
			// CombineUnlikeTerms turned on; otherwise, for fractions with no imaginary part, the
			// factor-or-Pythagorean choice is tried.
			if (so.NoCheckMultiplyOut && !so.DontFactor) {
				SimplifyOptions newSO = so.SetCombieUnlikeTerms(true);
				retval = base.SimplifyStep (newSO);
				if (retval != this) {
					return retval;
				}
			} else if (!Any<Imaginary> ()) {
				retval = FactorOrExpandChildrenOrApplyPythagoreanIdentities(so);
				if (!retval.Error && !this.Equals (retval)) {
					return retval;
				}
			}

			retval = ExpandGaussianIntegerPowerInChild ();
			if (!retval.Error) {
				return retval;
			}

			retval = SimplifyBinomialWithRadicalInChild ();
			if (!retval.Error) {
				return retval;
			}

			retval = MoveRationalToFrontNumOrDenom ();
			if (!retval.Error) {
				return retval;
			}

			retval = MultiplyNumeratorByReciprocalOfDenominator ();
			if (!retval.Error) {
				return retval;
			}

			retval = FactorFractionFromChild ();
			if (!retval.Error) {
				return retval;
			}

			// A ± numerator is reduced by a common divisor; a result equal to this fraction is
			// ignored.
			if (Numerator is PlusMinus) {
				retval = ReducePlusMinus ();
				if (!retval.Error && !this.Equals(retval)) {
					return retval;
				}
			}

			// Mixed numbers are converted before anything below; whichever side is a MixedNumber
			// decides the rewrite, and its result is returned directly.
			if (Denominator is MixedNumber) {
				return MixedNumberFlippedDenominatorRight ();
			} else if (Numerator is MixedNumber) {
				return MixedNumberFactorNumeratorLeft ();
			}

			// log(a)/n with rational n becomes (1/n)·log(a) when a^(1/n) simplifies to a different
			// node; if 8^(1/3) simplifies to 2, log(8)/3 becomes (1/3)·log(8). Reference
			// inequality of Simplify's result is the test.
			if (Numerator is Log && Denominator is RationalNumber) {
				Exponentiation logArgumentPower = new Exponentiation (((Log)Numerator).Argument, new Fraction (1, Denominator));
				if (logArgumentPower.Simplify () != logArgumentPower) {
					return FactorNumeratorRight ();
				}
			}

			retval = ApplyRightIdentity ();
			if (!retval.Error) {
				return retval;
			}

			retval = ApplyLeftAnnihilator ();
			if (!retval.Error) {
				return retval;
			}

			retval = RationalizeDenominator(so);
			if (!retval.Error) {
				return retval;
			}

			// Negative factors are tidied only when NoCheckMultiplyOut is off; the rule returns
			// this when nothing changed, hence the reference check.
			if (!so.NoCheckMultiplyOut) {
				retval = EliminateNegatives ();
				if (!retval.Error && retval != this) {
					return retval;
				}
			}

			// Decimal approximation runs late, after the exact rules, so an exact form is produced
			// whenever one of those applies.
			retval = AggressiveDecimals ();
			if (!retval.Error) {
				return retval;
			}

			// Splitting into one fraction per numerator term happens only when the options ask for
			// it through DivideIt.
			if (so.DivideIt) {
				retval = DistributeDenominator ();
				if (!retval.Error) {
					return retval;
				}
			}

			retval = CombineExponentiations ();
			if (!retval.Error) {
				return retval;
			}

			// Last resort: mark every product as written with implied multiplication; if even that
			// changes nothing, this is returned and SimplifyStep records the failure.
			retval = ApplyRecursively<Multiplication> (x => x.SetImpliedOperator(true));
			if (!retval.Error && retval != this) {
				return retval;
			}

			return this;
		}

		/// <summary>
		/// Merges a numerator radical with a denominator radical of the same index into one
		/// radical, but only when their radicand quotient can be reduced; √8·x/√2 becomes √(8/2)·x,
		/// with the radicand left for a later step to reduce. The first such pair found is used,
		/// and a leftover /1 is dropped.
		/// </summary>
		internal Node CombineRadicalsStep () {
			foreach (Node numFactor in Numerator.EnumerateOver<Multiplication>()) {
				Radical rad = numFactor as Radical;
				if (rad != null) {
					Node rootIndex = rad.Index;
					foreach (Node denomFactor in Denominator.EnumerateOver<Multiplication>()) {
						Radical denomRad = denomFactor as Radical;
						if (denomRad != null && denomRad.Index.Equals (rootIndex)) {
							Fraction underRoot = new Fraction (rad.Radicand, denomRad.Radicand);
							Fraction replace = underRoot.Reduce ();
							if (!replace.Error && !replace.Equals (underRoot)) {
								Node retval = this;
								// The denominator's radical is removed by factoring it out and
								// keeping the right child of the product, so a denominator of just
								// √2 becomes 1.
								Node newDenom = ((Fraction)retval).Denominator.FactorOut (denomFactor);
								if (newDenom.Error) {
									return MakeError ("Error when factoring out from denominator.");
								}
								newDenom = ((Multiplication)newDenom).RightChild;
								retval = retval.Apply (((Fraction)retval).Denominator, x => newDenom);
								Radical newRadical = new Radical (rootIndex, underRoot);

								retval = retval.Apply (numFactor, x => newRadical);

								if (((Fraction)retval).Denominator.Equals (RightIdentity)) {
									retval = ((Fraction)retval).ApplyRightIdentity ();
								}

								return retval.SkipIntermediateSteps (this, new Solver.Solver2.Explanations.Explanation("Combine {0} and {1} into a single radical.", numFactor, denomFactor), DifficultyMap.CombineRadicals);
							}
						}
					}
				}
			}
			return MakeError ("No pair of radicals with matching index found in numerator and denominator.");
		}

		/// <summary>
		/// Tries the base class first; otherwise writes both children as n-th powers and joins
		/// them, so with n = 2, 4/9 → 2²/3² → (2/3)², provided each child can be written that way.
		/// The result's step parent is the intermediate fraction of powers.
		/// </summary>
		internal override Exponentiation WriteWithRationalExponent (RationalNumber n, SimplifyOptions so = null) {
			Exponentiation retval = base.WriteWithRationalExponent (n, so);
			if (!retval.Error) {
				return retval;
			}

			Node possibleRetval = Apply (Numerator, x => x.WriteWithRationalExponent (n, so));
			if (possibleRetval != null && !possibleRetval.Error) {
				possibleRetval = possibleRetval.Apply (Denominator, x => x.WriteWithRationalExponent (n, so));
				Fraction possibleFraction = possibleRetval as Fraction;
				if (possibleRetval != null && !possibleRetval.Error && possibleFraction != null) {
					Exponentiation possibleFracNumExpo = possibleFraction.Numerator as Exponentiation;
					Exponentiation possibleFracDenomExpo = possibleFraction.Denominator as Exponentiation;
					if (possibleFracNumExpo != null && possibleFracDenomExpo != null) {
						return new Exponentiation (new Fraction (possibleFracNumExpo.Base, possibleFracDenomExpo.Base), n,
							stepParent: possibleRetval);
					}
				}
			}
			return Exponentiation.MakeError ("Unable to write with rational exponent.");

		}

		/// <summary>
		/// Moves rational factors to the front of product children, numerator first; the first side
		/// that changes, tested by reference, is returned, and the other waits for a later call.
		/// </summary>
		internal Fraction MoveRationalToFrontNumOrDenom () {
			Multiplication numAsProd = Numerator as Multiplication;
			if (numAsProd != null) {
				numAsProd = (Multiplication)numAsProd.ApplyRecursively<Multiplication> (x => x.MoveRationalToFront ());
				if (numAsProd != Numerator) {
					return (Fraction)Apply (Numerator, x => numAsProd);
				}
			}

			Multiplication denomAsProd = Denominator as Multiplication;
			if (denomAsProd != null) {
				denomAsProd = (Multiplication)denomAsProd.ApplyRecursively<Multiplication> (x => x.MoveRationalToFront ());
				if (denomAsProd != Denominator) {
					return (Fraction)Apply (Denominator, x => denomAsProd);
				}
			}

			return MakeError (new Solver.Solver2.Explanations.Explanation("Could not move rational to front in numerator or denominator: {0}", this));
		}

		/// <summary>
		/// A shorter rule chain than SimplifyStepInternal with the same first-applicable-wins
		/// order, ending with the base class's basic step.
		/// </summary>
		internal override Node BasicSimplifyStep (SimplifyOptions so = null) {
			if (so == null) {
				so = new SimplifyOptions ();
			}

			Node retval = RemoveExtraParentheses ();
			if (retval != this) {
				return retval;
			}

			retval = ReduceAndApplyId (true);
			if (!retval.Error && !Equals (retval)) {
				return retval;
			}

			retval = FactorNumeratorForQuotientRule ();
			if (!retval.Error) {
				return retval;
			}

			retval = ApplyRightIdentity ();
			if (!retval.Error) {
				return retval;
			}

			// A fraction in the numerator, ignoring a leading negative, is rewritten as a·(1/b).
			if (Numerator.IsTypeIgnoreNegative<Fraction>()) {
				return FactorNumeratorLeft ();
			}

			retval = EliminateNegatives ();
			if (!retval.Error && retval != this) {
				return retval;
			}

			// A fraction in the denominator is turned into multiplication by its reciprocal:
			// a/(b/c) becomes a·(c/b).
			if (Denominator.IsTypeIgnoreNegative<Fraction>()) {
				return FactorFlippedDenominatorRight ();
			}

			if (Denominator is MixedNumber) {
				return MixedNumberFlippedDenominatorRight ();
			} else if (Numerator is MixedNumber) {
				return MixedNumberFactorNumeratorLeft ();
			}

			// A numerator sum with fraction terms is multiplied through by the common multiple of
			// their denominators.
			retval = MultiplyByNumeratorCommonizer ();
			if (!retval.Error && retval != this) {
				return retval;
			}

			if (!so.PreferSinAndCos || !All<Trig>(x => x is Sin || x is Cos)) {
				retval = TrigRatioToTrig (so);
				if (!retval.Error) {
					return retval;
				}

				retval = FactorRightFromTrigRatio ();
				if (!retval.Error) {
					return retval;
				}
			}


			return base.BasicSimplifyStep ();
		}

		/// <summary>
		/// Factors numerator and denominator separately with the same options; the fraction as a
		/// whole is not refactored, and the second Apply works on the result of the first.
		/// </summary>
		public override Node FindFactoredForm (SimplifyOptions so = null, bool trySlowMethods = false) {
			Fraction retval = this;
			if (so == null) {
				so = new SimplifyOptions ();
			}
			return retval.Apply (LeftChild, x => x.FindFactoredForm (so, trySlowMethods))
				.Apply (RightChild, x => x.FindFactoredForm (so, trySlowMethods));
		}

		/// <summary>
		/// True only for a ratio of two integer rationals: 3/4 and −2/6 qualify, while 0.5/2, x/2
		/// and a nested fraction do not.
		/// </summary>
		internal override bool IsInFieldOfFractions() {
			RationalNumber num = Numerator as RationalNumber;
			RationalNumber denom = Denominator as RationalNumber;
			if (num == null || denom == null) {
				return false;
			}

			if (!num.IsInteger() || !denom.IsInteger()) {
				return false;
			}

			return true;
		}

		// Looks for square roots in the numerator and then rationalizes all trees.
		internal Fraction RationalizeNumerator (SimplifyOptions so = null) {
			// The first numerator factor that has a rationalizer is used, and the method returns
			// from inside the loop; factors without one are skipped. The fraction is multiplied by
			// r/r, combined into one fraction, and the chosen factor is moved next to r so the two
			// can be multiplied.
			foreach (Node factor in Numerator.EnumerateOver<Multiplication>()) {
					Node rationalizer = factor.GetRationalizer ();
					if (!rationalizer.Error) {
						Multiplication replace = InsertRightMultiplicationIdentityAsFraction (rationalizer);
						Fraction combined = replace.CombineFractions ();
						Multiplication numeratorAsProduct = combined.Numerator as Multiplication;
						combined = (Fraction)combined.Apply (numeratorAsProduct, x => x.MoveRightUntilGrouped(factor, numeratorAsProduct.RightChild));
						Node parentOnce = combined.GetParentOf (factor);
						// Radical case: √3/2 is multiplied by √3/√3; the grouped √3·√3 is
						// evaluated and the radical cancelled to give 3, while the denominator
						// becomes 2·√3 simplified, giving 3/(2√3). A rationalizer that is a power
						// is first moved inside the radical.
						if (factor is Radical) {
							Exponentiation exponentiatedRationalizer = rationalizer as Exponentiation;
							if (exponentiatedRationalizer != null) {
								rationalizer = exponentiatedRationalizer.MoveExponentIntoRadical ();
							}
							Node newNumerator = ((Exponentiation)((Multiplication)parentOnce).Evaluate (so)).CancelWithRadical ();
							Node newDenominator = new Multiplication (Denominator, rationalizer);
							newDenominator = newDenominator.Simplify ();
							combined = (Fraction)combined.Apply (parentOnce, x => newNumerator);
							Node parentTwice = combined.GetParentOf (Denominator);
							combined = (Fraction)combined.Apply (parentTwice, x => newDenominator);
						} else {
							// Sum case: the grouped product is expanded with FOIL, one product
							// term is reordered, like factors are combined and −1 factors are
							// shown as implied negatives; the expansion and the following
							// simplification are two explained steps.
							Node newNumerator = ((Multiplication)parentOnce).FOIL();
							if (!newNumerator.Error) {
								newNumerator = newNumerator.Apply((Multiplication)((Addition)((Addition)newNumerator).LeftChild).RightChild, x => x.Commute());
								newNumerator = newNumerator.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep());
								newNumerator = newNumerator.ApplyCompletely<Multiplication>(x => x.SetImpliedNegativeOne(true));
							}
							Fraction expanded = (Fraction)combined.Apply (parentOnce, x => newNumerator);
							expanded = (Fraction)expanded.SkipIntermediateSteps(
								combined, new Explanation("Expand the numerator using the FOIL method."), combined.Difficulty);
							return (Fraction)((Fraction)expanded.Apply(newNumerator, x => x.Simplify()))
								.SkipIntermediateSteps(expanded, new Explanation("Simplify."), combined.Difficulty);
						}

						return (Fraction)combined.MakeMoreDetail(
							replace, new Explanation("Simplify."));
					}
			}
			return MakeError (new Solver.Solver2.Explanations.Explanation("Numerator of {0} is neither a radical nor a sum with one addend a radical", this));
		}

		// Looks for square roots in the denominator and then rationalizes all trees.
		internal Fraction RationalizeDenominator (SimplifyOptions so = null) {
			// radIndex stays 2 unless the denominator is itself a radical, in which case its index
			// is used; a non-rational index makes radIndex null and goes straight to the final
			// error.
			Radical denomAsRad = Denominator as Radical;
			RationalNumber radIndex = new RationalNumber (2);
			if (denomAsRad != null) {
				radIndex = denomAsRad.Index as RationalNumber;
			}
			if (radIndex != null)
                {
                    // A variable-free radical denominator with an index above 5 is refused.
                    if (!(Denominator.Any(x => x is Variable)) && (Denominator is Radical) && (radIndex.Value > 5))
                    {
                        return MakeError (new Solver.Solver2.Explanations.Explanation("Denominator of {0} is neither a radical nor a sum with one addend a radical"));
                    }
                    // Term count of the denominator before rationalising; a result whose
                    // denominator still holds a radical and has more terms than this is rejected,
                    // so a rewrite that lengthens the denominator without clearing its radical is
                    // not offered.
                    int denominatorTermLength = Denominator.EnumerateOver<Addition>().Count() + 1;
                    // As in RationalizeNumerator, the first factor with a rationalizer decides the
                    // rewrite. For 1/√2 the numerator becomes √2 and √2·√2 evaluates and cancels
                    // to 2, giving √2/2.
                    foreach (Node factor in Denominator.EnumerateOver<Multiplication>()) {
							Node rationalizer = factor.GetRationalizer ();
							if (!rationalizer.Error) {
								Multiplication replace = InsertRightMultiplicationIdentityAsFraction (rationalizer);
								Fraction combined = replace.CombineFractions ();
								Multiplication denominatorAsProduct = combined.Denominator as Multiplication;
								combined = (Fraction)combined.Apply (denominatorAsProduct, x => x.MoveRightUntilGrouped(factor, denominatorAsProduct.RightChild));
								Node parentOnce = combined.GetParentOf (factor);
								if (factor is Radical) {
									Exponentiation exponentiatedRationalizer = rationalizer as Exponentiation;
									if (exponentiatedRationalizer != null) {
										rationalizer = exponentiatedRationalizer.MoveExponentIntoRadical ();
									}
									Node newNumerator = new Multiplication (Numerator, rationalizer).Simplify ();
									Node newDenominator = ((Exponentiation)((Multiplication)parentOnce).Evaluate(so)).CancelWithRadical ();

									combined = (Fraction)combined.Apply (parentOnce, x => newDenominator);
									Node parentTwice = combined.GetParentOf (Numerator);
									combined = (Fraction)combined.Apply (parentTwice, x => newNumerator);
								} else {
									// Binomial case: for a denominator such as 1+√2, the grouped
									// product is expanded with FOIL into one denominator, which is
									// then simplified in a second explained step.
									Node newDenominator = ((Multiplication)parentOnce).FOIL();
									if (!newDenominator.Error) {
										newDenominator = newDenominator.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep());
										newDenominator = newDenominator.ApplyCompletely<Multiplication>(x => x.SetImpliedNegativeOne(true));
									}
									Fraction expanded = (Fraction)combined.Apply (parentOnce, x => newDenominator);
									expanded = (Fraction)expanded.SkipIntermediateSteps(
										combined, new Explanation("Expand the denominator using the FOIL method."), combined.Difficulty);
									Node result = expanded.Apply(newDenominator, x => x.Simplify());
									result = result.SkipIntermediateSteps(expanded,
										new Explanation("Simplify."), combined.Difficulty);
									if (((Fraction)result).Denominator.Any (x => x is Radical) && ((Fraction)result).Denominator.EnumerateOver<Addition> ().Count () + 1 > denominatorTermLength) {
									return MakeError("Denominator still contains a radical.");
									}
									return (Fraction)result;
								}
							if (combined.Denominator.Any (x => x is Radical) && combined.Denominator.EnumerateOver<Addition> ().Count () + 1 > denominatorTermLength) {
								return MakeError("Denominator still contains a radical.");
							}
							return (Fraction)combined.MakeMoreDetail(
									replace, new Solver.Solver2.Explanations.Explanation("Simplify."));
						}
				}
			}
			return MakeError (new Solver.Solver2.Explanations.Explanation("Denominator of {0} is neither a radical nor a sum with one addend a radical"));
		}

		/// <summary>Inserts a right identity (multiplicati == 1) into the fraction that will make the denominator real.</summary>
		/// <returns>A new fraction with a right multiplication identity that makes the denominator real.</returns>
		internal Fraction MakeDenominatorReal (SimplifyOptions so = null) {
			// Pure i denominator: multiply by i/i, combine, evaluate the denominator's i·i and
			// simplify the power of i, so 3/i → (3·i)/(i·i) → 3i/i² → 3i/(−1).
			if (Denominator is Imaginary) {
				Multiplication insertRightIdentity = InsertRightMultiplicationIdentityAsFraction (Imaginary.Unit);
				insertRightIdentity = (Multiplication)insertRightIdentity.SkipIntermediateSteps (
					this, new Solver.Solver2.Explanations.Explanation("Multiply by {1} to make the denominator of {0} real.",
						insertRightIdentity.LeftChild, insertRightIdentity.RightChild));

				Fraction combined1 = insertRightIdentity.CombineFractions ();
				Fraction combined = (Fraction)combined1.Apply (combined1.Denominator as Multiplication,
					x => x.Evaluate (so));
				return (Fraction)combined.Apply (combined.Denominator as Exponentiation, x => x.SimplifyImaginaryPower (true))
					.SkipIntermediateSteps (insertRightIdentity, new Explanation ("Multiply denominators to yield a fraction with a real denominator."));
			} else {
				// Otherwise the denominator is matched against a+bi with a and b rational, b ≠ 0
				// and a allowed to be absent, so 4i and 3+4i both qualify.
				MatchObject mo = new MatchObject ();
				mo.AddRuleIsType<RationalNumber> ("a", null);
				mo.MakeOptional (new Variable ("a"));
				mo.AddRuleIsType<RationalNumber>("b", x => !x.Equals(RationalNumber.Zero));

				MatchObject match = ComplexNumberRule.Match (Denominator, mo).FirstOrDefault();
				if (match != null) {
					Fraction ret = this;
					// The match may have rewritten the denominator into the a+bi shape; that form
					// is substituted first so the later steps work on it.
					if (match.Steps != Denominator) {
						ret = (Fraction) this.Apply (Denominator, x => match.Steps);
					}
                    match.TryGetMatch("b", out RationalNumber matchB);
                    // No a bound means the denominator is b·i: multiply by i/i, regroup (b·i)·i as
                    // b·(i·i), and simplify i² to −1, so 2/(4i) ends with denominator 4·(−1).
                    if (!match.TryGetMatch("a", out RationalNumber matchA))  {
						Multiplication insertRightIdentity = ret.InsertRightMultiplicationIdentityAsFraction (Imaginary.Unit);
						insertRightIdentity = (Multiplication)insertRightIdentity.SkipIntermediateSteps (
							this, new Solver.Solver2.Explanations.Explanation("Multiply by {1} to make the denominator of {0} real.",
								insertRightIdentity.LeftChild, insertRightIdentity.RightChild));
						Fraction combined = insertRightIdentity.CombineFractions ();
						Fraction denomAssoc = (Fraction)combined.Apply (combined.Denominator as Multiplication,
							x => x.AssociateRight ());
						Fraction denomAssocMult = (Fraction)denomAssoc.Apply (((Multiplication)denomAssoc.Denominator).RightChild as Multiplication,
							x => x.Evaluate (so));
						return (Fraction)denomAssocMult.Apply (((Multiplication)denomAssocMult.Denominator).RightChild as Exponentiation,
							x => x.SimplifyImaginaryPower (true)).SkipIntermediateSteps (insertRightIdentity,
							new Solver.Solver2.Explanations.Explanation("Multiply denominators to yield a fraction with real denominator."));
					} else {
						// With a bound, multiply by the conjugate (a − bi)/(a − bi), FOIL the
						// denominator and simplify: for 1/(3+4i) the denominator is (3+4i)(3−4i) =
						// 9 + 16 = 25.
						Addition diff = new Addition (
							matchA,
							new Multiplication (matchB, new Imaginary ()).Negate ()
						);
						Multiplication insertRightIdentity = ret.InsertRightMultiplicationIdentityAsFraction (diff);
						insertRightIdentity = (Multiplication)insertRightIdentity.SkipIntermediateSteps (
							this, new Solver.Solver2.Explanations.Explanation("Multiply by {1} to make the denominator of {0} real.",
								insertRightIdentity.LeftChild, insertRightIdentity.RightChild));
						Fraction combined = insertRightIdentity.CombineFractions ();
						Fraction combined2 = (Fraction)combined.Apply (combined.Denominator as Multiplication,
							x => x.FOILAndCombine (so));
						return (Fraction)combined2.Apply (combined2.Denominator,
							x => x.Simplify ());
					}
				} else {
					return MakeError (new Solver.Solver2.Explanations.Explanation("Denominator of {0} could not be made real"));
				}
			}
		}

		/// <summary>
		/// Normalises the sign and term order of every product factor, then cancels a −1 pair
		/// across the bar and moves a remaining −1 in front. Unless ForceArrange is set, the sort
		/// direction is decided by a vote: each sum or power factor that already matches its
		/// descending sorted form adds one, each that matches its ascending form subtracts one, so
		/// a factor equal to both counts zero; a total of zero or more keeps descending order.
		/// </summary>
		internal Node SortAndEliminateNegatives (SimplifyOptions so = null) {
			Node retval = this;
			bool force = (so != null && so.ForceArrange);
			bool descend = true;
			if (!force) {
				int numSortDown = 0;
				foreach (Node factor in Numerator.EnumerateOver<Multiplication>()) {
					Addition add = factor as Addition;
					if (add != null) {
						if (add.Equals (add.GetSortedForm (true, false))) {
							numSortDown++;
						}
						if (add.Equals (add.GetSortedForm (false, false))) {
							numSortDown--;
						}
					}

					Exponentiation exp = factor as Exponentiation;
					if (exp != null) {
						if (exp.Equals (exp.GetSortedForm (true, false))) {
							numSortDown++;
						}
						if (exp.Equals (exp.GetSortedForm (false, false))) {
							numSortDown--;
						}
					}
				}
				foreach (Node factor in Denominator.EnumerateOver<Multiplication>()) {
					Addition add = factor as Addition;
					if (add != null) {
						if (add.Equals (add.GetSortedForm (true, false))) {
							numSortDown++;
						}
						if (add.Equals (add.GetSortedForm (false, false))) {
							numSortDown--;
						}
					}

					Exponentiation exp = factor as Exponentiation;
					if (exp != null) {
						if (exp.Equals (exp.GetSortedForm (true, false))) {
							numSortDown++;
						}
						if (exp.Equals (exp.GetSortedForm (false, false))) {
							numSortDown--;
						}
					}
				}
				descend = numSortDown >= 0;
			}

			// Each side's factors are sorted and have a leading negative factored out, then that
			// side's −1 factors are combined, numerator before denominator.
			foreach (Node factor in Numerator.EnumerateOver<Multiplication>()) {
				if (force) {
					retval = retval.Apply (factor, x => x.ForceArrangeAndFactorLeadingNegativeStep ());
				} else {
					retval = retval.Apply (factor, x => x.SortAndFactorLeadingNegativeStep (descend));
				}
			}
			retval = retval.Apply (((Fraction)retval).Numerator, x => x.ApplyCompletely<Node>(y => y.CombineNegativeOnesStep(so)));
			foreach (Node factor in Denominator.EnumerateOver<Multiplication>()) {
				if (force) {
					retval = retval.Apply (factor, x => x.ForceArrangeAndFactorLeadingNegativeStep ());
				} else {
					retval = retval.Apply (factor, x => x.SortAndFactorLeadingNegativeStep (descend));
				}
			}
			retval = retval.Apply (((Fraction)retval).Denominator, x => x.ApplyCompletely<Node>(y => y.CombineNegativeOnesStep(so)));

			// A −1 on both sides cancels first, so −x/−y becomes x/y; a single leftover −1 is then
			// moved in front. A step that fails leaves the current form.
			Fraction cancelretval = ((Fraction)retval).CancelNegativeOnesStep();
			if (!cancelretval.Error) {
				retval = cancelretval;
			}
			Node moveRetVal = ((Fraction)retval).MoveNegativeOneOutStep();
			if (!moveRetVal.Error) {
				retval = moveRetVal;
			}

			return retval;
		}

		/// <summary>
		/// Splits each negative rational factor into −1 times its size, then cancels a −1 pair or
		/// moves a single −1 in front: (−2x)/(−3) → 2x/3, explained as two negatives dividing to a
		/// positive, and (−2x)/3 → −(2x/3), explained as moving the negative. If nothing changed,
		/// this instance is returned.
		/// </summary>
		internal Node EliminateNegatives () {
			Node replace = this;
			foreach (Node factor in Numerator.EnumerateOver<Multiplication>()) {
				if (factor is RationalNumber && factor.IsNegative()) {
					replace = replace.Apply(factor, x => x.SortAndFactorLeadingNegativeStep());
				}
			}
			foreach (Node factor in Denominator.EnumerateOver<Multiplication>()) {
				if (factor is RationalNumber && factor.IsNegative()) {
					replace = replace.Apply(factor, x => x.SortAndFactorLeadingNegativeStep());
				}
			}
			// The reason starts as the cancel explanation and is replaced only when a −1 is moved
			// out front.
			string reason = "Dividing two negative values results in a positive value.";
			Fraction cancelretval = ((Fraction)replace).CancelNegativeOnesStep();
			if (!cancelretval.Error) {
				replace = cancelretval;
			}
			Node moveRetVal = ((Fraction)replace).MoveNegativeOneOutStep();
			if (!moveRetVal.Error) {
				replace = moveRetVal;
				reason = "Move the negative in front of the fraction.";
			}
			if (replace != this) {
				return replace.SkipIntermediateSteps(this, reason);
			}
			return replace;
		}

		/// <summary>
		/// Rewrites 1/sec(x) as cos(x) through Transform with the static pattern pair.
		/// </summary>
		internal Node TransformOneOverSecToCos() {
			return Transform(OneOverSec, Cosx, new Explanation("Reciprocal identities."));
		}
		/// <summary>
		/// Rewrites 1/csc(x) as sin(x).
		/// </summary>
		internal Node TransformOneOverCscToSin()
        {
			return Transform(OneOverCsc, Sinx, new Explanation("Reciprocal identities."));
        }

		/// <summary>
		/// Rewrites sin(x)/tan(x) as cos(x), since tan = sin/cos.
		/// </summary>
		internal Node TransformSinOverTanToCos()
        {
			return Transform(SinOverTan, Cosx, new Explanation("Reciprocal identities."));
        }

		/// <summary>
		/// Rewrites cos(x)/cot(x) as sin(x), since cot = cos/sin.
		/// </summary>
		internal Node TransformCosOverCotToSin()
        {
			return Transform(CosOverCot, Sinx, new Explanation("Reciprocal identities."));
        }

		/// <summary>
		/// This and the six Transform rules after it are the ones SimplifyStepInternal tries, in
		/// this same order, unless double angles are preferred expanded.
		/// </summary>
		internal Node TransformTwoTanOverOneMinusTanSqrToTanTwo()
        {
			return Transform(TwoTanOverOneMinusTanSqr, TanTwo, new Explanation("Apply the tangent double-angle identity."));
        }

		internal Node TransfromInverseTanTripleAngle()
        {
			return Transform (TanTripleAnlgeGoal, TanTripleAnlgeStart, new Explanation("Apply the tangent triple-angle identity."));
        }

		internal Node TransfromExpandedCscToCscTripleAngle()
		{
			return Transform (CscTripleAnlgeGoal, CscTripleAnlgeStart, new Explanation("Expand csc(3x)."));
		}

		internal Node TransfromExpandedSecToSecDoubleAngle()
        {
			return Transform (OneOverCosSquareMinueSinSquare, SecDoubleAngle, new Explanation("Combine to sec(2x)."));
		}

		internal Node TransfromExpandedSecToSecTripleAngle()
		{
			return Transform(SecOverTwoCosDoubleAngleMinusOne, SecTripleAngle, new Explanation("Combine sec(3x)."));
		}

		internal Node TransfromExpandedCotToCotDoubleAngle()
		{
			return Transform(CotDoubleAnlgeGoal, CotDoubleAnlgeStart, new Explanation("Combine cot(2x)."));
		}

		internal Node TransfromExpandedCotToCotTripleAngle()
        {
			return Transform(CotTripleAnlgeGoal, CotTripleAnlgeStart, new Explanation("Combine cot(3x)."));
        }

		/// <summary>
		/// Finds something to cancel between one numerator factor and one denominator factor and
		/// cancels it from the whole fraction; returns this instance when nothing is found. Equal
		/// factors cancel directly. Otherwise a numeric common divisor is sought, treating a sum by
		/// its monomial GCD, and failing that a shared base of powers.
		/// </summary>
		internal Fraction CancelIfPossible (Node numFactor, Node denomFactor) {
			Node factorToCancel = null;

			if (numFactor.Equals(denomFactor)) {
				return Cancel(numFactor, denomFactor);
			}

            RationalNumber numRN = numFactor as RationalNumber;
            RationalNumber denomRN = denomFactor as RationalNumber;
			Addition numAsAddition = numFactor as Addition;
			Addition denomAsAddition = denomFactor as Addition;

			// A sum stands in for its numeric content: with 2x+4 on top, if its monomial GCD is 2
			// it is compared with the denominator as the number 2.
			if (numAsAddition != null) {
				RationalNumber gcd = Node.MonomialGCD (numAsAddition) as RationalNumber;
				if (gcd != null) {
					numRN = gcd;
				}
			}

			if (denomAsAddition != null) {
				RationalNumber gcd = Node.MonomialGCD (denomAsAddition) as RationalNumber;
				if (gcd != null) {
					denomRN = gcd;
				}
			}

			// Both numbers must be integers. For 6 and 4 the GCD is 2; when both are negative, as
			// with −4 and −6, the factor becomes −2 so both signs cancel. A GCD of 1 leaves
			// nothing to cancel here.
			if (numRN != null && numRN.IsInteger () && denomRN != null && denomRN.IsInteger ()) {
				Node gcd = Node.GCD (numRN, denomRN);
				if (denomRN.IsNegative () && numRN.IsNegative ()) {
					// Make gcd negative to factor out.
					gcd = gcd.Negate ();
				}

				if (!gcd.Equals (RationalNumber.One)) {
					factorToCancel = gcd;
				}
			}
			// Powers of one base: with integer exponents the smaller power is cancelled, so
			// x^5/x^3 cancels x^3 and x^5/x cancels x, an exponent of 1 giving the bare base; with
			// a non-integer exponent on either side, the base raised to the denominator's exponent
			// is cancelled.
			if (factorToCancel == null) {
				Exponentiation numFactorAsExpo = numFactor.ToExponentiation ();
				Exponentiation denomFactorAsExpo = denomFactor.ToExponentiation ();
				RationalNumber numExponentAsInteger = numFactorAsExpo.Exponent as RationalNumber;
				RationalNumber denomExponentAsInteger = denomFactorAsExpo.Exponent as RationalNumber;
				if (numExponentAsInteger != null && numExponentAsInteger.IsInteger () && denomExponentAsInteger != null &&
					denomExponentAsInteger.IsInteger () && numFactorAsExpo.Base.Equals(denomFactorAsExpo.Base)) {
					factorToCancel = numFactorAsExpo.Base;
					if (!numExponentAsInteger.Equals (RationalNumber.One) && !denomExponentAsInteger.Equals (RationalNumber.One)) {
						RationalNumber minOfExponents = RationalNumber.Min (numExponentAsInteger, denomExponentAsInteger);
						if (!minOfExponents.Equals (RationalNumber.One)) {
							factorToCancel = new Exponentiation (factorToCancel, minOfExponents);
						}
					}
				} else if (numFactorAsExpo.Base.Equals (denomFactorAsExpo.Base)) {
					factorToCancel = numFactorAsExpo.Base;
					Node denomExpo = denomFactorAsExpo.Exponent;
					if (!denomExpo.Equals (RationalNumber.One)) {
						factorToCancel = new Exponentiation (factorToCancel, denomExpo);
					}
				}
			}

			// ±1 is never cancelled. The whole numerator, then the whole denominator, must let the
			// factor be pulled out as factor·rest before Cancel works on the two left children, so
			// (6x)/(4y) goes through (2·3x)/(2·2y) to 3x/2y.
			if (factorToCancel != null && !factorToCancel.Equals(RationalNumber.One) && !factorToCancel.Equals(RationalNumber.NegativeOne)) {

				Fraction returnFromCancel = this;
				if (!returnFromCancel.Numerator.FactorOut (factorToCancel).Error) {

					returnFromCancel = (Fraction)returnFromCancel.Apply (returnFromCancel.Numerator, x => x.FactorOut (factorToCancel));

					if (!returnFromCancel.Denominator.FactorOut (factorToCancel).Error) {

						returnFromCancel = (Fraction)returnFromCancel.Apply (returnFromCancel.Denominator, x => x.FactorOut (factorToCancel));

						returnFromCancel = returnFromCancel.Cancel (((Multiplication)returnFromCancel.Numerator).LeftChild,
							((Multiplication)returnFromCancel.Denominator).LeftChild);
					}

					return returnFromCancel;
				}
			}

			return this;
		}

		/// <summary>
		/// Same search as CancelIfPossible, but the result is tidied: a leftover denominator of 1
		/// is dropped and a leftover −1 becomes a leading negative, so x/x can end as 1 and
		/// (2x)/(−2) as −x. Even when nothing cancels, a fraction already over 1 or −1 is tidied
		/// the same way.
		/// </summary>
		internal Node CancelIfPossibleApplyId (Node numFactor, Node denomFactor) {
			Node factorToCancel = null;

			if (numFactor.Equals(denomFactor)) {
				Fraction replace = Cancel(numFactor, denomFactor);
				Node applyIdOrAnnihilator = replace;
				if (replace.Denominator.Equals(RationalNumber.One)) {
					applyIdOrAnnihilator = replace.ApplyRightIdentity().FindAndSkipStep(replace);
				}
				if (replace.Denominator.Equals(RationalNumber.NegativeOne)) {
					applyIdOrAnnihilator= replace.MoveNegativeOneFromDenominator();
				}
				return applyIdOrAnnihilator;
			}

			RationalNumber numRN = numFactor as RationalNumber;
			RationalNumber denomRN = denomFactor as RationalNumber;
			Addition numAsAddition = numFactor as Addition;
			Addition denomAsAddition = denomFactor as Addition;

			if (numAsAddition != null) {
				RationalNumber gcd = Node.MonomialGCD (numAsAddition) as RationalNumber;
				if (gcd != null) {
					numRN = gcd;
				}
			}

			if (denomAsAddition != null) {
				RationalNumber gcd = Node.MonomialGCD (denomAsAddition) as RationalNumber;
				if (gcd != null) {
					denomRN = gcd;
				}
			}

			if (numRN != null && numRN.IsInteger () && denomRN != null && denomRN.IsInteger ()) {
				Node gcd = Node.GCD(numRN, denomRN);
				if (denomRN.IsNegative () && numRN.IsNegative ()) {
					// Make gcd negative to factor out.
					gcd = gcd.Negate ();
				}

				if (!gcd.Equals (RationalNumber.One)) {
					factorToCancel = gcd;
				}
			}
			if (factorToCancel == null) {
				Exponentiation numFactorAsExpo = numFactor.ToExponentiation ();
				Exponentiation denomFactorAsExpo = denomFactor.ToExponentiation ();
				RationalNumber numExponentAsInteger = numFactorAsExpo.Exponent as RationalNumber;
				RationalNumber denomExponentAsInteger = denomFactorAsExpo.Exponent as RationalNumber;
                if (numExponentAsInteger != null && numExponentAsInteger.IsInteger() && denomExponentAsInteger != null &&
                    denomExponentAsInteger.IsInteger() && numFactorAsExpo.Base.Equals(denomFactorAsExpo.Base))
                {
                    factorToCancel = numFactorAsExpo.Base;
                    if (!numExponentAsInteger.Equals(RationalNumber.One) && !denomExponentAsInteger.Equals(RationalNumber.One))
                    {
                        RationalNumber minOfExponents = RationalNumber.Min(numExponentAsInteger, denomExponentAsInteger);
                        if (!minOfExponents.Equals(RationalNumber.One)) {
							factorToCancel = new Exponentiation (factorToCancel, minOfExponents);
						}
					}
				} else if (numFactorAsExpo.Base.Equals (denomFactorAsExpo.Base)) {
					factorToCancel = numFactorAsExpo.Base;
					Node denomExpo = denomFactorAsExpo.Exponent;
					if (!denomExpo.Equals (RationalNumber.One)) {
						factorToCancel = new Exponentiation (factorToCancel, denomExpo);
					}
				}
			}
			Node failReturn = this;
			if (factorToCancel != null && !factorToCancel.Equals(RationalNumber.One) && !factorToCancel.Equals(RationalNumber.NegativeOne)) {

				Fraction returnFromCancel = this;

				returnFromCancel = returnFromCancel.Apply (returnFromCancel.Numerator, x => x.FactorOut (factorToCancel)) as Fraction;
				if (returnFromCancel == null) {
					return this;
				}
				Fraction numeratorFactored = returnFromCancel;
				returnFromCancel = returnFromCancel.Apply (returnFromCancel.Denominator, x => x.FactorOut (factorToCancel))
					as Fraction;
				if (returnFromCancel == null) {
					return this;
				}

				returnFromCancel = returnFromCancel.Cancel (((Multiplication)returnFromCancel.Numerator).LeftChild,
					((Multiplication)returnFromCancel.Denominator).LeftChild);

				failReturn = returnFromCancel;

				if (returnFromCancel.Denominator.Equals(RationalNumber.One)) {
					failReturn = returnFromCancel.ApplyRightIdentity();
				}
				if (returnFromCancel.Denominator.Equals(RationalNumber.NegativeOne)) {
					failReturn = returnFromCancel.MoveNegativeOneFromDenominator();
				}


				failReturn.MakeMoreDetail(numeratorFactored, returnFromCancel.Explanation, returnFromCancel.Difficulty, true);
			} else {

				Fraction fractFail = (Fraction)failReturn;
				if (fractFail.Denominator.Equals(RationalNumber.One)) {
					failReturn = fractFail.ApplyRightIdentity();
				}
				if (fractFail.Denominator.Equals(RationalNumber.NegativeOne)) {
					failReturn = fractFail.MoveNegativeOneFromDenominator();
				}
			}
			return failReturn;
		}

		/// <summary>
		/// Tries cancelling four ways and returns the first that changes the fraction, tested by
		/// reference: as given; with the numerator factor sorted; with the denominator factor
		/// sorted; with both sorted. So (x+1)/(1+x) cancels once one side is put in the same order
		/// as the other.
		/// </summary>
		internal Fraction CancelIfPossibleTrySorting (Node numFactor, Node denomFactor) {
			Fraction retval = CancelIfPossible (numFactor, denomFactor);
			if (retval != this) {
				return retval;
			}

			Node numSorted = numFactor.GetSortedForm ();
			Fraction replaceNumFirst = (Fraction)Apply(numFactor, x => numSorted);
			retval = replaceNumFirst.CancelIfPossible (numSorted, denomFactor);
			if (retval != replaceNumFirst) {
				return retval;
			}

			Node denomSorted = denomFactor.GetSortedForm ();
			Fraction replaceDenomFirst = (Fraction)Apply(denomFactor, x => denomSorted);
			retval = replaceDenomFirst.CancelIfPossible (numFactor, denomSorted);
			if (retval != replaceDenomFirst) {
				return retval;
			}

			replaceNumFirst = (Fraction)Apply(numFactor, x => numSorted);
			replaceNumFirst = (Fraction)replaceNumFirst.Apply(denomFactor, x => denomSorted);
			retval = replaceNumFirst.CancelIfPossible (numFactor, denomSorted);
			if (retval != replaceNumFirst) {
				return retval;
			}

			return this;
		}

		/// <summary>
		/// ApplyId counterpart of CancelIfPossibleTrySorting, with the same four attempts in the
		/// same order.
		/// </summary>
		internal Node CancelIfPossibleTrySortingApplyId(Node numFactor, Node denomFactor) {
			Node retval = CancelIfPossibleApplyId(numFactor, denomFactor);
			if (retval != this) {
				return retval;
			}

			Node numSorted = numFactor.GetSortedForm();
			Fraction replaceNumFirst = (Fraction)Apply(numFactor, x => numSorted);
			retval = replaceNumFirst.CancelIfPossibleApplyId(numSorted, denomFactor);
			if (retval != replaceNumFirst) {
				return retval;
			}

			Node denomSorted = denomFactor.GetSortedForm();
			Fraction replaceDenomFirst = (Fraction)Apply(denomFactor, x => denomSorted);
			retval = replaceDenomFirst.CancelIfPossibleApplyId(numFactor, denomSorted);
			if (retval != replaceDenomFirst) {
				return retval;
			}

			replaceNumFirst = (Fraction)Apply(numFactor, x => numSorted);
			replaceNumFirst = (Fraction)replaceNumFirst.Apply(denomFactor, x => denomSorted);
			retval = replaceNumFirst.CancelIfPossibleApplyId(numFactor, denomSorted);
			if (retval != replaceNumFirst) {
				return retval;
			}

			return this;
		}

		/// <summary>
		/// After sorting fails, tries factoring a negative out of one factor at a time.
		/// RemoveNegative rewrites the factor; when the result is a product led by −1, its right
		/// child is offered for cancelling, so if 1−x becomes −1·(x−1) it can cancel against a
		/// denominator x−1, leaving the −1 behind.
		/// </summary>
		internal Fraction CancelIfPossibleTrySortingTryNegating (Node numFactor, Node denomFactor) {
			Fraction retval = CancelIfPossibleTrySorting (numFactor, denomFactor);
			if (retval != this) {
				return retval;
			}

			Node numNegated = numFactor.RemoveNegative ();
			Node numNegatedStripped = numNegated;
			Multiplication multNum = numNegated as Multiplication;
			if (multNum != null && multNum.LeftChild.Equals (RationalNumber.NegativeOne)) {
				numNegatedStripped = multNum.RightChild;
			}
			Fraction replaceNumFirst = (Fraction)Apply(numFactor, x => numNegated);
			replaceNumFirst = replaceNumFirst.RemoveExtraParentheses ();
			retval = replaceNumFirst.CancelIfPossibleTrySorting (numNegatedStripped, denomFactor);
			if (retval != replaceNumFirst) {
				return retval;
			}

			// Then the same for the denominator factor, starting again from this fraction rather
			// than from the numerator attempt.
			Node denomNegated = denomFactor.RemoveNegative ();
			Node denomNegatedStripped = denomNegated;
			Multiplication multDenom = denomNegated as Multiplication;
			if (multDenom != null && multDenom.LeftChild.Equals (RationalNumber.NegativeOne)) {
				denomNegatedStripped = multDenom.RightChild;
			}
			replaceNumFirst = (Fraction)Apply(denomFactor, x => denomNegated);
			replaceNumFirst = replaceNumFirst.RemoveExtraParentheses ();
			retval = replaceNumFirst.CancelIfPossibleTrySorting (numFactor, denomNegatedStripped);
			if (retval != replaceNumFirst) {
				return retval;
			}

			return this;
		}

		/// <summary>
		/// ApplyId counterpart of CancelIfPossibleTrySortingTryNegating; here both negation
		/// attempts run only when RemoveNegative on the numerator factor succeeds.
		/// </summary>
		internal Node CancelIfPossibleTrySortingTryNegatingApplyId(Node numFactor, Node denomFactor) {
			Node retval = CancelIfPossibleTrySortingApplyId(numFactor, denomFactor);
			if (retval != this) {
				return retval;
			}

			Node numNegated = numFactor.RemoveNegative();
			if (!numNegated.Error) {
				Node numNegatedStripped = numNegated;
				Multiplication multNum = numNegated as Multiplication;
				if(multNum != null && multNum.LeftChild.Equals(RationalNumber.NegativeOne)) {
					numNegatedStripped = multNum.RightChild;
				}
				Fraction replaceNumFirst = (Fraction)Apply(numFactor, x => numNegated);
				replaceNumFirst = replaceNumFirst.RemoveExtraParentheses();
				retval = replaceNumFirst.CancelIfPossibleTrySortingApplyId(numNegatedStripped, denomFactor);
				if (retval != replaceNumFirst) {
					return retval;
				}

				Node denomNegated = denomFactor.RemoveNegative();
				Node denomNegatedStripped = denomNegated;
				Multiplication multDenom = denomNegated as Multiplication;
				if (multDenom != null && multDenom.LeftChild.Equals(RationalNumber.NegativeOne)) {
					denomNegatedStripped = multDenom.RightChild;
				}
				replaceNumFirst = (Fraction)Apply(denomFactor, x => denomNegated);
				replaceNumFirst = replaceNumFirst.RemoveExtraParentheses();
				retval = replaceNumFirst.CancelIfPossibleTrySortingApplyId(numFactor, denomNegatedStripped);
				if (retval != replaceNumFirst) {
					return retval;
				}
			}

			return this;
		}

		/// <summary>
		/// Cancels a top-level i factor in the numerator against one in the denominator, taking the
		/// first of each, so (3·i)/(2·i) gives 3/2; a side without one returns an error.
		/// </summary>
		internal Node CancelImaginaries() {

			Imaginary imag = Imaginary.Unit;
			Node imagNum = null;
			Node imagDenom = null;

			foreach (Node factor in Numerator.EnumerateOver<Multiplication>()) {
				if (factor.Equals(imag)) {
					imagNum = factor;
					break;
				}
			}
			if (imagNum == null) {
				return MakeError("No imaginary found in numerator.");
			}
			foreach (Node factor in Denominator.EnumerateOver<Multiplication>()) {
				if (factor.Equals(imag)) {
					imagDenom = factor;
					break;
				}
			}
			if (imagDenom == null) {
				return MakeError("No imaginary found in denominator.");
			}
			Fraction cancelled =  Cancel(imagNum, imagDenom);
			return cancelled.MakeMoreDetail(this, cancelled.Explanation, cancelled.Difficulty, true);
		}

		/// <summary>
		/// x/(−1) becomes −x: ToMultiplication gives x·(−1)^−1, that power evaluates to −1, the
		/// product is commuted to −1·x and SetImpliedNegativeOne(false) is applied, all shown as
		/// one step.
		/// </summary>
		internal Multiplication MoveNegativeOneFromDenominator() {
			if (!Denominator.Equals(RationalNumber.NegativeOne)) {
				return Multiplication.MakeError("Denominator does not equal negative one.");
			}
			Multiplication mult = ToMultiplication();
			return (Multiplication)((Multiplication)mult.Apply((Exponentiation)mult.RightChild, x => x.EvaluateRationals()))
				.CommuteMultiplication()
				.SetImpliedNegativeOne(false)
				.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Move the negative one from the denominator of {0}.", this));
		}

		/// <summary>
		/// Prepares an integer fraction for display as a mixed number when it is improper. Traces:
		/// 7/2 → 3 1/2; −7/2 → −(7/2), after which the positive part converts to give −(3 1/2); 4/2
		/// → 2; 2/2 → 1; 2/3 stays. Children that do not become integer rationals return this
		/// unchanged.
		/// </summary>
		internal Node TryConvertToLikeMixedNumber() {
			Fraction simplifiedSelf = Apply(Numerator, x => x.MakeRationalNumber()) as Fraction;
			if (simplifiedSelf == null || simplifiedSelf.Error) {
				return this;
			}
			simplifiedSelf = simplifiedSelf.Apply(simplifiedSelf.Denominator, x => x.MakeRationalNumber()) as Fraction;
			if (simplifiedSelf == null || simplifiedSelf.Error) {
				return this;
			}

			RationalNumber numRN = simplifiedSelf.Numerator as RationalNumber;
			RationalNumber denomRN = simplifiedSelf.Denominator as RationalNumber;

			if (numRN == null || denomRN == null) {
				return this;
			}
			if (!numRN.IsInteger() || !denomRN.IsInteger()) {
				return this;
			}

			// A zero on either side is returned as evaluated, without conversion.
			if (numRN.Equals(RationalNumber.Zero) || denomRN.Equals(RationalNumber.Zero)) {
				return simplifiedSelf;
			}

			// Each negative side is written as −1 times its size so the −1s can be cancelled or
			// moved.
			Fraction reworkSelf = simplifiedSelf;
			if (numRN.IsNegative()) {
				reworkSelf = (Fraction)reworkSelf.Apply(reworkSelf.Numerator, x => x.FactorOut(-1));
			}
			if (denomRN.IsNegative()) {
				reworkSelf = (Fraction)reworkSelf.Apply(reworkSelf.Denominator, x => x.FactorOut(-1));
			}

			// Both negative: the −1 pair cancels and the positive values are read back before
			// converting. One negative: the −1 moves in front and the conversion recurses on the
			// positive fraction to its right.
			if (numRN.IsNegative() && denomRN.IsNegative()) {
				reworkSelf = reworkSelf.CancelNegativeOnesStep();
				simplifiedSelf = (Fraction)reworkSelf.SkipIntermediateSteps(simplifiedSelf);
				numRN = simplifiedSelf.Numerator as RationalNumber;
				denomRN = simplifiedSelf.Denominator as RationalNumber;
			} else if (numRN.IsNegative() || denomRN.IsNegative()) {
				Multiplication returnAfterFactorNegOneOut = (Multiplication)reworkSelf.MoveNegativeOneOutStep();
				returnAfterFactorNegOneOut.SkipIntermediateSteps(simplifiedSelf);
				return returnAfterFactorNegOneOut.Apply((Fraction)returnAfterFactorNegOneOut.RightChild, x => x.TryConvertToLikeMixedNumber());
			}

			if (numRN.Value == denomRN.Value) {
				return simplifiedSelf.CancelNumeratorAndDenominator();
			} else if (numRN.Value < denomRN.Value) {
				return simplifiedSelf;
			} else {
				// An exact multiple reduces to n/1 and then to n; anything else goes to
				// ConvertToMixedNumber.
				if (numRN.Value % denomRN.Value == 0) {
					simplifiedSelf = simplifiedSelf.Reduce();
					return simplifiedSelf.ApplyRightIdentity() ;
				}
				return simplifiedSelf.ConvertToMixedNumber();
			}

		}

		/// <summary>
		/// Converts an improper fraction of positive integers into whole part, remainder and
		/// denominator: 7/2 gives 3, 1 and 2, that is 3 1/2. Zero, negative, non-integer or proper
		/// inputs, and exact multiples such as 6/3, return MixedNumber errors.
		/// </summary>
		internal MixedNumber ConvertToMixedNumber() {
			RationalNumber numAsRN = Numerator as RationalNumber;
			RationalNumber denomAsRN = Denominator as RationalNumber;
			if (numAsRN == null || denomAsRN == null) {
				return MixedNumber.MakeError("Numerator and denominator must be rational numbers.");
			}
			if (!numAsRN.IsInteger() || numAsRN.IsNonPositive() || !denomAsRN.IsInteger() || denomAsRN.IsNonPositive()) {
				return MixedNumber.MakeError("Numerator and denominator must be positive integers.");
			}
			if (numAsRN.Value <= denomAsRN.Value) {
				return MixedNumber.MakeError("Must be improper fraction.");
			}
			// Math.Floor on the decimal quotient gives the whole part (7/2 = 3.5 → 3) and % the
			// remainder (1); values too large for uint make these casts throw OverflowException.
			uint whole = (uint)Math.Floor(numAsRN.Value / denomAsRN.Value);
			uint numerator = (uint)(numAsRN.Value % denomAsRN.Value);
			if (numerator == 0) {
				return MixedNumber.MakeError("Numerator and denominator must not be divisible");
			}

			return new MixedNumber(whole, numerator, (uint)denomAsRN.Value, this, new Solver.Solver2.Explanations.Explanation("Convert to a mixed number.  The denominator ({0}) goes into the numerator ({1}) {2} times with {3} left over.", denomAsRN, numAsRN, whole, numerator));
		}

		/// <summary>
		/// a/b becomes (b/a)^−1 and 1/b becomes b^−1, via GetReciprocal, labelled with the
		/// exponent-axiom difficulty.
		/// </summary>
		internal Exponentiation WriteAsReciprocalToNegOne() {
			Exponentiation retval = new Exponentiation(GetReciprocal(), RationalNumber.NegativeOne);
			retval.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Rewrite {0} as {1}.", this, retval), DifficultyMap.ExponentiationAxiom);
			return retval;
		}

		/// <summary>
		/// Rewrites a fraction of positive integers as a power for log calculations. n/1 drops to n
		/// first. A numerator of 1 or an improper fraction goes through the reciprocal: 1/8 → 8^−1
		/// → (2^3)^−1 → 2^(3·−1) → 2^−3, when 8 is rewritten as 2^3. Other proper fractions share
		/// an exponent: 4/9 → 2²/3² → (2/3)². Any other input uses the base class.
		/// </summary>
		internal override Exponentiation WriteAsExponentiationForLogCalc(SimplifyOptions so = null) {
			Fraction replace = this;

			RationalNumber numAsRN = Numerator as RationalNumber;
			RationalNumber denomAsRN = Denominator as RationalNumber;
			if (numAsRN != null && numAsRN.IsInteger() && numAsRN.IsPositive() && denomAsRN != null &&
				denomAsRN.IsInteger() && denomAsRN.IsPositive()) {
				if (denomAsRN.Equals (RationalNumber.One)) {
					return ApplyRightIdentity ().WriteAsExponentiationForLogCalc();
				} else if (numAsRN.Equals (RationalNumber.One) || numAsRN.Value > denomAsRN.Value) {
					Exponentiation basicReciprocal = WriteAsReciprocalToNegOne();
					Exponentiation simplifiedBase = ((Exponentiation)basicReciprocal.Apply(basicReciprocal.Base, x => x.Simplify().WriteAsExponentiationForLogCalc()))
						.AssociateRightFromExponentiation();
					return (Exponentiation)simplifiedBase.Apply((Multiplication)simplifiedBase.Exponent, x => x.Evaluate(so));
				} else {
					// The integer exponents each number can be written with are intersected, and
					// Last of the sorted intersection is the largest shared one, so 4 and 9 share
					// 2.
					SortedSet<RationalNumber> numPossibleIntegerExponents = numAsRN.GetPossibleIntegerExponents();
					SortedSet<RationalNumber> denomPossibleIntegerExponents = denomAsRN.GetPossibleIntegerExponents();
					IEnumerable<RationalNumber> sharedExponents = numPossibleIntegerExponents.Intersect(denomPossibleIntegerExponents);
					RationalNumber exponent = sharedExponents.Last();
					Exponentiation basicResult = (Exponentiation)((Fraction)((Fraction)replace.Apply(numAsRN, x => x.WriteWithRationalExponent(exponent))).
						Apply(denomAsRN, x => x.WriteWithRationalExponent(exponent)))._FactorRight();
					basicResult = (Exponentiation)basicResult.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, basicResult));
					return basicResult;
				}
			}
			return base.WriteAsExponentiationForLogCalc();
		}

		// (x^2+x) / x -> Factor numerator for quotient rule -> x(x+1)/x -> cancel.
		internal Fraction FactorNumeratorForQuotientRule () {
			// The GCD taken from the numerator's terms must not be 1 and must be a power of the
			// same tree as the denominator, so (x^3 + x^2)/x becomes x^2(x+1)/x, ready for
			// cancelling, while (2x+4)/x is refused because 2 is not a power of x.
			Addition numAsAdd = Numerator as Addition;
			if (numAsAdd == null) {
				return MakeError ("Can only factor for quotient rule when numerator is a sum.");
			}
			Multiplication numFactored = numAsAdd.FactorTermGCD ();
			if (!numFactored.LeftChild.Equals (RationalNumber.One)) {
				if (numFactored.LeftChild.IsPowerOfSameTree(Denominator)) {
					return (Fraction)Apply (numAsAdd, x => numFactored);
				}
			}
			return MakeError ("GCD will not cancel.");
		}

		/// <summary>
		/// Sets up a partial fraction decomposition and hands it to the compound-expression solver.
		/// The fraction must be a rational expression in a single variable with a numerator of
		/// lower degree. The denominator is factored; each linear factor (…)^m contributes
		/// A_k/(…)^i for i = 1..m, and each quadratic one (A_k·x + A_(k+1))/(…)^i; other degrees
		/// fail.
		/// </summary>
		internal Node Apart() {
			if (!IsRationalExpression()) {
				return Addition.MakeError("Apart only works on rational expressions.");
			}

			List<Variable> variables = Enumerate<Variable>().Distinct().ToList();
			if (variables.Count() > 1) {
				return Addition.MakeError("Too many variables.");
			}
			Variable indeterminate = variables[0];

			Node numExpanded = Numerator.ExpandCompletely().GetSortedForm(true);
			Node denomExpanded = Denominator.ExpandCompletely().GetSortedForm(true);

			// Degrees come from fully expanded, sorted children, so an improper fraction such as
			// x^2/(x+1) is refused.
			if (numExpanded.GetPolynomialDegree(indeterminate).Value >= denomExpanded.GetPolynomialDegree(indeterminate).Value) {
				return Addition.MakeError("Num degree >= denom degree");
			}

			Node denomFactored = Denominator.FactorOrExpand().GetSortedForm(true);

			Fraction factoredExpr = (Fraction)Apply(Numerator, x => numExpanded);
			factoredExpr = (Fraction)factoredExpr.Apply(factoredExpr.Denominator, x => denomFactored);
			factoredExpr = (Fraction)factoredExpr.MakeMoreDetail(
				this, new Explanation("Factor the numerator and denominator of {0}.", this));

			List<Node> denomFactors = factoredExpr.Denominator.EnumerateOver<Multiplication>().ToList();
			List<Node> result = new List<Node>();
			// The subscript is raised for each new unknown, so every unknown gets its own
			// subscript.
			int varNum = 0;
			// Trace for (x+1)(x−2)^2: the first factor takes A1; the second takes A2 for (x−2)
			// and, after one more increment, A3 for (x−2)^2. A quadratic x²+1 in first place would
			// take A1 and A2 for A1·x + A2. The factor's exponent is read as the multiplicity.
			foreach (Node factor in denomFactors) {
				varNum++;
				Exponentiation expFactor = factor.ToExponentiation();
				if (expFactor.Base.GetPolynomialDegree(indeterminate).Value == 1) {
					decimal factorMulti = ((RationalNumber)expFactor.Exponent).Value;
					for (int i = 1; i <= factorMulti; i++) {
						Node newNum = expFactor.Base;
						if (i > 1) {
							newNum = new Exponentiation(newNum, i);
							varNum++;
						}
						Variable varLetter = new Variable("A", new RationalNumber(varNum));
						result.Add(new Fraction(varLetter, newNum));
					}
				} else if (expFactor.Base.GetPolynomialDegree(indeterminate).Value == 2) {
					decimal factorMulti = ((RationalNumber)expFactor.Exponent).Value;
					for (int i = 1; i <= factorMulti; i++) {
						Node denom = expFactor.Base;
						if (i > 1) {
							denom = new Exponentiation(denom, i);
							varNum++;
						}
						Variable varLetter1 = new Variable("A", new RationalNumber(varNum));
						varNum = varNum + 1;
						Variable varLetter2 = new Variable("A", new RationalNumber(varNum));
						Addition num = new Addition(
							new Multiplication(varLetter1, indeterminate),
							varLetter2);
						result.Add(new Fraction(num, denom));
					}
				} else {
					return Addition.MakeError(new Solver.Solver2.Explanations.Explanation("Could only factor denominator as {0}", factoredExpr.Denominator));
				}
			}
			// The template sum is shown as a "Write … as …" step after factoring; the
			// partialFractions operator then does the solving, continuing from that step.
			Node addedUp = Addition.MakeFromList(result);
			addedUp = addedUp.SkipIntermediateSteps(factoredExpr, new Explanation("Write {0} as {1}.", factoredExpr, addedUp));
			return ApplyCompoundExprOper(x => x.partialFractions()).SkipIntermediateSteps(addedUp);
		}

		/// <summary>
		/// Expands both children, renames variables with substitution variables so names are
		/// unique, runs the polyDiv compound operator, and substitutes the names back by name; the
		/// whole division is one "Divide … by …" step from the expanded fraction.
		/// </summary>
		internal Node PolynomialDivision() {
			Fraction simpleSelf = this;

			Node expandNum = Numerator.ExpandCompletely();
			if (!expandNum.Error && !expandNum.Equals(Numerator)) {
				simpleSelf = (Fraction)simpleSelf.Apply(simpleSelf.Numerator, x => expandNum);
			}

			Node expandDenom  = simpleSelf.Denominator.ExpandCompletely();
			if (!expandDenom.Error && !expandDenom.Equals(Denominator)) {
				simpleSelf = (Fraction)simpleSelf.Apply(simpleSelf.Denominator, x => expandDenom);
			}

			// attempt to use free variables for any substitutions necessary
			// and get rid of them after completing the steps with the CompExprOper
			Node expandSimpleSelf = simpleSelf;
			HashSet<SubstitutionVariable> subs = Node.GetSubstitutionsForUniquenessWithoutSubscripts(expandSimpleSelf);
			foreach (SubstitutionVariable sub in subs) {
				expandSimpleSelf = SubstitutionVariable.SubstituteIn(sub, expandSimpleSelf);
			}

			expandSimpleSelf = expandSimpleSelf.ApplyCompoundExprOper(x => x.polyDiv());
			foreach (SubstitutionVariable sub in subs) {
				expandSimpleSelf = SubstitutionVariable.SubstituteOutComparingOnlyNames(sub, expandSimpleSelf);
			}

			return expandSimpleSelf.SkipIntermediateSteps(simpleSelf, new Explanation("Divide {0} by {1} to get {2}.", simpleSelf.Numerator, simpleSelf.Denominator, expandSimpleSelf));
		}

		/// <summary>
		/// Long division in one indeterminate, returning quotient + remainder/denominator, or
		/// quotient + 0. Each pass divides leading terms and subtracts. For (x²+3x+2)/(x+1): 1/1
		/// with exponent 2−1 gives x and remainder 2x+2; then 2/1 with exponent 0 gives 2 and
		/// remainder 0; the result is (x+2) + 0.
		/// </summary>
		internal Addition PolynomialDivision(Variable indeterminate) {
			Node quotient = 0;
			Node remainder = Numerator;
			// A degree of −1 stands for the zero polynomial, so a zero denominator is refused.
			RationalNumber denomDegree = Denominator.GetPolynomialDegree(indeterminate);
			if (denomDegree.Equals(RationalNumber.NegativeOne)) {
				return Addition.MakeError("Cannot divide by zero.");
			}
			RationalNumber denomCoeff = Denominator.GetPolynomialCoefficient(indeterminate, denomDegree);

			int numLoops = 0;
			// At most 10 passes; if the remainder's degree still reaches the denominator's after
			// that, an error is returned.
			while (remainder.GetPolynomialDegree(indeterminate).Value >= denomDegree.Value && numLoops < 10) {
				numLoops++;
				Node newTerm;
				// Leading coefficients must divide to an integer: x²/(2x) gives 1/2 and fails.
				RationalNumber coefficient = new Fraction(remainder.GetPolynomialCoefficient(indeterminate, remainder.GetPolynomialDegree(indeterminate)), denomCoeff).EvaluateRationals();
				if (!coefficient.IsInteger()) {
					return Addition.MakeError("Coefficient was not an integer.");
				}
				// The new term's power is the degree difference: 0 gives a bare coefficient, 1 the
				// bare indeterminate, more a power; a coefficient of 1 is not written.
				RationalNumber exponent = new Addition(remainder.GetPolynomialDegree(indeterminate), denomDegree.NegateRational()).EvaluateRationals();
				if (exponent.Equals(RationalNumber.Zero)) {
					newTerm = coefficient;
				} else {
					Node degree;
					if (exponent.Equals(RationalNumber.One)) {
						degree = indeterminate;
					} else {
						degree = new Exponentiation(indeterminate, exponent);
					}
					newTerm = coefficient.Equals(RationalNumber.One) ? degree : new Multiplication(coefficient, degree);
				}
				quotient = new Addition(quotient, newTerm).Simplify(new SimplifyOptions {ForceArrange= true});
				remainder = new Addition(remainder, new Multiplication(-1, new Multiplication(newTerm, Denominator)))
					.Simplify(new SimplifyOptions {ForceArrange= true});
			}
			if (numLoops >= 10 && remainder.GetPolynomialDegree(indeterminate).Value >= denomDegree.Value) {
				return Addition.MakeError("Polynomial division loops infinitely.");
			}
			if (!remainder.Equals(RationalNumber.Zero)) {
				remainder = new Fraction(remainder, Denominator);
			}
			return new Addition(
				quotient,
				remainder
				);
		}

		/// <summary>
		/// Looks for a trig factor or trig power in the numerator and one in the denominator that
		/// together form a basic ratio, and converts them. When both are powers, the smaller
		/// exponent is split off each so they match: sin(x)^3/cos(x)^2 pairs sin(x)^2 with
		/// cos(x)^2. Powers of tan, cot, sec or csc in the numerator are not split. The first pair
		/// that converts wins.
		/// </summary>
		internal Node FindTrigRatioAndConvertToTrig (SimplifyOptions so = null) {
			if (so == null) {
				so = new SimplifyOptions ();
			}
			Node replace = this;
			var num = Numerator.EnumerateOver<Multiplication> ()
				.Where (x => x is Trig || (x is Exponentiation && ((Exponentiation)x).Base is Trig)).ToArray ();
			var denom = Denominator.EnumerateOver<Multiplication> ()
				.Where (x => x is Trig || (x is Exponentiation && ((Exponentiation)x).Base is Trig)).ToArray ();
			foreach (Node numFactor in num) {
				foreach (Node denomFactor in denom) {
					Node numFactorForRad = numFactor;
					Node denomFactorForRad = denomFactor;
					Exponentiation numFactorExponentiation = numFactorForRad as Exponentiation;
					Exponentiation denomFactorExponentiation = denomFactorForRad as Exponentiation;
					RationalNumber smallestExponent = (RationalNumber)1;
					if (numFactorExponentiation != null && denomFactorExponentiation != null) {
						smallestExponent = RationalNumber.Min (numFactorExponentiation.Exponent as RationalNumber,
							denomFactorExponentiation.Exponent as RationalNumber);
					}
					if (numFactorExponentiation != null && !(numFactorExponentiation.Base is Tan) && !(numFactorExponentiation.Base is Cot) && !(numFactorExponentiation.Base is Sec) && !(numFactorExponentiation.Base is Csc)) {

						RationalNumber rationalExponent = numFactorExponentiation.Exponent as RationalNumber;
						if (rationalExponent != null && rationalExponent.IsInteger() && rationalExponent.Value > 1) {
							Node newNumFactor = null;
							replace = (Fraction)replace.Apply(
								numFactorExponentiation, x => newNumFactor = x.FactorOut(smallestExponent == RationalNumber.One ? numFactorExponentiation.Base : new Exponentiation(numFactorExponentiation.Base, smallestExponent)));
							if (newNumFactor is Multiplication) {
								numFactorForRad = ((Multiplication)newNumFactor).LeftChild;
							}
						}
					}
					if (denomFactorExponentiation != null) {
						RationalNumber rationalExponent = denomFactorExponentiation.Exponent as RationalNumber;
						if (rationalExponent != null && rationalExponent.IsInteger() && rationalExponent.Value > 1) {
							Node newDenomFactor = null;
							replace = (Fraction)replace.Apply(
								denomFactorExponentiation, x => newDenomFactor = x.FactorOut(smallestExponent == RationalNumber.One ? denomFactorExponentiation.Base : new Exponentiation(denomFactorExponentiation.Base, smallestExponent)));
							if (newDenomFactor is Multiplication) {
								denomFactorForRad = ((Multiplication)newDenomFactor).LeftChild;
							}
						}
					}
					// After a successful conversion, a leftover /1 is dropped and identities
					// inside products are cleared.
					replace = ((Fraction)replace).CancelTrigRatios (numFactorForRad, denomFactorForRad, so);
					if (!replace.Error) {
						if (replace is Fraction && ((Fraction)replace).Denominator.Equals (RightIdentity)) {
							replace = ((Fraction)replace).ApplyRightIdentity ();
						}
						if (replace is Multiplication) {
							replace = ((Multiplication)replace).ApplyCompletely<Multiplication> (x => x.ApplyLeftOrRightIdentity ());
						}
						return replace;
					}
				}
			}
			// Second pass, from the original fraction: each denominator trig factor is paired with
			// 1 on top, so x/sin(x) can become x·csc(x); a denominator power is split off whole.
			replace = this;
			foreach (Node denomFactor in denom) {
				Node denomFactorForRad = denomFactor;
				Exponentiation denomFactorExponentiation = denomFactorForRad as Exponentiation;

				if (denomFactorExponentiation != null) {
					RationalNumber rationalExponent = denomFactorExponentiation.Exponent as RationalNumber;
					if (rationalExponent != null && rationalExponent.IsInteger() && rationalExponent.Value > 1) {
						Node newDenomFactor = null;
						replace = (Fraction)replace.Apply(
							denomFactorExponentiation, x => newDenomFactor = x.FactorOut(new Exponentiation(denomFactorExponentiation.Base, rationalExponent)));
						if (newDenomFactor is Multiplication) {
							denomFactorForRad = ((Multiplication)newDenomFactor).LeftChild;
						}
					}
				}

				replace = ((Fraction)replace).CancelTrigRatios (new RationalNumber (1), denomFactorForRad, so);
				if (!replace.Error) {
					if (replace is Fraction && ((Fraction)replace).Denominator.Equals(RightIdentity)) {
						replace = ((Fraction)replace).ApplyRightIdentity();
					}
					if (replace is Multiplication) {
						replace = ((Multiplication)replace).ApplyCompletely<Multiplication>(x => x.ApplyLeftOrRightIdentity());
					}
					return replace;
				}
			}
			return Node.MakeError ("Cannot find trig ratio to convert to trig.");

		}

		/// <summary>
		/// Converts one trig factor from each side into a single function. Each chosen factor is
		/// moved to the right end of its product, a lone side being padded, and SeparateFractions
		/// splits (rest/rest)·(numFactor/denomFactor). If the rest evaluates to exactly 1 the whole
		/// fraction is converted; otherwise only the right-hand ratio is, and identities are
		/// cleared afterwards.
		/// </summary>
		internal Node CancelTrigRatios (Node numFactor, Node denomFactor, SimplifyOptions so = null) {
			Fraction replace = this;
			Multiplication numAsProduct = Numerator as Multiplication;
			// Numerator not a product: if it is the factor it becomes 1·factor; if the factor
			// sought is 1 and the numerator is not a sum, it becomes numerator·1 so the 1 sits on
			// the right for the split.
			if (numAsProduct == null) {
				if (Numerator.Equals (numFactor)) {
					replace = (Fraction)replace.Apply (replace.Numerator, x => x.InsertMultiplicationLeftIdentity ());
				} else if (numFactor.Equals(RationalNumber.One) && !(Numerator is Addition)) {
					replace = (Fraction)replace.Apply (replace.Numerator, x => x.InsertMultiplicationRightIdentity ());
				} else {
					return MakeError ("Could not find numFactor in Numerator");
				}

			} else {
				// Factors inside a product are found by reference, as in Cancel.
				if (!Numerator.EnumerateOver<Multiplication>().Any (x => x == numFactor)) {
					return MakeError ("Could not find numFactor in Numerator");
				}
				replace = (Fraction)replace.Apply (numAsProduct, x => x.MoveToRightChild (numFactor));
			}

			Multiplication denomAsProduct = Denominator as Multiplication;
			if (denomAsProduct == null) {
				if (!Denominator.Equals (denomFactor)) {
					return MakeError ("Could not find denomFactor in Denominator");
				}
				replace = (Fraction)replace.Apply (replace.Denominator, x => x.InsertMultiplicationLeftIdentity ());
			} else {
				if (!Denominator.EnumerateOver<Multiplication> ().Any (x => x == denomFactor)) {
					return MakeError ("Could not find denomFactor in Denominator");
				}
				replace = (Fraction)replace.Apply (denomAsProduct, x => x.MoveToRightChild (denomFactor));
			}

			Multiplication separated = replace.SeparateFractions ();

			Node retval;
			if (((Fraction)separated.LeftChild).EvaluateRationals().Equals(RationalNumber.One)) {
				Node convertedTrigRatio = TrigRatioToTrig (so);
				if (convertedTrigRatio == null || convertedTrigRatio.Error) {
					return MakeError ("Could not do anything with the trig ratio.");
				} else {
					retval = convertedTrigRatio.ApplyCompletely<Multiplication> (x => x.ApplyIdentityOrAnnihilator (), true);
				}
			} else {
				separated = (Multiplication)separated.SkipIntermediateSteps(this);
				Multiplication convertedTrigRatio = separated.Apply ((Fraction)separated.RightChild,
					x => x.TrigRatioToTrig (so)) as Multiplication;

				if (convertedTrigRatio == null || convertedTrigRatio.Error) {
					return MakeError ("Could not do anything with the trig ratio.");
				} else {
					retval = convertedTrigRatio.ApplyCompletely<Multiplication> (x => x.ApplyIdentityOrAnnihilator (), true);
				}
			}
			return retval;
		}

		/// <summary>
		/// Rewrites a trig ratio as a simpler trig expression. Unless sin and cos are preferred, a
		/// basic sin/cos ratio converts directly. Otherwise a trig over a trig, or 1 over a trig,
		/// is rewritten in sin and cos, split into a product, cross-cancelled and recombined, then
		/// converted again: tan(x)/sec(x) → (sin/cos)/(1/cos) → (sin/cos)·(cos/1) → sin(x).
		/// </summary>
		internal Node TrigRatioToTrig (SimplifyOptions so = null) {
			if (so == null) {
				so = new SimplifyOptions ();
			}

			Node replaceButCantFailSinceIsAFieldAndWeFailToSave = this;
			if (!so.PreferSinAndCos) {
				replaceButCantFailSinceIsAFieldAndWeFailToSave = SinCosRatioToTrig ();
				if (!replaceButCantFailSinceIsAFieldAndWeFailToSave.Error) {
					return replaceButCantFailSinceIsAFieldAndWeFailToSave;
				}
			}

			Trig denomFactorTrig = Denominator as Trig;
			if (denomFactorTrig != null) {
				Trig numFactorTrig = Numerator as Trig;
				if (numFactorTrig != null || Numerator.Equals(RationalNumber.One)) {
					replaceButCantFailSinceIsAFieldAndWeFailToSave = Apply (denomFactorTrig, x => x.AsSinAndCos ());
					if (numFactorTrig != null) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.Apply (numFactorTrig, x => x.AsSinAndCos ());
					}
					Fraction replace = replaceButCantFailSinceIsAFieldAndWeFailToSave as Fraction;
					if (replace == null) {
						return Node.MakeError ("Cannot convert {0} to trig.");
					}
					// A fraction in the denominator is flipped into a product a·(c/b); otherwise
					// the numerator is split off as a·(1/b).
					if (replace.Denominator is Fraction) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replace.FactorFlippedDenominatorRight ();
					} else {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replace.FactorNumeratorLeft ();
					}
					Multiplication rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
					var unwrappedRep = rep;
					Explanation tempExpl = rep.Explanation;
					bool first = false;
					bool second = false;
					// Each factor that is not yet a fraction is padded as x/1 so CrossCancel sees
					// two fractions; first and second record which sides were padded.
					if (!(rep.LeftChild is Fraction)) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.Apply (
							rep.LeftChild, x => x.InsertFractionRightIdentity ());
						rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
						if (rep == null) {
							return Node.MakeError ("Cannot convert {0} to trig.");
						}
						first = true;
					}
					if (!(rep.RightChild is Fraction)) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.Apply (
							rep.RightChild, x => x.InsertFractionRightIdentity ());
						rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
						if (rep == null) {
							return Node.MakeError ("Cannot convert {0} to trig.");
						}
						second = true;
					}
					Node tempChangeRep = rep.CrossCancel (false);
					// If cross-cancelling gives back the unpadded product, or changes nothing
					// while both sides were padded, the unpadded product is used so no x/1
					// wrappers remain.
					if (tempChangeRep.Equals(unwrappedRep) || rep.Equals(tempChangeRep) & first & second) {
						tempChangeRep = unwrappedRep;
					}
					rep = tempChangeRep as Multiplication;
					if (rep == null) {
						return Node.MakeError ("Cannot convert {0} to trig.");
					}
					// Preferred path: combine into one fraction, clear identities, and if that is
					// a basic sin/cos ratio, return it converted and chained after the fraction.
					Fraction temp = rep.CombineFractions ();
					if (!temp.Error) {
						temp = (Fraction)temp.ApplyCompletely<Multiplication> (x => x.ApplyLeftOrRightIdentity ());
						Fraction skippedTemp = temp.SkipIntermediateSteps (replace, tempExpl) as Fraction;
						if (skippedTemp != null && !so.PreferSinAndCos) {
							Node skippedTempSinRatio = skippedTemp.SinCosRatioToTrig ();
							if (!skippedTempSinRatio.Error) {
								return skippedTempSinRatio.SkipIntermediateSteps (skippedTemp);
							}

						}
					}
					// Fallback: drop /1 and identities in the product, convert any basic ratios
					// inside it, evaluate it if that succeeds, and return it as one "Simplify"
					// step.
					replaceButCantFailSinceIsAFieldAndWeFailToSave = rep.ApplyCompletely<Fraction> (x => x.ApplyRightIdentity ());
					replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.ApplyCompletely<Multiplication> (x => x.ApplyLeftOrRightIdentity ());

					if (!so.PreferSinAndCos) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.ApplyCompletely<Fraction> (x => x.SinCosRatioToTrig (), true);
					}
					rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
					if (rep != null && !rep.Evaluate(so).Error) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = rep.Evaluate (so);
					}
					return replaceButCantFailSinceIsAFieldAndWeFailToSave.MakeMoreDetail (tempChangeRep, new Solver.Solver2.Explanations.Explanation("Simplify."));
				}
			}
			// A power of trig in the denominator takes the same split, pad, cancel and combine
			// route without the sin/cos rewrite, and the result is accepted only if it differs
			// from this fraction.
			Exponentiation denomFactorExpotentiation = Denominator as Exponentiation;
			if (denomFactorExpotentiation != null && denomFactorExpotentiation.Base is Trig) {
				replaceButCantFailSinceIsAFieldAndWeFailToSave = this;
				if (Numerator is Exponentiation || Numerator.Equals (RationalNumber.One)) {
					Fraction replace = replaceButCantFailSinceIsAFieldAndWeFailToSave as Fraction;
					if (replace == null) {
						return Node.MakeError ("Cannot convert {0} to trig.");
					}
					if (replace.Denominator is Fraction) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replace.FactorFlippedDenominatorRight ();
					} else {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replace.FactorNumeratorLeft ();
					}
					Multiplication rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
					if (rep == null) {
						return Node.MakeError ("Cannot convert {0} to trig.");
					}
					if (!(rep.LeftChild is Fraction)) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.Apply (
							rep.LeftChild, x => x.InsertFractionRightIdentity ());
						rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
						if (rep == null) {
							return Node.MakeError ("Cannot convert {0} to trig.");
						}
					}
					if (!(rep.RightChild is Fraction)) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.Apply (
							rep.RightChild, x => x.InsertFractionRightIdentity ());
						rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
						if (rep == null) {
							return Node.MakeError ("Cannot convert {0} to trig.");
						}
					}
					replaceButCantFailSinceIsAFieldAndWeFailToSave = rep.CrossCancel(false);
					rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
					if (rep == null) {
						return Node.MakeError ("Cannot convert {0} to trig.");
					}
					Fraction temp = rep.CombineFractions ();
					if (!temp.Error) {
						temp = (Fraction)temp.ApplyCompletely<Multiplication> (x => x.ApplyLeftOrRightIdentity ());
						if (temp != null && !so.PreferSinAndCos) {
							Node trigRatio = temp.SinCosRatioToTrig ();
							if (!trigRatio.Error) {
								return trigRatio;
							}

						}
					}
					replaceButCantFailSinceIsAFieldAndWeFailToSave = rep.ApplyCompletely<Fraction> (x => x.ApplyRightIdentity ());
					replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.ApplyCompletely<Multiplication> (x => x.ApplyLeftOrRightIdentity ());
					if (!so.PreferSinAndCos) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = replaceButCantFailSinceIsAFieldAndWeFailToSave.ApplyCompletely<Fraction> (x => x.SinCosRatioToTrig (), true);
					}
					rep = replaceButCantFailSinceIsAFieldAndWeFailToSave as Multiplication;
					if (rep != null && !rep.Evaluate(so).Error) {
						replaceButCantFailSinceIsAFieldAndWeFailToSave = rep.Evaluate (so);
					}

					if (!replaceButCantFailSinceIsAFieldAndWeFailToSave.Equals (this)) {
						return replaceButCantFailSinceIsAFieldAndWeFailToSave.SkipIntermediateSteps (this);
					}
				}
			}
			return Node.MakeError ("Cannot convert {0} to trig.");
		}

		// Converts e.g. x^2/sin(x)^2 into (x / sin(x))^2.
		internal Exponentiation FactorRightFromTrigRatio () {
			// 1 over something is handled by writing the 1 as a square first, with
			// WriteAsPowerOrFactorOutPowerOrThis and 2, and trying again, so 1/sin(x)^2 can become
			// (1/sin(x))^2.
			if (Numerator.Equals(RationalNumber.One)) {
				return ((Fraction)Apply(Numerator, x => x.WriteAsPowerOrFactorOutPowerOrThis((RationalNumber)2))).FactorRightFromTrigRatio();
			}

			Exponentiation numAsExpo = Numerator as Exponentiation;
			Exponentiation denomAsExpo = Denominator as Exponentiation;
			// Needs powers on both sides with a trig base below, and a base of 1 or a trig on top.
			if (numAsExpo != null && denomAsExpo != null && denomAsExpo.Base is Trig) {
				if (numAsExpo.Base.Equals(RationalNumber.One) || numAsExpo.Base is Trig) {
					return FactorRight();
				}
			}
			return Exponentiation.MakeError(new Solver.Solver2.Explanations.Explanation("Could not factor exponent from trig ratio: {0}.", this));
		}

		/// <summary>
		/// When either side has a decimal factor, gathers the numeric factors of each side, those
		/// with a non-NaN approximation, into one decimal quotient: (0.5x)/(2y) → (0.5/2)·(x/y) →
		/// 0.25·(x/y). The numeric part of each side is factored out, the fraction is separated,
		/// and the left quotient is turned into a rational.
		/// </summary>
		internal Multiplication AggressiveDecimals () {
			var num = Numerator.EnumerateOver<Multiplication>();
			var denom = Denominator.EnumerateOver<Multiplication>();
			if (!num.Any (x => x is RationalNumber && ((RationalNumber)x).DecimalDigits > 0)) {
				if (!denom.Any (x => x is RationalNumber && ((RationalNumber)x).DecimalDigits > 0)) {
					return Multiplication.MakeError (new Solver.Solver2.Explanations.Explanation("Could not be aggressive with decimals: {0}.", this));
				}
			}

			Node numericInNumerator = Multiplication.MakeFromFactorArray(num.Where(x => !(double.IsNaN(x.MakeDoubleApproximation()))).ToArray());
			Node numericInDenominator = Multiplication.MakeFromFactorArray(denom.Where(x => !(double.IsNaN(x.MakeDoubleApproximation()))).ToArray());
			// A numeric denominator part equal to 1 gives an error, since there is nothing to
			// divide by.
			if (numericInDenominator.Equals(RationalNumber.One)) {
				return Multiplication.MakeError (new Solver.Solver2.Explanations.Explanation("Could not be aggressive with decimals: {0}.", this));
			}
			Node replace = Apply(Numerator, x => x.FactorOut(numericInNumerator));
			replace = replace.Apply(Denominator, x => x.FactorOut(numericInDenominator));
			replace = ((Fraction)replace).SeparateFractions(true);
			replace = replace.Apply<Node>(((Multiplication)replace).LeftChild, x => x.MakeRationalNumber());
			if (!replace.Error) {
				return (Multiplication)replace;
			}

			return Multiplication.MakeError (new Solver.Solver2.Explanations.Explanation("Could not be aggressive with decimals: {0}.", this));
		}

		/// <summary>
		/// a^m/a^n → a^(m−n) for a shared base whose exponents are rationals, or fractions of
		/// rationals up to a sign. Path: a^m·(1/a^n), then 1/a^n → (a^n)^−1 → a^(n·−1), then the
		/// bases combine and the exponent is simplified: x^5/x^2 → x^5·x^(2·−1) → x^(5 + 2·−1) →
		/// x^3. A bare x counts as x^1 through ToExponentiation.
		/// </summary>
		internal Exponentiation CombineExponentiations() {
			Exponentiation numExpo = Numerator.ToExponentiation();
			Exponentiation denomExpo = Denominator.ToExponentiation();
			if (!numExpo.Base.Equals(denomExpo.Base)) {
				return Exponentiation.MakeError(new Solver.Solver2.Explanations.Explanation("Could not combine exponentiations: {0}", this));
			}

			Fraction exponentAsFraction = numExpo.Exponent.AsTypeIgnoreNegative<Fraction>();
			if (!(numExpo.Exponent is RationalNumber)) {
				if ((exponentAsFraction == null) || (!(exponentAsFraction.Numerator is RationalNumber)) ||
					(!(exponentAsFraction.Denominator is RationalNumber))) {
					return Exponentiation.MakeError(new Solver.Solver2.Explanations.Explanation("Could not combine exponentiations: {0}", this));
				}
			}

			Fraction denomExponentAsFraction = denomExpo.Exponent.AsTypeIgnoreNegative<Fraction>();
			if (!(denomExpo.Exponent is RationalNumber)) {
				if ((denomExponentAsFraction == null) || (!(denomExponentAsFraction.Numerator is RationalNumber)) ||
					(!(denomExponentAsFraction.Denominator is RationalNumber))) {
					return Exponentiation.MakeError(new Solver.Solver2.Explanations.Explanation("Could not combine exponentiations: {0}", this));
				}
			}
		
			Multiplication flipped = FactorNumeratorLeft();
			Exponentiation returnFromBaseLeft = (Exponentiation)((Multiplication)flipped.Apply((Fraction)flipped.RightChild, x => x.WriteAsReciprocalToNegOne().AssociateRightFromExponentiation()))
				.FactorBaseLeft().SkipIntermediateSteps(
				this, new Solver.Solver2.Explanations.Explanation("Subtract the exponent from the denominator from the exponent of the numerator for the same base"));

			return (Exponentiation)returnFromBaseLeft
				.Apply(returnFromBaseLeft.Exponent, x => x.Simplify());
		}

		/// <summary>
		/// Fraction form of the quotient rule: a^m/a^n becomes a^(m + (−n)) directly, with the rule
		/// shown in the explanation; both children must be powers of equal bases, and the base is
		/// cloned for the new node.
		/// </summary>
		internal Exponentiation FactorBaseLeft() {
			Exponentiation leftExpo = LeftChild as Exponentiation;
			Exponentiation rightExpo = RightChild as Exponentiation;
			if (leftExpo == null || rightExpo == null) {
				return Exponentiation.MakeError(new Solver.Solver2.Explanations.Explanation("Base can only be factored out of exponentiations."));
			}
			if (!leftExpo.Base.Equals(rightExpo.Base)) {
				return Exponentiation.MakeError(new Solver.Solver2.Explanations.Explanation("Bases must be equal."));
			}
			Node left = ((Exponentiation)LeftChild).Base.Clone();
			Node expoLeft = ((Exponentiation)LeftChild).Exponent;
			Node expoRight = ((Exponentiation)RightChild).Exponent;
			
			return new Exponentiation(left, new Addition(expoLeft, expoRight.Negate()), explanation:
				new Solver.Solver2.Explanations.Explanation("Use the quotient rule {0} to combine exponents.", new Equality(Node.Make("{a^{m}}/{a^{n}}"), Node.Make("a^{m-n}"))),
				stepParent:this);
		}

		/// <summary>
		/// Factors a perfect n-th power out of each side and splits it off: with n = 2, 4x/9 →
		/// (2²·x)/(3²·1) → (2²/3²)·(x/1) → (2/3)²·x. A side that yields no power uses 1 written as
		/// 1^n, unless the other side's power also has base 1, in which case nothing is gained and
		/// an error is returned.
		/// </summary>
		internal override Multiplication FactorOutPower(RationalNumber n, SimplifyOptions so = null) {
			Node retval = this;
			Multiplication numFactor = Numerator.FactorOutPower(n, so);
			Multiplication denomFactor = Denominator.FactorOutPower(n, so);
			if (numFactor.Error && denomFactor.Error) {
				return Multiplication.MakeError(new Solver.Solver2.Explanations.Explanation("Can not factor out {0} power from {1}.", n, this));
			}
			if (numFactor.Error) {
				if (((Exponentiation)denomFactor.LeftChild).Base.Equals(RationalNumber.One)) {
					return Multiplication.MakeError(new Solver.Solver2.Explanations.Explanation("Can not factor out {0} power from {1}.", n, this));
				}
				numFactor = Numerator.FactorOut(RationalNumber.One);
				numFactor = (Multiplication)numFactor.Apply(numFactor.LeftChild, x => x.WriteWithRationalExponent(n));
			}

			if (denomFactor.Error) {
				if (((Exponentiation)numFactor.LeftChild).Base.Equals(RationalNumber.One)) {
					return Multiplication.MakeError(new Solver.Solver2.Explanations.Explanation("Can not factor out {0} power from {1}.", n ,this));
				}
				denomFactor = Denominator.FactorOut(RationalNumber.One);
				denomFactor = (Multiplication)denomFactor.Apply(denomFactor.LeftChild, x => x.WriteWithRationalExponent(n));
			}
			retval = retval.Apply(Numerator, x => numFactor).SkipIntermediateSteps(retval, new Solver.Solver2.Explanations.Explanation("Factor the perfect power {0} out of {1}.", numFactor.LeftChild, Numerator));
			retval = retval.Apply(Denominator, x => denomFactor).SkipIntermediateSteps(retval, new Solver.Solver2.Explanations.Explanation("Factor the perfect power {0} out of {1}.", denomFactor.LeftChild, Denominator));
			Node firstReplace = retval;
			retval = ((Fraction)retval).SeparateFractions(impliedMultiplication: true);
			retval = retval.Apply((Fraction)((Multiplication)retval).LeftChild, x => x.FactorRight());
			Node divideByOne = ((Fraction)((Multiplication)retval).RightChild).ApplyRightIdentity();
			if (!divideByOne.Error) {
				retval = retval.Apply(((Multiplication)retval).RightChild, x => divideByOne);
			}
			return (Multiplication)retval.SkipIntermediateSteps(firstReplace, new Explanation("Rearrange the fraction {0}.", firstReplace));
		}

		/// <summary>
		/// True when any top-level factor on either side is a fraction or a power of one, as in
		/// (1/2)/3 or x/(a/b)^2; x^(1/2)/3 is false because only the base is inspected.
		/// </summary>
		internal bool IsComplexFraction() {
			if (Numerator.EnumerateOver<Multiplication>().Any(x => x.ToExponentiation().Base is Fraction)) {
				return true;
			}
			if (Denominator.EnumerateOver<Multiplication>().Any(x => x.ToExponentiation().Base is Fraction)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Flips 1 over a fraction while handling signs: −1/(a/b) becomes −1·(1/(a/b)) and then
		/// −(b/a); 1 over a negated fraction has the −1 pulled out and cancelled before flipping;
		/// −1 over a negated fraction cancels the two −1s and flips. Anything else goes to
		/// FlipFraction, which errors unless it is exactly 1 over a fraction.
		/// </summary>
		internal Node FlipFractionIgnoreNegative() {
			if (Numerator.Equals(RationalNumber.NegativeOne) && Denominator is Fraction) {
				Multiplication redid = FactorOut(-1).SetImpliedNegativeOne();
				Fraction redidRight = redid.RightChild as Fraction;
				if (redidRight != null) {
					redid = (Multiplication)redid.Apply(redidRight, x => x.FlipFraction());
				}
				return redid;
			} else if (Numerator.Equals(RationalNumber.One) && Denominator.IsTypeIgnoreNegative<Fraction>() && Denominator.HasLeadingNegative() && !(Denominator is Fraction)) {
				Multiplication pulledOutNegative = FactorOut(-1).SetImpliedNegativeOne();
				pulledOutNegative = new Multiplication(pulledOutNegative.LeftChild, ((Fraction)pulledOutNegative.RightChild).CancelNegativeOnesStep ());
				Fraction pulledRight = pulledOutNegative.RightChild as Fraction;
				if (pulledRight != null) {
					pulledOutNegative = (Multiplication)pulledOutNegative.Apply(pulledRight, x => x.FlipFraction());
				}

				return pulledOutNegative;
			} else if (Numerator.Equals(RationalNumber.NegativeOne) && Denominator.IsTypeIgnoreNegative<Fraction>() && Denominator.HasLeadingNegative())
			{
				return CancelNegativeOnesStep().FlipFraction();
			} else {
				return FlipFraction ();
			}
		}

		/// <summary>
		/// Moves a fraction factor out of either side into a separate factor, numerator first:
		/// ((1/2)·x)/y → ((1/2)/1)·(x/y) → (1/2)·(x/y), and x/((2/3)·y) → (1/(2/3))·(x/y) →
		/// (3/2)·(x/y). When a side has several fraction factors, the last one found is used.
		/// </summary>
		internal Multiplication FactorFractionFromChild () {
			Node replace = this;
			Multiplication numFactored = null;
			foreach (Node numFactor in Numerator.EnumerateOver<Multiplication> ()) {
				if (numFactor is Fraction) {
					numFactored = Numerator.FactorOut (numFactor);
				}
			}
			if (numFactored != null) {
				Node fractionPart = numFactored.LeftChild;
				replace = replace.Apply (Numerator, x => numFactored);
				replace = replace.Apply (Denominator, x => x.InsertMultiplicationLeftIdentity ());
				replace = ((Fraction)replace).SeparateFractions (true);
				replace = replace.Apply ((Fraction)((Multiplication)replace).LeftChild, x => x.ApplyRightIdentity());
				return (Multiplication)replace.SkipIntermediateSteps (this, new Explanation ("Factor {0} out of {1}.", fractionPart, this));
			}
			Multiplication denomFactored = null;
			foreach (Node denomFactor in Denominator.EnumerateOver<Multiplication> ()) {
				if (denomFactor is Fraction) {
					denomFactored = Denominator.FactorOut (denomFactor);
				}
			}
			if (denomFactored != null) {
				Node fractionPart = denomFactored.LeftChild;
				replace = replace.Apply (Denominator, x => denomFactored);
				replace = replace.Apply (Numerator, x => x.InsertMultiplicationLeftIdentity ());
				replace = ((Fraction)replace).SeparateFractions (true);
				replace = replace.Apply ((Fraction)((Multiplication)replace).LeftChild, x => x.FlipFraction ());
				return (Multiplication)replace.SkipIntermediateSteps (this, new Explanation ("Factor {0} out of {1}.", fractionPart, this));
			}
			return Multiplication.MakeError ("Could not factor a fraction from numerator or denominator.");
		}

		// a/b / c / d -> simplifies a/b / c/d -> a (1/b) (1/c) d -> <eval rationals> -> a d /bc
		internal Multiplication MultiplyNumeratorByReciprocalOfDenominator () {
			// Trace: (3/4)/5: the denominator becomes 5/1, then the numerator (3/4)·1 and the
			// denominator 1·(5/1) separate into ((3/4)/1)·(1/(5/1)); dropping /1 and flipping
			// gives (3/4)·(1/5). With a fraction denominator, as in 3/(4/5), no padding is added
			// to it and the result is 3·(5/4).
			if (Numerator.IsTypeIgnoreNegative<Fraction>() || Denominator.IsTypeIgnoreNegative<Fraction>()) {
				Node newThis = this;
				if (Numerator.IsTypeIgnoreNegative<Fraction>() && !(Denominator.IsTypeIgnoreNegative<Fraction>())) {
					newThis = newThis.Apply(Denominator, x => x.InsertFractionRightIdentity());
				}
				newThis = newThis.Apply(((Fraction)newThis).Numerator, x => x.InsertMultiplicationRightIdentity());
				newThis = newThis.Apply(((Fraction)newThis).Denominator, x => x.InsertMultiplicationLeftIdentity());
				newThis = ((Fraction)newThis).SeparateFractions (impliedMultiplication: true);
				newThis = newThis.Apply ((Fraction)((Multiplication)newThis).LeftChild, x => x.ApplyRightIdentity ());
				newThis = newThis.Apply((Fraction)((Multiplication)newThis).RightChild, x => x.FlipFractionIgnoreNegative());

				return (Multiplication)newThis.SkipIntermediateSteps(
					this, new Explanation ("Multiply the numerator by the reciprocal of the denominator.", Numerator, Denominator));
			} else {
				return Multiplication.MakeError (new Solver.Solver2.Explanations.Explanation ("Couldn't multiply the numerator by the reciprocal of the denominator.", Numerator, Denominator));
			}
		}

		/// <summary>
		/// Simplifies the numerator, then distributes the denominator repeatedly, only at fractions
		/// whose denominator equals the original one, so (x+y+z)/2 splits into one fraction per
		/// term.
		/// </summary>
		internal Node ExpandNumeratorDistributeDenominator () {
			Node start = Apply (Numerator, x=>x.Simplify());
			return start.ApplyCompletelyWhen<Fraction> (x => x.DistributeDenominator (), x => x.Denominator.Equals (((Fraction)start).Denominator))
				.SkipIntermediateSteps (start, new Explanation ("Distribute denominator."));
		}

		/// <summary>
		/// For a numerator sum with fraction terms: multiply top and bottom by the common multiple
		/// m of those fractions' denominators, as (m/m)·this combined into (m·num)/(m·den), then
		/// distribute m over the numerator's terms; for (x/2 + 1/3)/y a multiple of 6 clears both.
		/// Fewer than two terms or no fraction terms give an error.
		/// </summary>
		internal Node MultiplyByNumeratorCommonizer () {
			var terms = Numerator.EnumerateOver<Addition>();
			if (terms.Count () < 2) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation ("Only one term in numerator."));
			}
			terms = terms.Where (x => x is Fraction);
			if (terms.Count () == 0) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation ("No fractions in numerator."));
			}
			Node multiplier = Node.GetNiceCommonMultiple (terms.Select (x => ((Fraction)x).Denominator));

			Fraction toMultiply = InsertLeftMultiplicationIdentityAsFraction (multiplier).CombineFractions ();
			return toMultiply.Apply (toMultiply.Numerator, x => ((Multiplication)x).MultiplyThrough (true));

		}

		/// <summary>
		/// Factors one copy of the numerator power's base out of the fraction, then applies
		/// Trig2ToOneMinusTrig2 to the power left in the remaining fraction's numerator; errors
		/// along the way are returned as they are.
		/// </summary>
		internal Node IntegratePowerOfSinOverCos () {
			Exponentiation numAsExp = Numerator as Exponentiation;
			if (numAsExp == null) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation ("Numerator not exponentiation."));
			}

			Multiplication factoredRet = FactorOut (numAsExp.Base);
			if (factoredRet.Error) {
				return factoredRet;
			}
			Fraction factoredRight = factoredRet.RightChild as Fraction;
			if (factoredRight == null) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation ("Right child is not a fraction."));
			}
			numAsExp = factoredRight.Numerator as Exponentiation;
			if (numAsExp == null) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation ("Numerator not exponentiation."));
			}
			return factoredRet.Apply (numAsExp, x => ((Exponentiation)x).Trig2ToOneMinusTrig2 ());
		}

		/// <summary>
		/// Clears fractions nested in sums on either side by multiplying numerator and denominator
		/// by the common multiple m of their denominators, distributing, and cross-cancelling each
		/// product term: (1 + 1/x)/(1 − 1/x) with m = x → (x·1 + x·(1/x))/(x·1 − x·(1/x)) →
		/// (x+1)/(x−1). Terms count as fractions even with a leading negative; none at all gives an
		/// error.
		/// </summary>
		internal Fraction MultiplyComplexFractionByLCD () {
			List<Node> sumTerms = new List<Node> ();
			if (Numerator is Addition) {
				sumTerms.AddRange (Numerator.EnumerateOver<Addition> ());
			}
			if (Denominator is Addition) {
				sumTerms.AddRange (Denominator.EnumerateOver<Addition> ());
			}
			var fracDenominators = sumTerms.Select (term => term.AsTypeIgnoreNegative<Fraction>())
				.Where (asFrac => asFrac != null)
				.Select (asFrac => asFrac.Denominator);
			if (!fracDenominators.Any ()) {
				return MakeError (new Solver.Solver2.Explanations.Explanation("No fractions in numerator or denominator."));
			}
			Node multiplier = Node.GetNiceCommonMultiple (fracDenominators);
			Fraction replace = InsertLeftMultiplicationIdentityAsFraction (multiplier).CombineFractions ();
			replace = (Fraction)replace.MakeMoreDetail (
				this, new Solver.Solver2.Explanations.Explanation("Multiply the numerator and denominator of the complex fraction by {0}.", multiplier),
				DifficultyMap.MultiplyComplexFractionByLCD);

			// Both sides must distribute before anything is substituted; either failing returns an
			// error.
			Addition newNumerator = ((Multiplication)replace.Numerator).MultiplyThroughLeft ();
			Addition newDenominator = ((Multiplication)replace.Denominator).MultiplyThroughLeft ();
			if (newNumerator.Error || newDenominator.Error) {
				return MakeError (new Solver.Solver2.Explanations.Explanation("Could not multiply through."));
			}
			Fraction skippedMultToGetToFraction = replace;
			if (!newNumerator.Error) {
				skippedMultToGetToFraction = (Fraction)skippedMultToGetToFraction.Apply ((Multiplication)skippedMultToGetToFraction.Numerator,
					x=> newNumerator);
			}
			if (!newDenominator.Error) {
				skippedMultToGetToFraction = (Fraction)skippedMultToGetToFraction.Apply ((Multiplication)skippedMultToGetToFraction.Denominator,
					x => newDenominator);
			}
			skippedMultToGetToFraction = (Fraction)skippedMultToGetToFraction.SkipIntermediateSteps (replace, 
				new Solver.Solver2.Explanations.Explanation("Apply the distributive property."), DifficultyMap.MultiplyComplexFractionByLCD);

			// Every product term in either sum is cross-cancelled and tidied where possible, terms
			// that cannot be are left as they are, and the whole cleanup is one "Simplify by
			// cancelling" step.
			Fraction retval = skippedMultToGetToFraction;
			var enumerateMults = retval.Numerator.EnumerateOver<Addition> ().OfType<Multiplication> ()
				.Concat (retval.Denominator.EnumerateOver<Addition>().OfType<Multiplication>());
			foreach (Multiplication term in enumerateMults) {
				Node newTerm = term.CrossCancelAndApplyIdentities ();
				if (!newTerm.Error) {
					retval = (Fraction)retval.Apply (term, x => newTerm);
				}
			}

			retval = (Fraction)retval.MakeMoreDetail (
				skippedMultToGetToFraction, new Solver.Solver2.Explanations.Explanation ("Simplify by cancelling."),
				DifficultyMap.MultiplyComplexFractionByLCD, true);
			return retval;
		}

		/// <summary>Combines fractions with (e.g.) |n|/|d| into |n/d|. Implies both numerator and denominator are absolute values.</summary>
		internal Node CombineAbsoluteFraction () {
			if (!(Numerator is AbsoluteValue) || !(Denominator is AbsoluteValue)) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation("Cannot combine absolute fraction."));
			}
			AbsoluteValue absNumerator = (AbsoluteValue)Numerator;
			AbsoluteValue absDenominator = (AbsoluteValue)Denominator;
			// The inner fraction takes this fraction's StepParent, not this fraction, as its step
			// parent.
			return new AbsoluteValue (new Fraction (absNumerator.Arg, absDenominator.Arg, stepParent: StepParent,
				explanation: new Explanation ("Combine absolute values in the fraction.")));
		}

		/// <summary>
		/// Pulls one variable-bearing part out of the numerator so the rest reads as a coefficient:
		/// (3·sin(x))/4 → sin(x)·(3/4) through FactorOut, then commuted to (3/4)·sin(x). The part
		/// is chosen by the first test that matches: trig powers whose argument holds a variable
		/// power, trig powers with a variable, trig of a variable power, trig of a variable, logs
		/// of variable powers, logs of variables, then powers and plain variables. With no variable
		/// at all this fraction is returned unchanged.
		/// </summary>
		public Node MakeIntoCoefficient() {
			Node leaveAlone;
			if (Numerator.Any<Exponentiation>(x => x.Base is Trig && ((Trig)x.Base).Arg.Any<Exponentiation>(exp => exp.Base is Variable))) {
				leaveAlone = Numerator.Enumerate<Exponentiation>().FirstOrDefault(
					x => x.Base is Trig && ((Trig)x.Base).Arg.Any<Exponentiation>(exp => exp.Base is Variable));
			} else if (Numerator.Any<Exponentiation>(x => x.Base is Trig && ((Trig)x.Base).Arg.Any<Variable>())) {
				leaveAlone = Numerator.Enumerate<Exponentiation>().FirstOrDefault(
					x => x.Base is Trig && ((Trig)x.Base).Arg.Any<Variable>());
			} else if (Numerator.Any<Trig>(y => y.Arg.Any<Exponentiation>(z => z.Base is Variable))) {
				leaveAlone = Numerator.Enumerate<Trig>().FirstOrDefault(
					trig => trig.Arg.Any<Exponentiation>(exp => exp.Base is Variable));
			} else if (Numerator.Any<Trig>(x => x.Arg.Any<Variable>())) {
				leaveAlone = Numerator.Enumerate<Trig>().FirstOrDefault(
					trig => trig.Arg.Any<Variable>());
			} else if (Numerator.Any<Log>(x => x.Argument.Any<Exponentiation>(exp => exp.Base.Any<Variable>()))) {
				leaveAlone = Numerator.Enumerate<Log>().FirstOrDefault(
					x => x.Argument.Any<Exponentiation>(exp => exp.Base.Any<Variable>()));
			} else if (Numerator.Any<Log>(x => x.Argument.Any<Variable>())) {
				leaveAlone = Numerator.Enumerate<Log>().FirstOrDefault(x => x.Argument.Any<Variable>());
			} else if (Numerator.Any<Exponentiation>(x => x.Any<Variable>())) {
				leaveAlone = Numerator.Enumerate<Exponentiation>().FirstOrDefault(exp => exp.Base.Any<Variable>());
			} else if (Numerator.Any<Exponentiation>(x => x.Base is Variable)) {
				leaveAlone = Numerator.Enumerate<Exponentiation>().FirstOrDefault(exp => exp.Base is Variable);
			} else if (Numerator.Any<Variable>()) {
				leaveAlone = Numerator.Enumerate<Variable>().FirstOrDefault ();
			} else {
				return this;
			}
			// leaveAlone is null when no node satisfies the pick condition; an error is returned
			// then.
			if (leaveAlone == null) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation ("Nothing to factor out."));
			}
			Multiplication retval = FactorOut(leaveAlone);
			if (retval.Error) {
				return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot factor out."));
			}
			retval = (Multiplication)retval.Commute();
			if (retval.Error) {
				return Node.MakeError (new Solver.Solver2.Explanations.Explanation ("Cannot commute."));
			}
			return retval.SkipIntermediateSteps(this);
		}
	}
}
