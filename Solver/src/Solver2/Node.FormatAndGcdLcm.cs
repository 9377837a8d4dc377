/*
 * Adds to the abstract Node expression tree its equation solving, text output, tree and
 * step-history queries, like-term tests and common-multiple arithmetic. SolveForVar renames every
 * variable to an unused capital letter and prints both sides in solver format. It passes the
 * equation text to EquationOperCore, parses each comma-separated answer back into a node and
 * restores the original variables. Output methods wrap the undecorated text of a node in the
 * prefix and suffix of its Attribute. GCD and LCM work only on rational numbers, and
 * GetNiceCommonMultiple builds the "nice" divisor, denominator and commonizer methods.
 */
using Solver.BasicMath;
using Solver.Input;
using Solver.Solver2;
using Solver.Solver2.Attributes;
using Solver.Solver2.Explanations;
using Solver.Equations;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
namespace Solver2
{
	public abstract partial class Node:ILatexable,IMathMLable,ISeoable,ISolverable
	{
		/// <summary>
		/// Runs as an iterator, so the integration check, renaming and solving happen only when the
		/// caller starts enumerating, and the ArgumentException surfaces then. Each answer is the
		/// text after the first "=" in the solver's last line, split on commas; with no "=" the
		/// sequence is empty.
		/// </summary>
		internal static IEnumerable<Node> SolveForVar(Node lhs, Node rhs, Factors.Variable var)
		{
			if(lhs.Any<Solver2._0.Operators.UnaryOperators.Integration>()||rhs.Any<Solver2._0.Operators.UnaryOperators.Integration>()) {
				throw new ArgumentException("Can not solver for equations with integration.");
			}
			var substitutions=GetSubstitutionsForUniquenessWithoutSubscripts(lhs, rhs);
			foreach(var subst in substitutions) {
				lhs=SubstitutionVariable.SubstituteIn(subst, lhs);
				rhs=SubstitutionVariable.SubstituteIn(subst, rhs);
				// The target variable must be renamed the same way as the sides, or the solver
				// would be asked for a name that no longer occurs in the input.
				var=(Variable)SubstitutionVariable.SubstituteIn(subst, var);
			}

			string lhsStr=lhs.ToSolverFormat();
			string rhsStr=rhs.ToSolverFormat();
			string input=lhsStr+"="+rhsStr;

			var solver=new EquationOperCore(input, new ProblemInfo(), var.ToString(), input);
			var sh=solver.Solve();
			int index=sh.last.IndexOf("=", StringComparison.Ordinal);
			if(index<0) {
				yield break;
			}
			string substr=sh.last.Substring(index+1);
			string[] strs=substr.Split(',');
			foreach(var str in strs) {
				var ans=SolverParser.MakeNode(str);
				foreach(var subst in substitutions) {
					// Maps the capital letters in each answer back to the original variables by
					// name, reversing the renaming above.
					ans=SubstitutionVariable.SubstituteOutComparingOnlyNames(subst, ans);
				}
				yield return ans;
			}
		}
		
		/// <summary>
		/// Pairs the tree with the constant 0 so that only the variables of a are collected.
		/// </summary>
		internal static HashSet<SubstitutionVariable> GetSubstitutionsForUniquenessWithoutSubscripts(Node a)
		{
			return GetSubstitutionsForUniquenessWithoutSubscripts(a, Make("0"));
		}

		/// <summary>
		/// Gives every distinct variable of a and b its own capital letter, skipping letters
		/// already used as variable names. For example, with variables named x and A, x gets B
		/// because A is taken. Throws when the letters up to Z run out.
		/// </summary>
		internal static HashSet<SubstitutionVariable> GetSubstitutionsForUniquenessWithoutSubscripts(Node a, Node b)
		{
			HashSet<SubstitutionVariable> substitutions=new HashSet<SubstitutionVariable>();

			HashSet<Variable> vars=new HashSet<Variable>();
			HashSet<string> names=new HashSet<string>();
			foreach(var v in a.Enumerate<Variable>()) {
				vars.Add(v);
				names.Add(v.Name);
			}
			foreach(var v in b.Enumerate<Variable>()) {
				vars.Add(v);
				names.Add(v.Name);
			}

			// Groups the variables by name, so variables that share a name still get separate
			// letters.
			var duplicatesDict=new Dictionary<string, HashSet<Variable>>();
			foreach(var v in vars) {
				if(duplicatesDict.ContainsKey(v.Name)) {
					duplicatesDict[v.Name].Add(v);
				} else {
					var hashSet=new HashSet<Variable>();
					hashSet.Add(v);
					duplicatesDict[v.Name]=hashSet;
				}
			}

			char charForSubstitution='A';
			foreach(var hashSet in duplicatesDict.Values) {
				foreach(var v in hashSet) {
					// The letter counter only moves forward, so no letter is handed out twice.
					while(names.Contains(charForSubstitution.ToString())&&charForSubstitution<='Z') {
						charForSubstitution++;
					}
					if(charForSubstitution>'Z') {
						throw new ArgumentException("Not enough unused capital letters to substitute for variables");
					}
					substitutions.Add(SubstitutionVariable.MakeSubstitutionVariable(charForSubstitution.ToString(), v));
					charForSubstitution++;
				}
			}

			return substitutions;
		}

		/// <summary>
		/// NaN is the default for nodes with no numeric value; subclasses override it.
		/// </summary>
		internal virtual double MakeDoubleApproximation()
		{
			return double.NaN;
		}

		internal void AddAttribute(NodeAttribute attr)
		{
			if(Attribute==null) {
				Attribute=attr;
			} else {
				// A second attribute is merged with the existing one rather than replacing it.
				Attribute=NodeAttribute.CombineAttributes(attr, Attribute);
			}
		}
		
		/// <summary>
		/// Returns a clone marked CrossedOut, linked as a single explained step from this node,
		/// which itself stays unmarked.
		/// </summary>
		internal Node CrossOut()
		{
			var newNode=Clone();
			newNode.AddAttribute(new CrossedOut());    
			return newNode.SkipIntermediateSteps(this, new Explanation("Cross out {0}." , this));
		}
		
		public string ToMathML(CultureInfo ci, int depth=0)
		{
			if(Attribute==null) {
				return ToMathMLUndecorated(ci,depth);
			}
			var space=new string(' ', depth);
			// The attribute's prefix and suffix each sit on their own line at this depth, and the
			// inner content is indented one level deeper.
			return space+Attribute.GetMathMLPrefix()+"\n"+ToMathMLUndecorated(ci, depth+1)+space+Attribute.GetMathMLSuffix()+"\n";
		}
		
		public virtual string ToAsciiMath()
		{
			return "error";
		}
		public virtual string ToSolverFormat()
		{
			if(Attribute==null) {
				return ToSolverFormatUndecorated();
			}
			return Attribute.GetSolverPrefix()+ToSolverFormatUndecorated()+Attribute.GetSolverSuffix();
		}
		
		public virtual string ToSolverFormatUndecorated()
		{
			return "error";
		}
		public virtual string ToLatex()
		{
			return "error";
		}
		/// <summary>
		/// Emits an object-literal tree with unquoted keys. The shared _jsonNodeCount is read
		/// before the children recurse and then incremented, so ids are numbered in preorder and
		/// never repeat while the counter keeps rising.
		/// </summary>
		public string ToJsonTree(int depth=0)
		{
			string nodeType="Unknown";
			if(this is Solver2.Operators.BinaryOperators.Addition) {
				nodeType="+";
			} else if(this is Solver2.Operators.BinaryOperators.Multiplication) {
				nodeType="*";
			} else if(this is Solver2.Operators.BinaryOperators.Exponentiation) {
				nodeType="^";
			} else if(this is Solver2.Operators.BinaryOperators.Fraction) {
				nodeType="/";
			} else if(this is Solver2.Operators.BinaryOperators.Log) {
				nodeType="log";
			} else if(this is Solver2.Operators.UnaryOperators.Function) {
				nodeType=((Solver2.Operators.UnaryOperators.Function)this).Type;
			} else if(this is Factors.Factor) {
				nodeType=ToString();
			}
			var spaces=new string(' ', depth);
			var json=spaces+"{id:\"node"+_jsonNodeCount+"\",\n"+spaces+"name:\""+nodeType+"\",\n";

			_jsonNodeCount++;

			var childrenStrings=Children().Select(x => x.ToJsonTree(depth+1));
			json+=spaces+"children: ["+string.Join(",", childrenStrings)+"]}\n";
			return json;
		}
		internal static string RemoveLeadingPlus(string str)
		{
			// Removes only one leading plus sign.
			if(str.StartsWith("+")) {
				return str.Substring(1);
			}
			return str;
		}
		/// <summary>
		/// Follows the StepParent chain of earlier derivation steps, not tree children. The walk
		/// starts at this node, so a node counts as a descendant of itself.
		/// </summary>
		internal bool IsDescendantOf(Node n)
		{
			if(n==null) {
				return false;
			}
			for(var n2=this; n2!=null; n2=n2.StepParent) {
				if(n2==n) {
					return true;
				}
			}
			return false;
		}
		internal static int MakeHash(params object[] objs)
		{
			// Folds the hashes as 17, then current*23 plus each hash, with null counting as 0, so
			// argument order changes the result.
			return objs.Aggregate(17, (current, o) => current*23+(o==null ? 0 : o.GetHashCode()));
		}
		/// <summary>
		/// Follows unparenthesized left children of non-fraction binary operations down to the
		/// first factor. For example, -3*x+2 reaches -3 and gives true, while (-3)*x stops at the
		/// parenthesis and gives false.
		/// </summary>
		internal bool HasLeadingNegative()
		{
			if((this as BinaryOperation)!=null&&!(this is Fraction)) {
				var bo=(BinaryOperation)this;
				if(bo.LeftChildParen) {
					return false;
				}
				return bo.LeftChild.HasLeadingNegative();
			} else if((this as Factors.RationalNumber)!=null&&((RationalNumber)this).Value<0) {
				return true;
			} else {
				return false;
			}
		}
		internal Factors.RationalNumber GetLeadingRational()
		{
			return GetLeadingRational(false);
		}
		internal Factors.RationalNumber GetLeadingCoefficient()
		{
			return GetLeadingRational(true);
		}

		/// <summary>
		/// Descends through unparenthesized left children of sums, products and powers. For
		/// example, 2*x^3 gives 2, and x+5 gives null, or One when the flag is set.
		/// </summary>
		internal Factors.RationalNumber GetLeadingRational(bool returnOneIfNoLeadingCoefficient)
		{
			if(this as BinaryOperation!=null) {
				var bo=this as BinaryOperation;
				if(!bo.LeftChildParen&&(bo is Addition||bo is Multiplication||bo is Exponentiation)) {
					// The recursive call keeps the same flag, so GetLeadingCoefficient yields One
					// whenever no leading rational exists, at any depth.
					return bo.LeftChild.GetLeadingRational(returnOneIfNoLeadingCoefficient);
				} else {
					if(returnOneIfNoLeadingCoefficient) {
						return RationalNumber.One;
					} else {
						return null;
					}
				}
			} else {
				if(this as Factors.RationalNumber!=null) {
					return (Factors.RationalNumber)this;
				} else {
					if(returnOneIfNoLeadingCoefficient) {
						return RationalNumber.One;
					} else {
						return null;
					}
				}
			}
		}
		/// <summary>
		/// Ties go to the later node because of &gt;=, and the result is null when nothing is
		/// enumerated.
		/// </summary>
		internal Node Max<T>(IComparer<Node> comparer) where T : Node
		{
			Node maxNode=null;
			foreach(var n in EnumerateOver<T>(null)) {
				if(maxNode==null || comparer.Compare(n,maxNode)>=0) {
					maxNode=n;
				}
			}
			return maxNode;
		}
		internal T FindFirst<T>(T n) where T : Node
		{
			// Matches with Equals and returns the node found in this tree rather than the
			// argument.
			var ret=this.Enumerate<T>().FirstOrDefault(x => n.Equals(x));
			if(ret==null) {
				throw new ArgumentException("Node not found:"+n);
			}
			return ret;
		}
		internal Factors.RationalNumber FindFirst(int n)
		{
			return FindFirst(new Factors.RationalNumber((decimal)n));
		}
		internal bool Contains(Node n)
		{
			// Factors are matched by NodeGuid in the Factors lookup, and other nodes are matched
			// with ==.
			if(n is Factors.Factor) {
				return Factors.ContainsKey(n.NodeGuid);
			} else {
				return this.Any<Node>(x => x==n);
			}
		}
		internal bool ContainsOver<T>(Node n) where T : Node
		{
			return EnumerateOver<T>(null).Any(x => x==n);
		}
		internal bool ContainsAll(params Node[] nodes)
		{
			return nodes.All(Contains);
		}
		internal Node FindContainingSubtree(params Node[] nodes)
		{
			// Returns the first enumerated subtree holding every given node, or an error node when
			// none does.
			return Enumerate<Node>().FirstOrDefault(x => x.ContainsAll(nodes)) ?? MakeError(new Explanation("No subtree found"));
		}
		
		/// <summary>
		/// Decides whether two steps of the derivation sit on the two sides of one split. First it
		/// walks up from this node to whichever of n1 and n2 comes first. It then climbs toward the
		/// other node, widening the changed region while each step's changed node contains it.
		/// Finally it asks that step to split its tree around the region, and an error from the
		/// split means false.
		/// </summary>
		internal bool AreParallelSteps(Node n1, Node n2)
		{
			if(n1==n2) {
				return false;
			}
			//first, find the lowest node that contains both given nodes in its step tree
			Node containerNode=null;
			Node otherNode=null;
			for(var n=this; n!=null; n=n.StepParent) {
				if(n1==n) {
					containerNode=n1;
					otherNode=n2;
				}
				if(n2==n) {
					containerNode=n2;
					otherNode=n1;
				}
				if(containerNode!=null) {
					break;
				}
			}
			if(containerNode==null) {
				return false;
			}
			var lastChangedNode=containerNode.GetChangedNode().StepParent;
			if(lastChangedNode==null) {
				return false;
			}
			//then find the higher bin op - A=B that splits containerNode up
			var step=containerNode.StepParent;
			while(step!=null&&step!=otherNode) {
				step=step.StepParent;
				if(step!=null&&step.GetChangedNode().Contains(lastChangedNode)) {
					lastChangedNode=step.GetChangedNode();
				}
			}
			if(step==null) {
				return false;
			}
			//then make sure all of the other nodes are the same except for the two nodes to either side of the "="
			var nc=step.GetChangedNode();
			var splitTree=((BinaryOperation)step).SplitTree(lastChangedNode, nc);
			if(splitTree.Error) {
				return false;
			} else {
				return true;
			}
		}
		
		internal Node DistributeCompletely()
		{
			return ApplyCompletely<BinaryOperation>(x => x.DistributeLeftOrRight(), true, false);
		}

		/// <summary>
		/// The stages run in a fixed order: expand trig functions, expand powers of sums,
		/// distribute powers with positive integer exponents, and distribute products. Then factors
		/// are sorted, implied operators set, the tree evaluated, sum terms sorted into polynomial
		/// order and the tree evaluated again.
		/// </summary>
		public Node ExpandCompletely()
		{
			if(Explanation==null) {
				Explanation=new Explanation("-----ExpandCompletely-----");
			}
			return ApplyCompletely<Trig>(x => x.ExpandStep(), true, false)
			.ApplyCompletely<Exponentiation>(x => x.ExpandAdditiveBase(), true, false)
			.ApplyCompletely<Exponentiation>(x => x.DistributeBaseWithPosIntExponent(), true, false).DistributeCompletely()
			.ApplyCompletely<Multiplication>(x => x.SortBy<Multiplication>(ComparerTypes.Rational()), true, false)

					.ApplyCompletely<Multiplication>(x => x.SetImpliedOperator(true), true, false)
			.ApplyCompletelyTryAssociating<BinaryOperation>(x => x.Evaluate(null), true)
					.ApplyCompletely<Addition>(x => x.SortBy<Addition>(ComparerPolynomialFormAddition.Comparer()), true, false)
			.ApplyCompletelyTryAssociating<BinaryOperation>(x => x.Evaluate(null), true);
		}

		internal bool IsMultipleOfSameTree(Node n)
		{
			// Treats a non-product as itself times an identity factor on the left. For example, x
			// and 4*x compare their rational left children with matching right children and give
			// true.
			var a=this as Multiplication??InsertMultiplicationLeftIdentity();
			var b=n as Multiplication??n.InsertMultiplicationLeftIdentity();
			if(a.LeftChild is RationalNumber&&b.LeftChild is RationalNumber&&a.RightChild.ValueEquals(b.RightChild)) {
				return true;
			}
			return false;
		}
		internal bool IsPowerOfSameTree(Node n)
		{
			// Treats a non-power as itself raised to an identity exponent on the right. For
			// example, x^2 and x match because both exponents are rational and the bases are equal
			// in value.
			var a=this as Exponentiation??InsertExponentiationRightIdentity();
			var b=n as Exponentiation??n.InsertExponentiationRightIdentity();
			if(a.RightChild is RationalNumber||a.RightChild.IsInFieldOfFractions()) {
				if(b.RightChild is RationalNumber||b.RightChild.IsInFieldOfFractions()) {
					if(a.LeftChild.ValueEquals(b.LeftChild)) {
						return true;
					}
				}
			}
			return false;
		}

		internal bool IsLikeTermTo(Node n)
		{
			// Any two rational numbers count as like terms.
			if(this is RationalNumber&&n is RationalNumber) {
				return true;
			}
			if(ValueEquals(n)) {
				return true;
			}
			if(IsMultipleOfSameTree(n)) {
				return true;
			}
			return false;
		}

		internal bool IsLikeFactorTo(Node n)
		{
			// Any two rational numbers count as like factors.
			if(this is RationalNumber&&n is RationalNumber) {
				return true;
			}
			if(ValueEquals(n)) {
				return true;
			}
			if(IsPowerOfSameTree(n)) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Treats a non-power as itself to the power 1.
		/// </summary>
		internal Node GetPower()
		{
			var bo=this as Exponentiation;
			if(bo!=null) {
				return bo.Exponent;
			}
			return new Factors.RationalNumber(1);
		}
		internal Node GetBase()
		{
			var bo=this as Exponentiation;
			if(bo!=null) {
				return bo.Base;
			}
			return this;
		}
		/// <summary>
		/// Gives the same result as GetPower.
		/// </summary>
		internal Node GetExponet()
		{
			var bo=this as Exponentiation;
			if(bo!=null) {
				return bo.Exponent;
			}
			return new Factors.RationalNumber(1);
		}

		/// <summary>
		/// A zero argument yields the other argument, made positive if it is a negative rational.
		/// For example, GCD(0,-4) gives 4. Two nonzero rationals go to RationalNumberGCD, and any
		/// other nonzero pair gives 1.
		/// </summary>
		internal static Node GCD(Node a, Node b)
		{
			var ra=a as RationalNumber;
			var rb=b as RationalNumber;

			if(a.Equals(RationalNumber.Zero)) {
				if(rb!=null&&rb.IsNegative()) {
					return new Factors.RationalNumber((decimal)-1*rb.Value);
				}
				return b.Clone();
			}
			if(b.Equals(RationalNumber.Zero)) {
				if(ra!=null&&ra.IsNegative()) {
					return new Factors.RationalNumber((decimal)-1*ra.Value);
				}
				return a.Clone();
			}


			if(ra!=null&&rb!=null) {
				return RationalNumber.RationalNumberGCD(ra, rb);
			} else {
				return 1;
			}

		}

		/// <summary>
		/// Folds pairwise from nodes[0], so the first element is also paired with itself.
		/// </summary>
		internal static Node GCD(params Node[] nodes)
		{
			if(nodes.Length==0) {
				return MakeError(new Explanation("Must find the GCD of at least one node"));
			}

			Node currNode=nodes[0];
			foreach(var n in nodes) {
				currNode=GCD(currNode, n);
			}
			return currNode;
		}

		/// <summary>
		/// Computes |a*b| divided by GCD(a,b). For example, 4 and -6 give a product of -24, which
		/// is negated to 24; a GCD of 2 then yields 12. Any non-integer or non-rational argument
		/// yields an error node.
		/// </summary>
		internal static Node LCM(Node a, Node b)
		{
			var ra=a as RationalNumber;
			if(ra==null) {
				return MakeError(new Explanation("Supported arguments for LCM are integers."));
			}
			if(!ra.IsInteger()) {
				return MakeError(new Explanation("Supported arguments for LCM are integers."));
			}
			var rb=b as RationalNumber;
			if(rb==null) {
				return MakeError(new Explanation("Supported arguments for LCM are integers."));
			}
			if(!rb.IsInteger()) {
				return MakeError(new Explanation("Supported arguments for LCM are integers."));
			}

			var gcd=GCD(a, b);
			Factors.RationalNumber m1=new Multiplication(a, b, true, true, false, false, null, null).EvaluateRationals(); //since we know  they are both integers
			if(m1.IsNegative()) {
				m1=new Multiplication(-1, m1, true, true, false, false, null, null).EvaluateRationals(); //only works with integers.
			}
			Fraction f=new Fraction(m1, gcd, false, false, null, null);
			return f.EvaluateRationals();
		}

		/// <summary>
		/// Gets the least common multiple with as few factors as possible.
		/// Thus, NCM(2x^-2, 3^2*x) would give: 2*3^2x^2 even though LCM(2x^-2, 3^2*x) would be 2*3^2x 
		/// </summary>
		internal static Node GetNiceCommonMultiple(Node a, Node b)
		{
			// Collects factors first from a and then from b, and multiplies them at the end. For
			// example, a=2x^2 and b=3x give 6 from LCM(2,3) and x^2 from the larger power of x.
			// The second pass skips both factors of b because they were already matched, so the
			// result is 6x^2.
			List<Node> factorsUsed=new List<Node>();

			foreach(var n1 in a.EnumerateOver<Multiplication>(null)) {
				bool alreadyAddedInMultiplication=false;
				Node numericLcm=null;
				var n1Pow=n1.GetPower() as RationalNumber;
				var n1Base=n1.GetBase();
				// Factors with a negative, zero, fractional or non-rational power are kept
				// unchanged.
				if(n1Pow==null || !n1Pow.IsInteger() || !n1Pow.IsPositive()) {
					factorsUsed.Add(n1);
					alreadyAddedInMultiplication=true;
					continue;
				}
				foreach(var n2 in b.EnumerateOver<Multiplication>(null)) {
					var n2Pow=n2.GetPower() as RationalNumber;
					var n2Base=n2.GetBase();
					if(n2Pow==null || !n2Pow.IsInteger() || !n2Pow.IsPositive()) {
						continue;//will add n2 everything when we go through b
					}
					if(n1Base is RationalNumber && n2Base is RationalNumber) {
						// Numeric factors are combined into one running LCM of their values;
						// e.g. 2 and 3^2 give 18.
						var lcm=LCM(numericLcm??n1.MakeRationalNumber(), n2.MakeRationalNumber());
						if(!lcm.Error) {
							numericLcm=lcm;
							alreadyAddedInMultiplication=true;
							continue;
						}
					} else {
						if(n1Base.ValueEquals(n2Base)) {
							// On equal powers the factor from b is kept.
							factorsUsed.Add(n1Pow.Value>n2Pow.Value? n1:n2);
							alreadyAddedInMultiplication=true;
							continue;
						}
					}
				}
				// The numeric LCM starts again for each factor of a and is added once per factor.
				if(numericLcm!=null) {
					factorsUsed.Add(numericLcm);
				}
				if(!alreadyAddedInMultiplication) {
					factorsUsed.Add(n1);
				}
			}
			foreach(var n2 in b.EnumerateOver<Multiplication>(null)) {
				bool alreadyAddedInMultiplication=false;
				var n2Pow=n2.GetPower() as RationalNumber;
				var n2Base=n2.GetBase();
				if(n2Pow==null || !n2Pow.IsInteger() || !n2Pow.IsPositive()) {
					factorsUsed.Add(n2);
					alreadyAddedInMultiplication=true;
					continue;
				}
				foreach(var n1 in a.EnumerateOver<Multiplication>(null)) {
					var n1Pow=n1.GetPower() as RationalNumber;
					var n1Base=n1.GetBase();
					if(n1Pow==null || !n1Pow.IsInteger() || !n1Pow.IsPositive()) {
						continue;
					}
					// Because && binds tighter than ||, a factor of b is skipped when both bases
					// are numeric or when its base matches one in a.
					if(n1Base is RationalNumber && n2Base is RationalNumber || n1Base.ValueEquals(n2Base)) {
						alreadyAddedInMultiplication=true;
						continue;
					}
				}
				if(!alreadyAddedInMultiplication) {
					factorsUsed.Add(n2);
				}
			}

			//get rid of exponent 0 and exponent 1, so that we don't have something like 2*2^1 days*feet
			//the order of the next lines are important. If this line comes before any of the parts modifying factors used, the answer might be a raw 1.
			factorsUsed=factorsUsed.Where(x => !x.Equals(Multiplication.LeftIdentity)&&!x.Equals(Multiplication.RightIdentity)).ToList();

			return Multiplication.MakeProduct(factorsUsed);
		}

		/// <summary>
		/// Divides |a|*|b| by their nice common multiple and simplifies. For example, 2x^2 and 3x
		/// give 6x^3 over 6x^2, which is x. Any leading negative is then removed.
		/// </summary>
		internal static Node GetNiceCommonDivisor(Node a, Node b)
		{
			var product=GetNiceCommonMultiple(a, b);

			Node posA=a.HasLeadingNegative()? a.Negate():a;
			Node posB=b.HasLeadingNegative()? b.Negate():b;

			Fraction f=new Fraction(new Multiplication(posA, posB, true, true, false, false, null, null), product, false, false, null, null);
			var ret=f.ApplyRepeatedly<Fraction>(x => x.ReduceAndApplyId(false), false, 0)
				.ApplyRepeatedly<Multiplication>(x => x.MoveAndCombineStep(null), false, 0)
				.ApplyRepeatedly<Multiplication>(x => x.MakeImpliedNegativeOne(), false, 0);
			return ret.HasLeadingNegative()? ret.Negate():ret;
		}

		/// <summary>
		/// Turns each operand into a fraction and returns 1 over the nice common multiple of the
		/// two denominators. For example, x/2 and y/3 give 1/6. A non-fraction that is not a
		/// product counts as having denominator 1.
		/// </summary>
		internal static Node GetNiceCommonDenominator(Node a, Node b)
		{
			Node posA=a.HasLeadingNegative()? a.Negate():a;
			Node posB=b.HasLeadingNegative()? b.Negate():b;

			Fraction fracA=posA as Fraction;
			Fraction fracB=posB as Fraction;
			if(fracA==null) {
				if(posA is Multiplication && a is Multiplication) {
					var m=((Multiplication)posA);
					// A product without a fraction contributes only 1 over the common denominator
					// of its two factors; a term negated into -1 times itself is not split again.
					fracA=new Fraction(1, GetNiceCommonDenominator(m.LeftChild, m.RightChild), false, false, null, null);
				} else {
					fracA=new Fraction(posA, 1, false, false, null, null);
				}
			}
			if(fracB==null) {
				if(posB is Multiplication && b is Multiplication) {
					var m=((Multiplication)posB);
					fracB=new Fraction(1, GetNiceCommonDenominator(m.LeftChild, m.RightChild), false, false, null, null);
				} else {
					fracB=new Fraction(posB, 1, false, false, null, null);
				}
			}
			return new Fraction(1, GetNiceCommonMultiple(fracA.Denominator, fracB.Denominator), false, false, null, null);
		}

		/// <summary>
		/// Each list overload reads nodes up to three times, so the sequence must yield the same
		/// items on every pass. Aggregate seeds with the first node, so it is also combined with
		/// itself.
		/// </summary>
		internal static Node GetNiceCommonMultiple(IEnumerable<Node> nodes)
		{
			if(!nodes.Any()) {
				return MakeError(new Explanation("Must find the NCM of at least one node"));
			}
			var node1=nodes.First();
			return nodes.Aggregate(node1, GetNiceCommonMultiple);
		}
		internal static Node GetNiceCommonDivisor(IEnumerable<Node> nodes)
		{
			if(!nodes.Any()) {
				return MakeError(new Explanation("Must find the NCD of at least one node"));
			}
			var node1=nodes.First();
			var ret=nodes.Aggregate(node1, GetNiceCommonDivisor);
			// The sign is removed, and the result is returned without its intermediate steps.
			if(ret.IsNegative()) {
				return ret.Negate().SkipIntermediateSteps();
			}
			return ret.SkipIntermediateSteps();
		}

		internal static Node GetNiceCommonDenominator(IEnumerable<Node> nodes)
		{
			if(!nodes.Any()) {
				return MakeError(new Explanation("Must find the NCD of at least one node"));
			}
			var node1=nodes.First();
			var ret=nodes.Aggregate(node1, GetNiceCommonDenominator);
			if(ret.IsNegative()) {
				return ret.Negate().SkipIntermediateSteps();
			}
			return ret.SkipIntermediateSteps();

		}

		/// <summary>
		/// Returns the factor that turns n into multipleOfN by reducing multipleOfN/n. For example,
		/// n=3x and multipleOfN=6x^2 give 2x. When n is One, multipleOfN itself is returned.
		/// </summary>
		internal static Node GetCommonizer(Node n, Node multipleOfN)
		{
			if(n.Equals(RationalNumber.One)) {
				return multipleOfN;
			}
			Fraction f=new Fraction(multipleOfN, n, false, false, null, null);
			return f.ApplyRepeatedly<Fraction>(x => x.ReduceAndApplyId(false), false, 0)
			.ApplyRepeatedly<Multiplication>(x => x.MoveAndCombineStep(null), false, 0);
		}

		/// <summary>
		/// Degree nodes are never radians, and non-numeric nodes always count as radians. A plain
		/// number is judged by ConversionOper from its solver text.
		/// </summary>
		internal static bool DetermineIfInRadians(Node n)
		{
			if(n is Degree) {
				return false;
			}
			var rn=n.MakeRationalNumber();
			if(rn.Error) {
				return true;
			}
			return !new ConversionOper(rn.ToSolverFormat(), new ProblemInfo()).InDegrees();
		}

		/// <summary>
		/// The stack is filled from this node back to the first step and enumerates from the top.
		/// The result therefore runs from the oldest step to this one. Each step's detail chain is
		/// reversed before pushing, so it comes out in order between the step's parent and the
		/// step.
		/// </summary>
		internal IEnumerable<Node> StepsWithMoreDetail()
		{
			var ret=new Stack<Node>();
			ret.Push(this);
			var n=this;
			while(n.StepParent!=null) {
				if(n.MoreDetail!=null) {
					foreach(var n2 in n.MoreDetail.StepsWithMoreDetail().Reverse()) {
						ret.Push(n2);
					}
				}
				n=n.StepParent;
				ret.Push(n);
			}
			return ret;
		}

		internal static string WrapMathML(IMathMLable obj, CultureInfo ci, bool color)
		{
			// Falls back to the "en" culture when none is given.
			ci=ci??new CultureInfo("en");
			var mathml=obj.ToMathML(ci,0);
			var classAdd=color ?" class='ExplanationBlue' ":"";
			return "<script type=\"math/mml\"><math"+classAdd+"><mstyle displaystyle=\"true\">"+mathml+"</mstyle></math></script>";
		}

		/// <summary>
		/// Yields the two default ways to view a node as a product, with the identity on the left
		/// and then on the right; subclasses may override this.
		/// </summary>
		internal virtual IEnumerable<Multiplication> MakeMultiplication()
		{
			yield return InsertMultiplicationLeftIdentity();
			yield return InsertMultiplicationRightIdentity();
		}
	}
}
