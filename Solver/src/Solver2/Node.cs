/*
 * An abstract expression-tree node that also records how it was derived: each node links through a
 * step-parent chain to the earlier form of the expression it came from, along with an explanation
 * and difficulty for that step. Rewrites run by applying a delegate to matching nodes
 * (ApplyRecursivelyWhen) and repeating that until the result stops changing (ApplyRepeatedly),
 * with variants for negated operands, associativity and rule-pattern matching. MakeMoreDetail
 * collapses a run of steps into one visible step and keeps the finer chain in MoreDetail. Systems
 * of equations are turned into a text form, handed to an equation solver, and its output lines are
 * parsed back into nodes.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Solver.Solver2.Explanations;
using Solver.Solver2.Attributes;
using Solver2._0;

namespace Solver2
{
    public abstract partial class Node : Solver.Solver2.ILatexable, Solver.Solver2.IMathMLable, Solver.Solver2.ISeoable, Solver.Solver2.ISolverable
    {
        /// <summary>
        /// Previous form of this expression in the derivation; following StepParent repeatedly
        /// walks back to the first form, and Steps() returns that walk in forward order. Only this
        /// class's methods reassign it after construction.
        /// </summary>
        private Node _stepParent;
        /// <summary>
        /// Set from the useContext argument of MakeMoreDetail on the summary node it returns.
        /// </summary>
        protected internal bool UseContextInMoreDetail = true;
        /// <summary>
        /// Set by MakeMoreDetail on the summary node to the last node of the detailed chain it
        /// replaced.
        /// </summary>
        internal Node MoreDetail;
        internal DifficultyMap Difficulty = DifficultyMap.Unknown;
        /// <summary>
        /// Taken from a shared static counter with an atomic increment, so every node gets a
        /// distinct, increasing id even when nodes are built on several threads.
        /// </summary>
        internal readonly long NodeGuid = Interlocked.Increment(ref _nextGuid);
        internal readonly Dictionary<long, Node> Factors = new Dictionary<long, Node>();
        public Explanation Explanation;
        internal Explanation UndefinedExplanation;
        internal Node ChangedNode;
        internal StatusEnum Status;
        Explanation _derivationMethod;
        string _integrationMethod = "";
        string _limitMethod = "";
        internal NodeAttribute Attribute;

        internal abstract Node Clone();
        internal abstract bool ValueEquals(Node other);
        internal abstract IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false);
        internal abstract Solver2.Factors.RationalNumber MakeRationalNumber(SimplifyOptions so = null);
        internal abstract string ToMathMLUndecorated(CultureInfo ci, int depth);
        public abstract string ToSeoText(SeoTextOptions options);

        /// <summary>
        /// Setting false does not restore a previous status: it always writes Defined, overwriting
        /// Undefined or DoesNotExist as well.
        /// </summary>
        internal bool Error
        {
            get { return Status == StatusEnum.Error; }
            set { Status = value ? StatusEnum.Error : StatusEnum.Defined; }
        }

        internal Node StepParent
        {
            get { return _stepParent; }
        }

        internal const int numStrategies = 9;
        /// <summary>
        /// Write-once: the first non-null value sticks and later assignments are ignored; assigning
        /// null while unset leaves it open.
        /// </summary>
        internal Explanation DerivationMethod
        {
            get { return _derivationMethod; }
            set { if (_derivationMethod == null) _derivationMethod = value; }
        }

        /// <summary>
        /// Write-once while empty: the first non-empty string sticks, later assignments are
        /// ignored.
        /// </summary>
        internal string IntegrationMethod
        {
            get { return _integrationMethod; }
            set { if (_integrationMethod == "") _integrationMethod = value; }
        }

        /// <summary>
        /// Same write-once-while-empty rule as IntegrationMethod.
        /// </summary>
        internal string LimitMethod
        {
            get { return _limitMethod; }
            set { if (_limitMethod == "") _limitMethod = value; }
        }

        internal HashSet<SimplifyOptions> failedSimplifyAttempts = new HashSet<SimplifyOptions>();

        protected Node(Node stepParent = null, Explanation explanation = null)
        {
            // A new node counts as its own changed node until something else sets ChangedNode.
            ChangedNode = this;
            _stepParent = stepParent;
            Explanation = explanation;
        }

        /// <summary>
        /// Links a node directly to stepParent, dropping whatever steps lay between; null clears
        /// the link and passing this leaves the link alone. If IsDescendantOf reports stepParent as
        /// lying below this node, a clone receives the new link and this node keeps its own.
        /// Explanation and difficulty are overwritten only when non-null, so callers can relink
        /// without losing them.
        /// </summary>
        internal Node SkipIntermediateSteps(Node stepParent = null, Explanation explanation = null, DifficultyMap difficulty = null)
        {
            var node = this;
            if (!ReferenceEquals(stepParent, this))
            {
                if (stepParent != null && stepParent.IsDescendantOf(this))
                    node = Clone();
                node._stepParent = stepParent;
            }

            if (explanation != null)
                node.Explanation = explanation;

            if (difficulty != null)
                node.Difficulty = difficulty;

            return node;
        }

        /// <summary>
        /// Removes one node from this node's step chain by pointing its successor at its
        /// predecessor. For the chain this → A → B → C, skipping B sets A's parent to C and returns
        /// this; skipping this itself changes nothing and returns A as the new head. If stepToSkip
        /// is not in the chain, nothing changes.
        /// </summary>
        internal Node FindAndSkipStep(Node stepToSkip)
        {
            if (stepToSkip == null)
                return this;
            if (ReferenceEquals(stepToSkip, this)) 
                return _stepParent;

            Node retNode = this, step = _stepParent;
            for (; step != null; step = step._stepParent)
            {
                if (ReferenceEquals(step, stepToSkip))
                {
                    retNode._stepParent = step._stepParent;
                    break;
                }
                    // Runs on every pass that does not break, so retNode always trails step by one
                    // link.
                    retNode = step;
            }

            return this;
        }

        internal delegate Node TypeToNode<in T>(T x);
        internal delegate bool TypeToBool<in T>(T x);

        /// <summary>
        /// This base version can only rewrite the node itself, since a plain node has no children.
        /// The replacement is kept only if func returned a different, non-null node that is not an
        /// error (or errors are allowed by returnErrors); otherwise this node comes back unchanged.
        /// </summary>
        internal virtual Node ApplyRecursivelyWhen<T>(TypeToNode<T> func, TypeToBool<T> when, bool postOrder = true, bool returnErrors = false, bool reassociateLeft = false) where T : Node
        {
            if (this is T && when((T) this))
            {
                var node = func((T) this);
                if (node != null && !ReferenceEquals(node, this) && (!node.Error || returnErrors))
                    return node;
            }
            return this;
        }

        /// <summary>
        /// Feeds func its own output until it returns the same reference, an equal node when
        /// checkEqual is set, an error, an undefined or non-existent node, or a node that is not a
        /// T. Example: a → b → b stops after the second call and returns b. A result already seen
        /// earlier in the run, as in a → b → a, throws LoopException instead of cycling forever,
        /// and so does exceeding maxLoopCount when it is positive.
        /// </summary>
        internal Node ApplyRepeatedly<T>(TypeToNode<T> func, bool checkEqual = false, int maxLoopCount = 0) where T : Node
        {
            var node = this;
            var prevNode = node;
            var prevNodes = new HashSet<Node>();
            bool firstTime = true;
            while (node is T && node.Status != StatusEnum.Undefined  && node.Status != StatusEnum.DoesNotExist &&
                    !node.Error && (firstTime || (!ReferenceEquals(node, prevNode) && (!checkEqual || !node.Equals(prevNode)))))
            {
                prevNode = node;
                node = func((T)node);
                // The set holds only the inputs of earlier calls, so a func that returns its input
                // unchanged ends the loop normally instead of tripping this check.
                if (prevNodes.Contains(node))
                    throw new Parser.LoopException(node + " found twice in ApplyRepeatedly.");
                prevNodes.Add(prevNode);
                firstTime = false;

                if (maxLoopCount > 0 && prevNodes.Count > maxLoopCount)
                {
                    throw new Parser.LoopException("Max loop count passed:" + ToString());
                }
            }
            // An error result is never returned; the last non-error node is returned instead.
            if (!node.Error)
                prevNode = node;
            return prevNode;
        }

        internal Node Apply<T>(T node, TypeToNode<T> func) where T : Node
            // func is applied to node, returns new root node with proper step parent
        {
            // Matches the target by reference, not by value, so only that exact instance is
            // replaced; returnErrors is true so an error from func reaches the caller.
            return ApplyRecursivelyWhen(func, (T x) => ReferenceEquals(x, node), true, true);
        }

        internal Node ApplyCompoundExprOper(Func<Solver.CompoundExprOper, Solver.StepHolder> func)
        {
            // The node goes to the older solver as text; a step result with no localStep is
            // reported as an error node rather than an exception.
            var compoundExpr = new Solver.CompoundExprOper(ToSolverFormat(), new Solver.Input.ProblemInfo());
            var apply = func(compoundExpr);
            if (apply.localStep == null)
                return MakeError("CompoundExprOper function failed.");
            return StepHolderNode.MakeLastStepNode(apply, this);
        }

        internal Node ApplyRecursively<T>(TypeToNode<T> func, bool postOrder = true, bool reassociateLeft = false) where T : Node
        {
            // Every T is visited, and error results are discarded in favour of the original node.
            return ApplyRecursivelyWhen(func, x => true, postOrder, false, reassociateLeft);
        }

        internal Node ApplyRecursivelyTryAssociating<T>(TypeToNode<T> func, bool postOrder = true)
                                                        where T : Operators.BinaryOperators.BinaryOperation
        {
            return ApplyRecursively<T>(x => x.ApplyTryAssociating(func), postOrder);
        }

        internal Node ApplyRecursivelyTryAssociatingWhen<T>(TypeToNode<T> func, TypeToBool<T> when, bool postOrder = true)
                                                        where T : Operators.BinaryOperators.BinaryOperation
        {
            // Inside each T found, func is applied where when holds, using that node's own
            // traversal.
            return ApplyRecursivelyTryAssociating<T>(x => x.ApplyRecursivelyWhen(func, when, postOrder), true);
        }

        internal Node ApplyCompletely<T>(TypeToNode<T> func, bool postOrder = true, bool reassociateLeft = false) where T : Node
        {
            // Repeats full recursive passes until a pass returns the same reference; using Node as
            // the loop type keeps iterating whatever node type a pass produces.
            return ApplyRepeatedly<Node>(x => x.ApplyRecursively(func, postOrder, reassociateLeft));
        }

        internal Node ApplyCompletelyWhen<T>(TypeToNode<T> func, TypeToBool<T> when, bool postOrder = true, bool reassociateLeft = false) where T : Node
        {
            return ApplyRepeatedly<Node>(x => x.ApplyRecursivelyWhen(func, when, postOrder, false, reassociateLeft));
        }

        internal Node ApplyCompletelyTryAssociating<T>(TypeToNode<T> func, bool postOrder = true)
                                                        where T : Operators.BinaryOperators.BinaryOperation
        {
            return ApplyRepeatedly<Node>(x => x.ApplyRecursivelyTryAssociating(func, postOrder));
        }

        /// <summary>
        /// When nothing changed, or the whole change took a single step (the result's parent is
        /// this), the result is returned as is. Otherwise the steps are collapsed into one step
        /// from this node with moreDetailExplanation, and the finer steps stay reachable through
        /// MoreDetail.
        /// </summary>
        internal Node ApplyCompletelyPutInMoreDetail<T>(TypeToNode<T> func, Explanation moreDetailExplanation, DifficultyMap dm = null, bool reassociateLeft = false) where T : Node
        {
            var newNode = ApplyCompletely(func, true, reassociateLeft);
            if (ReferenceEquals(newNode, this) || ReferenceEquals(newNode.StepParent, this))
                return newNode;
            return newNode.MakeMoreDetail(this, moreDetailExplanation, dm);
        }

        internal Node ApplyCompletelyPutInMoreDetailWhen<T>(TypeToNode<T> func, TypeToBool<T> when, Explanation moreDetailExplanation, DifficultyMap dm = null, bool reassociateLeft = false) where T : Node
        {
            var newNode = ApplyCompletelyWhen(func, when, true, reassociateLeft);
            if (ReferenceEquals(newNode, this) || ReferenceEquals(newNode.StepParent, this))
                return newNode;
            return newNode.MakeMoreDetail(this, moreDetailExplanation, dm);
        }

        /// <summary>
        /// Treats a product -1·x as a negated x: func is applied to x in place inside the product,
        /// and the when filter is checked against x rather than the product. If x becomes a
        /// rational number, say 5, then -1·5 is replaced by the single number MakeRationalNumber
        /// returns, keeping that step's parent and explanation. Any other node is handed to func
        /// directly when it is a T that passes when.
        /// </summary>
        Node GetNewFunc<T>(TypeToNode<T> origFunc, TypeToBool<T> when = null) where T : Node
        {
            Node ret;
            var mult = this as Operators.BinaryOperators.Multiplication;
            if (mult != null && mult.LeftChild.Equals(Solver2.Factors.RationalNumber.NegativeOne))
            {
                var tmp = mult.RightChild as T;
                if (tmp != null)
                {
                    if (when != null && !when(tmp))
                        return this;
                    ret = mult.Apply(tmp, origFunc);
                    if (((Operators.BinaryOperators.Multiplication)ret).RightChild is Solver2.Factors.RationalNumber)
                        return ret.MakeRationalNumber().SkipIntermediateSteps(ret.StepParent, ret.Explanation);
                    return ret;
                }
            }
            var t = this as T;
            if (t == null)
                return this;
            if (when != null && !when(t))
                return this;
            ret = origFunc(t);
            return ret;
        }

        internal Node ApplyCompletelyFixNeg<T>(TypeToNode<T> func, bool reassociateLeft = false) where T : Node
        {
            // Every node goes through GetNewFunc, so a -1·x product is handled as a unit rather
            // than leaving -1 as a separate factor.
            TypeToNode<Node> newfunc = x => x.GetNewFunc(func);
            return ApplyCompletely(newfunc, false, reassociateLeft);
        }

        internal Node ApplyCompletelyPutInMoreDetailFixNeg<T>(TypeToNode<T> func, Explanation moreDetailExplanation, DifficultyMap dm = null, bool reassociateLeft = false) where T : Node
        {
            // Same collapsing rule as ApplyCompletelyPutInMoreDetail, using the negation-aware
            // pass.
            var newNode = ApplyCompletelyFixNeg(func, reassociateLeft);
            if (ReferenceEquals(newNode, this) || ReferenceEquals(newNode.StepParent, this))
                return newNode;
            return newNode.MakeMoreDetail(this, moreDetailExplanation, dm);
        }

        /// <summary>
        /// Uses the first way the rule pattern matches anywhere in this tree. The variables bound
        /// by that match are substituted into target, the matched subtree (MatchNode) is replaced
        /// inside the matched tree (Steps), and the result is linked straight to that tree as one
        /// step. If there is no match, an error node is returned instead of an exception.
        /// </summary>
        internal Node Transform(Node rule, Node target, Explanation explanation, MatchObject mo = null, DifficultyMap dm = null)
        {
            var matchObj = rule.Match(this, mo ?? new MatchObject(), true, true).FirstOrDefault();
            if (matchObj == null)
                return MakeError(new Explanation("Could not match rule"));
            var targetSubbed = target.Substitute(matchObj.GetAllMatches());
            return matchObj.Steps.Apply(matchObj.MatchNode, x => targetSubbed).SkipIntermediateSteps(matchObj.Steps, explanation, dm); 
        }

        /// <summary>
        /// Two-step form of Transform: the match is first rewritten to the substituted
        /// intermediate, then the intermediate to the substituted target. Each step gets its own
        /// link; the explanation texts here are fixed rather than passed in.
        /// </summary>
        internal Node Transform(Node rule, Node intermediate, Node target, MatchObject mo = null, DifficultyMap dm = null)
        {
            var matchObj = rule.Match(this, mo ?? new MatchObject(), true, true).FirstOrDefault();
            if (matchObj == null)
                return MakeError(new Explanation("Could not match rule"));
            var targetSubbed = target.Substitute(matchObj.GetAllMatches());
            var intermediateSubbed = intermediate.Substitute(matchObj.GetAllMatches());
            var first = matchObj.Steps.Apply(matchObj.MatchNode, x => intermediateSubbed);
            first = first.SkipIntermediateSteps(matchObj.Steps, new Explanation("Rewrite {0} in terms of sines and cosines.", this), dm);
            return first.Apply(intermediateSubbed, x => targetSubbed).SkipIntermediateSteps(first, new Explanation("Cancel the common factors."), dm);
        }

        /// <summary>
        /// Leaf nodes have no children; node types with operands return them, and every traversal
        /// below depends on this.
        /// </summary>
        internal virtual IEnumerable<Node> Children()
        {
            yield break;
        }

        /// <summary>
        /// For each name in dict, every variable of that name is replaced by the mapped node. When
        /// the replacement is a rational number that sits as the right operand of a -1 product, the
        /// product is evaluated at once, so substituting x = 3 into -1·x yields -3 rather than
        /// -1·3. All substitutions are collapsed into one step labelled "Substitute."; if nothing
        /// changed, the original node is returned without a new step.
        /// </summary>
        internal Node Substitute(SortedDictionary<string, Node> dict)
        {
            var ret = this;
            foreach (var subs in dict)
            {
                var varString = subs.Key;
                var varNode = subs.Value;
                foreach (var vbl in Enumerate<Solver2.Factors.Variable>().Where(x => x.Name.Equals(varString)))
                {
                    ret = ret.Apply(vbl, x => varNode);
                    if (varNode is Solver2.Factors.RationalNumber)
                    {
                        var mult = ret.GetParentOf(varNode) as Operators.BinaryOperators.Multiplication;
                        if (mult != null && mult.LeftChild.Equals(Solver2.Factors.RationalNumber.NegativeOne))
                            ret = ret.Apply(mult, x => x.EvaluateRationals());
                    }
                }
            }
            if (ReferenceEquals(ret, this))
                return this;

            return ret.SkipIntermediateSteps(this, new Explanation("Substitute."));
        }

        internal Node Substitute(Node from, Node to)
        {
            // Every subtree that Equals from is replaced by to. When nothing matches, this node
            // itself comes back, with its Explanation overwritten by the substitute text.
            return Enumerate<Node>().Where(x => Equals(x, from)).Aggregate(this, (current, node) => current.Apply(node, x => to)).SkipIntermediateSteps(this, "Substitute.");
        }

        internal static Node Make(string str)
        {
            return Parser.InputParser.MakeNode(str);
        }

        public static implicit operator Node(double d)
        {
            // The double-to-decimal cast throws OverflowException for NaN, infinities, and values
            // outside decimal's range.
            return new Solver2.Factors.RationalNumber((decimal)d, 0, false);
        }
        public static implicit operator Node(int i)
        {
            return new Solver2.Factors.RationalNumber(i, 0, false);
        }
        public static implicit operator Node(decimal d)
        {
            return new Solver2.Factors.RationalNumber(d, 0, false);
        }

        /// <summary>
        /// Builds the node only; nothing is simplified or evaluated.
        /// </summary>
        public static Node operator *(Node left, Node right)
        {
            return new Operators.BinaryOperators.Multiplication(left, right);
        }

        public static Node operator +(Node left, Node right)
        {
            return new Operators.BinaryOperators.Addition(left, right);
        }

        /// <summary>
        /// Each Insert…Identity method wraps the node with the operation's identity element, such
        /// as 1·x or x+0, and links the result back to the node as a single explained step.
        /// </summary>
        internal Operators.BinaryOperators.Multiplication InsertMultiplicationLeftIdentity()
        {
            return new Operators.BinaryOperators.Multiplication(Operators.BinaryOperators.Multiplication.LeftIdentity,
                this, true, true, false, false, this, new Explanation("Multiply by {0}.", Solver2.Factors.RationalNumber.One));
        }

        internal Operators.BinaryOperators.Multiplication InsertMultiplicationRightIdentity()
        {
            return new Operators.BinaryOperators.Multiplication(this,
                Operators.BinaryOperators.Multiplication.RightIdentity, true, true, false, false, this,
                new Explanation("Multiply by {0}.", Solver2.Factors.RationalNumber.One));
        }

        internal Operators.BinaryOperators.Addition InsertAdditionLeftIdentity()
        {
            return new Operators.BinaryOperators.Addition(Operators.BinaryOperators.Addition.LeftIdentity,
                this, true, false, false, this, new Explanation("Add {0}.", Solver2.Factors.RationalNumber.Zero));
        }

        internal Operators.BinaryOperators.Addition InsertAdditionRightIdentity()
        {
            return new Operators.BinaryOperators.Addition(this,
                Operators.BinaryOperators.Addition.RightIdentity, true, false, false, this,
                new Explanation("Add {0}.", Solver2.Factors.RationalNumber.Zero));
        }


        internal Operators.BinaryOperators.Exponentiation InsertExponentiationRightIdentity()
        {
            return new Operators.BinaryOperators.Exponentiation(this, Operators.BinaryOperators.Exponentiation.RightIdentity,
                false, false, this, new Explanation("Raise {0} to the power of {1}.", this, Solver2.Factors.RationalNumber.One));
        }


        internal Operators.BinaryOperators.Fraction InsertFractionRightIdentity()
        {
            return new Operators.BinaryOperators.Fraction(this, Operators.BinaryOperators.Fraction.RightIdentity,
                false, false, this, new Explanation("Write {0} as a fraction with denominator {1}.", this, 
                    Operators.BinaryOperators.Fraction.RightIdentity)) {Difficulty = DifficultyMap.WriteAsFractionOverOne};
        }

        internal virtual Node GetChangedNode()
        {
            return this;
        }

        /// <summary>
        /// Rewrites this node as an expression of equal value that contains bo, where this must be
        /// bo's left operand (checked with Equals): a+b becomes (a+b)+(-1·b), a·b becomes
        /// (a·b)·b^-1, a^b becomes (a^b)^(1/b), and a/b becomes b·(a/b). The rewrite is linked to
        /// this as one step. Any other operation, or a bo without this on the left, returns an
        /// error node.
        /// </summary>
        internal Operators.BinaryOperators.BinaryOperation InsertBinOpAndInverseLeft(Operators.BinaryOperators.BinaryOperation bo)
        {
            if (bo.LeftChild.Equals(this))
            {
                if (!(bo is Operators.BinaryOperators.Addition) && !(bo is Operators.BinaryOperators.Multiplication) && 
                    !(bo is Operators.BinaryOperators.Exponentiation) && !(bo is Operators.BinaryOperators.Fraction))
                    return Operators.BinaryOperators.BinaryOperation.MakeError(new Explanation("With {0} as the left operand, supported binary operations are Addition, Multiplication, Exponentiation, and Fraction.", this));
                Node newNode = null;
                if (bo is Operators.BinaryOperators.Addition)
                {
                    var negR = new Operators.BinaryOperators.Multiplication(-1, bo.RightChild, true, true, false, false);
                    negR.EvaluateRationals();
                    newNode = new Operators.BinaryOperators.Addition(bo, negR, true, false, false, null, null);
                }
                if (bo is Operators.BinaryOperators.Multiplication)
                    newNode = new Operators.BinaryOperators.Multiplication(bo, new Operators.BinaryOperators.Exponentiation(bo.RightChild, (Node)(-1), false, false), true, true, false, false);
                if (bo is Operators.BinaryOperators.Exponentiation)
                    newNode = new Operators.BinaryOperators.Exponentiation(bo, new Operators.BinaryOperators.Fraction(Solver2.Factors.RationalNumber.One, bo.RightChild, false, false), false, false);
                if (bo is Operators.BinaryOperators.Fraction)
                    newNode = new Operators.BinaryOperators.Multiplication(bo.RightChild, bo, true, true, false, false);
                newNode = newNode.SkipIntermediateSteps(this,
                    new Explanation("Rewrite {0} as {1}.", this, newNode), null);
                return (Operators.BinaryOperators.BinaryOperation)newNode;
            }
            return Operators.BinaryOperators.BinaryOperation.MakeError(new Explanation("The inserted binary operation must have {0} as an operand.", this));
        }
                                                                                   
        /// <summary>
        /// Mirror of InsertBinOpAndInverseLeft with this as bo's right operand: a+b becomes
        /// (-a)+(a+b), a·b becomes a^-1·(a·b), an exponentiation is wrapped in a Log built from its
        /// base and itself, and a Log is wrapped as its base raised to that Log.
        /// </summary>
        internal Operators.BinaryOperators.BinaryOperation InsertBinOpAndInverseRight(Operators.BinaryOperators.BinaryOperation bo)
        {
            if (bo.RightChild.Equals(this))
            {
                if (!(bo is Operators.BinaryOperators.Addition) && !(bo is Operators.BinaryOperators.Multiplication) && 
                    !(bo is Operators.BinaryOperators.Exponentiation) && !(bo is Operators.BinaryOperators.Log))
                    return Operators.BinaryOperators.BinaryOperation.MakeError(new Explanation("With {0} as the right operand, supported binary operations are Addition, Multiplication, Exponentiation, and Log.", this));
                Node newNode = null;
                if (bo is Operators.BinaryOperators.Addition)
                {
                    Node negL = new Operators.BinaryOperators.Multiplication(-1, bo.LeftChild, true, true, false, false);
                    // The evaluated form of -1·a is used only when evaluation did not fail;
                    // otherwise the unevaluated product stays.
                    var tmp = ((Operators.BinaryOperators.Multiplication)negL).EvaluateRationals();
                    if (!tmp.Error)
                        negL = tmp;
                    newNode = new Operators.BinaryOperators.Addition(negL, bo, true, false, false, null, null);
                }
                if (bo is Operators.BinaryOperators.Multiplication)
                    newNode = new Operators.BinaryOperators.Multiplication(new Operators.BinaryOperators.Exponentiation(bo.LeftChild, (Node)(-1), false, false), bo, true, true, false, false);
                if (bo is Operators.BinaryOperators.Exponentiation)
                    newNode = new Operators.BinaryOperators.Log(bo.LeftChild, bo, false, null, null);
                if (bo is Operators.BinaryOperators.Log)
                    newNode = new Operators.BinaryOperators.Exponentiation(bo.LeftChild, bo, false, false, null, null);
                newNode = newNode.SkipIntermediateSteps(this,
                    new Explanation("Rewrite {0} as {1}.", this, newNode), null);
                return (Operators.BinaryOperators.BinaryOperation)newNode;
            }
            return Operators.BinaryOperators.BinaryOperation.MakeError(new Explanation("The inserted binary operation must have {0} as an operand.", this));
        }

        /// <summary>
        /// Multiplies by n/n, which is 1, on the left; the returned product is linked to this as
        /// one explained step.
        /// </summary>
        internal Operators.BinaryOperators.Multiplication InsertLeftMultiplicationIdentityAsFraction(Node numAndDenom)
        {
            var newNode =  new Operators.BinaryOperators.Multiplication(new Operators.BinaryOperators.Fraction(numAndDenom, numAndDenom, false, false),
                this, true, true, false, false);
            return (Operators.BinaryOperators.Multiplication) newNode.SkipIntermediateSteps(this,
                new Explanation("Multiply {0} by {1}.", newNode.RightChild, newNode.LeftChild));
        }

        /// <summary>
        /// Right-hand counterpart of the left n/n insertion.
        /// </summary>
        internal Operators.BinaryOperators.Multiplication InsertRightMultiplicationIdentityAsFraction(Node numAndDenom)
        {
            var newNode = new Operators.BinaryOperators.Multiplication(this, new Operators.BinaryOperators.Fraction(numAndDenom, numAndDenom, false, false),
                true, true, false, false, null, null);
            return (Operators.BinaryOperators.Multiplication)newNode.SkipIntermediateSteps(this,
                new Explanation("Multiply {0} by {1}.", newNode.LeftChild, newNode.RightChild));
        }

        /// <summary>
        /// The stack is filled from this node back to the first step, so enumeration yields the
        /// oldest form first and this node last. For this → A → B it yields B, A, this.
        /// </summary>
        public IEnumerable<Node> Steps()
        {
            var stack = new Stack<Node>();
            stack.Push(this);
            var node = this;
            while (node.StepParent != null)
            {
                stack.Push(node = node.StepParent);
            }
            return stack;
        }

        /// <summary>
        /// Walks the tree in post-order by default or in pre-order, yielding nodes of type T. With
        /// onlyType the walk stops at the first node that is not a T, so nothing below it is
        /// yielded.
        /// </summary>
        internal IEnumerable<T> Enumerate<T>(bool postOrder = true, bool onlyType = false, bool includeLimitParts = true) where T : Node
        {
            if (onlyType && !(this is T))
                yield break;
            if (!postOrder && this is T)
                yield return (T)this;
            // Without includeLimitParts a nested limit is visited but not the parts inside it.
            if (includeLimitParts || !(this is Solver.Solver2.Operators.UnaryOperators.Limit))
                foreach (var child in Children().SelectMany(x => x.Enumerate<T>(postOrder, onlyType, includeLimitParts)))
                    yield return child;
            if (postOrder && this is T)
                yield return (T)this;
        }

        /// <summary>
        /// Yields the frontier beneath a run of T nodes: it descends through every T that passes
        /// func and yields the first node on each path that does not. With T = Addition, (a+b)+c
        /// yields a, b, c. A T with no children yields nothing.
        /// </summary>
        internal IEnumerable<Node> EnumerateOver<T>(TypeToBool<T> func = null) where T : Node
        {
            if (!(this is T) || (func != null && !func((T) this)))
                yield return this;
            else
            {
                foreach (var child in Children().SelectMany(x => x.EnumerateOver(func)))
                    yield return child;
            }
        }

        internal bool Any<T>(TypeToBool<T> func = null) where T : Node
        {
            // Searches the whole tree, this node included; without a predicate it only asks
            // whether any T exists.
            return func == null ? Enumerate<T>().Any() : Enumerate<T>().Any(x => func(x));
        }

        internal bool Any(TypeToBool<Node> func)
        {
            return Any<Node>(func);
        }

        internal bool All<T>(TypeToBool<T> func) where T : Node
        {
            // True on a tree with no T nodes, as LINQ's All is for an empty sequence.
            return Enumerate<T>().All(x => func(x));
        }

        internal static Node MakeError(Explanation expl)
        {
            // Errors are ordinary nodes: a variable named error with the Error status and the
            // reason in its Explanation.
            return new Solver2.Factors.Variable("error") { Explanation = expl, Error = true };
        }

        /// <summary>
        /// Collapses the steps from newStepParent up to this into one step. Nothing happens for an
        /// error node, when this is newStepParent, when the last step already comes from
        /// newStepParent, or when there is no step parent. Example: for P → A → B → this, a clone
        /// of this is linked straight to P, its MoreDetail is this, and A's link to P is cut, so
        /// the detailed chain runs this → B → A. The original chain is changed in place.
        /// </summary>
        internal Node MakeMoreDetail(Node newStepParent, Explanation explanation, DifficultyMap dm = null, bool useContext = true)
        {
            if (Error)
                return this;
            if (ReferenceEquals(this, newStepParent) || ReferenceEquals(StepParent, newStepParent) || StepParent == null)
                return this;
            var old = Clone();
            old = old.SkipIntermediateSteps(newStepParent, explanation);
            old.MoreDetail = this;
            var node = StepParent;
            // Stops at the node whose parent is newStepParent; if newStepParent is not in the
            // chain, it stops at the first step.
            for (; node.StepParent != null && !ReferenceEquals(node.StepParent, newStepParent); node = node.StepParent) 
                ;
            node._stepParent = null;
            if (dm != null)
                old.Difficulty = dm;
            old.UseContextInMoreDetail = useContext;
            return old;
        }

        /// <summary>
        /// Joins the equations into one "l=r,l=r" string and solves it by substitution in the older
        /// solver. An empty system throws ArgumentException. No solution or an always-true system
        /// gives a single entry whose key and value are error nodes. Otherwise each
        /// "variable=value" output line becomes an entry; lines without exactly one '=', or whose
        /// left side does not parse to a variable, are skipped, and a variable appearing twice
        /// makes Add throw.
        /// </summary>
        internal static SortedDictionary<Solver2.Factors.Variable, Node> SolveSystem(IEnumerable<Tuple<Node, Node>> system)
        {
            IList<Tuple<Node, Node>> systemList = system as IList<Tuple<Node, Node>> ?? system.ToList();
            var first = systemList.FirstOrDefault();
            if (first == null)
                throw new ArgumentException("System must not be empty.");
            string systemString = first.Item1 + "=" + first.Item2;
            foreach (var node in systemList.Skip(1))
                systemString += ("," + node.Item1 + "=" + node.Item2);
            var eqOper = new Solver.Equations.Systems.EquationSystemOper(systemString, new Solver.Input.ProblemInfo());
            var subsOper = eqOper.SolveSubstitution(false);
            var ret = new SortedDictionary<Solver2.Factors.Variable, Node>();
            if (subsOper.noSolution)
            {
                ret.Add(Solver2.Factors.Variable.MakeError("No solution."), MakeError("No solution."));
                return ret;
            }
            if (subsOper.alwaysTrue)
            {
                ret.Add(Solver2.Factors.Variable.MakeError("Always true."), MakeError("Always true."));
                return ret;
            }
            foreach (var line in SplitSolverLines(subsOper.last))
            {
                var splits = line.Split('=');
                if (splits.Length != 2)
                    continue;
                var vbl = Parser.SolverParser.MakeNode(splits[0]) as Solver2.Factors.Variable;
                var soln = Parser.SolverParser.MakeNode(splits[1]);
                if (vbl != null)
                    ret.Add(vbl, soln);
            }

            return ret;
        }

        /// <summary>
        /// Splits solver output on &lt;N&gt;…&lt;n&gt; markers: any text before the first &lt;N&gt;
        /// comes first, then each segment between an &lt;N&gt; and the next &lt;n&gt;.
        /// "a&lt;N&gt;x=1&lt;n&gt;&lt;N&gt;y=2&lt;n&gt;" yields "a", "x=1", "y=2". Text with no
        /// &lt;N&gt; is returned whole.
        /// </summary>
        internal static IEnumerable<string> SplitSolverLines(string line)
        {
            int posStart = line.IndexOf("<N>", StringComparison.Ordinal);
            int posEnd = line.IndexOf("<n>", StringComparison.Ordinal);
            if (posStart < 0)
            {
                yield return line;
                yield break;
            }
            if (posStart > 0)
                yield return line.Substring(0, posStart);
            // Skips past the three-character <N> marker.
            posStart += 3;
            while (posStart >= 3)
            {
                yield return line.Substring(posStart, posEnd - posStart);
                // When no further <N> exists, IndexOf returns -1, so posStart becomes 2 and the
                // loop ends.
                posStart = line.IndexOf("<N>", posStart, StringComparison.Ordinal) + 3;
                posEnd = line.IndexOf("<n>", posEnd + 1, StringComparison.Ordinal);
            }
        }
    }
}
