/*
 * Two-child expression nodes for a step-by-step solver. The nodes are rewritten by moving,
 * associating, distributing, factoring and applying identities or annihilators. Each rewrite
 * builds a new tree and links it to the tree it came from through SkipIntermediateSteps, with an
 * explanation and a difficulty, so the chain of shown steps is kept. Most rewrites report failure
 * by returning an error node from MakeError instead of throwing, so callers must test Error on the
 * result. ReplaceLeft and ReplaceRight are the core plumbing: they replay a child's own StepParent
 * chain onto this parent, so every step taken inside a child becomes a step of the whole
 * expression. The constructor merges the children's Factors, cloning any node both children share
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver2.Factors;
using Solver.Solver2.Explanations;
using Solver2._0;
namespace Solver2.Operators.BinaryOperators
{
    abstract class BinaryOperation : Operation
    {
        /// <summary>
        /// Fixed at construction. The constructor guarantees neither child is null or an error
        /// node.
        /// </summary>
        internal readonly Node LeftChild, RightChild;

        abstract internal Node DistributeLeftOrRight();

        abstract internal Node Expand();

        abstract internal BinaryOperation ReplaceBoth(Node lhn, Node rhn);

        abstract internal Node ApplyLeftOrRightIdentity();

        /// <summary>
        /// Reorders the tree so n becomes the leftmost operand reachable from this node. It returns
        /// this unchanged when n is this node or already the left child, and throws when n is in
        /// neither subtree.
        /// </summary>
        internal BinaryOperation MoveToFirst(Node n)
        {
            if (this == n)
                return this;
            if (LeftChild == n)
                return this;

            // n is somewhere in the left subtree, so only the left child is rewritten,
            // recursively.
            if (LeftChild.Contains(n))
                return (BinaryOperation)Apply((BinaryOperation)LeftChild, x => x.MoveToFirst(n));

            if (RightChild.Contains(n))
            {
                var b = this;
                var rc = RightChild as BinaryOperation;
                // The right child has the same operation, so n can be pulled out of it. First n is
                // moved to the front of the right child, then AssociateLeft turns a op (n op rest)
                // into (a op n) op rest, then n is moved to the front of that new left child.
                if (rc != null && rc.GetType() == GetType())
                {
                    b = (BinaryOperation)b.Apply(rc, x => x.MoveToFirst(n));
                    b = b.AssociateLeft();
                    b = (BinaryOperation)b.Apply((BinaryOperation)b.LeftChild, x => x.MoveToFirst(n));
                    // Collapses the three intermediate rewrites into a single "Move" step from the
                    // original tree.
                    return (BinaryOperation)b.SkipIntermediateSteps(this, new Explanation("Move {0}.", n), DifficultyMap.Move);
                }
                else return Commute();
            }

            throw new ArgumentException(n + " not found in " + this);
        }

        internal BinaryOperation MoveToLast(Node n)
        {
            if (this == n)
                return this;
            if (RightChild == n)
                return this;
            if (RightChild.Contains(n))
                return (BinaryOperation)Apply((BinaryOperation)RightChild, x => x.MoveToLast(n));

            // MoveToRightChild removes n from the left subtree with RemoveOver and reattaches it
            // as the right child of this node.
            if (LeftChild.Contains(n)) return MoveToRightChild(n);

            throw new ArgumentException(n + " not found in " + this);
        }

        /// <summary>
        /// Sorts a chain of T nodes so that the largest operand under comparer ends at the far
        /// right, then repeats on the left part, much like a selection sort on a left-leaning
        /// chain.
        /// </summary>
        internal BinaryOperation SortBy<T>(IComparer<Node> comparer) where T : Node
        {
            var x = this;
            while (x.RightChild is T) x = x.AssociateLeft();

            var max = this.Max<T>(comparer);
            if (max == this) return this; //Already sorted
            // Puts the maximum in the rightmost position. MoveToRightChild is limited to Addition
            // and Multiplication.
            if (max != RightChild) x = x.MoveToRightChild(max);

            if (x.LeftChild is T)
                x = x.ReplaceLeft(((BinaryOperation)x.LeftChild).SortBy<T>(comparer));

            return x;
        }

        /// <summary>
        /// Commutes the first binary operation found (searching recursively and trying association)
        /// whose left child is node, which leaves node as that operation's right child.
        /// </summary>
        internal BinaryOperation MoveRight(Node node)
        {
            return (BinaryOperation)this.ApplyRecursivelyTryAssociatingWhen<BinaryOperation>(x => x.Commute(), x => x.LeftChild == node);
        }

        internal BinaryOperation SplitTree(Node n1, Node n2)
        {
            // Returns an error either when no subtree holds both nodes or when the subtree found
            // is one of the two nodes itself, because then one contains the other.
            var n = FindContainingSubtree(n1, n2);
            if (n.Error) return Addition.MakeError("No subtree");
            if (n == n1 || n == n2) return MakeError(new Explanation("One node is a subset of the other so there is no split"));
            return (BinaryOperation)n;
        }


        /// <summary>
        /// Whether the left child is shown in parentheses. AssociateLeft and AssociateRight count
        /// these flags to label their step, and RemoveOver carries them over.
        /// </summary>
        internal bool LeftChildParen { get { return GetLeftChildParen(); } }

        internal bool RightChildParen { get { return GetRightChildParen(); } }

        abstract internal bool GetLeftChildParen();

        abstract internal bool GetRightChildParen();

        abstract internal RationalNumber EvaluateRationals();

        /// <summary>
        /// Throws on null or error children, unlike the rewrite methods, which return error nodes.
        /// </summary>
        protected BinaryOperation(Node leftChild, Node rightChild, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            if (leftChild == null)
                throw new ArgumentNullException("leftChild");
            if (rightChild == null)
                throw new ArgumentNullException("rightChild");
            if (leftChild.Error)
                throw new ArgumentException("Error node passed to constructor", "leftChild");
            if (rightChild.Error)
                throw new ArgumentException("Error node passed to constructor", "rightChild");

            // An undefined child makes the whole node undefined. When both children are undefined,
            // the right child's explanation is the one kept, because it is assigned second.
            if (leftChild.Status == StatusEnum.Undefined)
            {
                UndefinedExplanation = leftChild.UndefinedExplanation;
                Status = StatusEnum.Undefined;
            }

            if (rightChild.Status == StatusEnum.Undefined)
            {
                UndefinedExplanation = rightChild.UndefinedExplanation;
                Status = StatusEnum.Undefined;
            }

            // Must run before the Factors merge: it clones any node whose key appears in both
            // children, so the two Add loops below do not meet a shared key.
            FixDuplicates(ref leftChild, ref rightChild);

            foreach (var x in leftChild.Factors)
                this.Factors.Add(x.Key, x.Value);
            foreach (var x in rightChild.Factors)
                this.Factors.Add(x.Key, x.Value);

            // Assigned after FixDuplicates, so the stored children are the possibly cloned ones.
            LeftChild = leftChild;
            RightChild = rightChild;
        }

        /// <summary>
        /// Pulls n out of a chain of Addition or Multiplication nodes and rebuilds the expression
        /// as (rest) op n. For example, with (a+n)+b, RemoveOver gives a+b and the result is
        /// (a+b)+n, recorded as one "Move" step.
        /// </summary>
        internal BinaryOperation MoveToRightChild(Node n)
        {
            //moving terms around to see how they can be combined
            if (RightChild == n)
                return this;
            if (this is Addition == false && this is Multiplication == false)
                return MakeError("MoveToRightChild can only move with Addition and Multiplication.");
            if (LeftChild == n)
                return Commute();

            // Removes n only through nodes of this node's own operation; n nested under a
            // different operation is not found and an error is returned.
            Node n2 = this is Addition ? RemoveOver<Addition>(n) : RemoveOver<Multiplication>(n);
            if (n2.Error)
                return MakeError(new Explanation("Node {0} not found.", n));
            
            var b = this is Addition ? 
                (BinaryOperation) new Addition(n2, n) :
                new Multiplication(n2, n);
          
            return (BinaryOperation)(b.SkipIntermediateSteps(this, new Explanation("Move {0}.", n), DifficultyMap.Move));
        }

        /// <summary>
        /// Mirror of MoveToRightChild that rebuilds the expression as n op (rest). For example,
        /// a+(b+n) becomes n+(a+b).
        /// </summary>
        internal BinaryOperation MoveToLeftChild(Node n)
        {
            if (LeftChild == n)
                return this;
            if (this is Addition == false && this is Multiplication == false)
                return MakeError("MoveToLeftChild can only move with Addition and Multiplication.");
            if (RightChild == n)
                return Commute();

            Node n2 = this is Addition ? RemoveOver<Addition>(n) : RemoveOver<Multiplication>(n);
            if (n2.Error)
                return MakeError(new Explanation("Node {0} not found.", n));

            var b = this is Addition ?
                (BinaryOperation)new Addition(n, n2) :
                new Multiplication(n, n2);
            return (BinaryOperation)(b.SkipIntermediateSteps(this, new Explanation("Move {0}.", n), DifficultyMap.Move));
        }


        /// <summary>
        /// Structural equality: the concrete types must match and the children must be equal in
        /// order, so a+b does not equal b+a.
        /// </summary>
        public override bool Equals(object obj)
        {
            var b = obj as BinaryOperation;
            //Note in the case of quotient, a/b = 1/(b/a)
            //i.e. a reciprocal of the quotient
            return b != null && b.GetType() == GetType() && LeftChild.Equals(b.LeftChild) && RightChild.Equals(b.RightChild);
        }

        /// <summary>
        /// Same shape check as Equals, but the children are compared with ValueEquals.
        /// </summary>
        internal override bool ValueEquals(Node obj)
        {
            var b = obj as BinaryOperation;
            //Note in the case of quotient, a/b = 1/(b/a)
            //i.e. a reciprocal of the quotient
            return b != null && b.GetType() == GetType() && LeftChild.ValueEquals(b.LeftChild) && RightChild.ValueEquals(b.RightChild);
        }

        /// <summary>
        /// Built from both children so that nodes equal under Equals also hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return MakeHash(LeftChild, RightChild);
        }

        /// <summary>
        /// Reports the first Factors key of the left child that the right child also holds. The
        /// node returned is the left child's entry for that key.
        /// </summary>
        static bool FindDuplicates(Node leftChild, Node rightChild, out Node sameNode)
        {
            foreach (var x in leftChild.Factors)
                if (rightChild.Factors.ContainsKey(x.Key))
                {
                    sameNode = x.Value;
                    return true;
                }
            sameNode = null;
            return false;
        }

        /// <summary>
        /// Clones the shared node in both children and checks again. The loop stops only once
        /// cloning leaves no key shared between the two sides.
        /// </summary>
        static void FixDuplicates(ref Node leftChild, ref Node rightChild)
        {
            Node n;
            while (FindDuplicates(leftChild, rightChild, out n))
            {
                leftChild = leftChild.Apply(n, x => x.Clone());
                rightChild = rightChild.Apply(n, x => x.Clone());
            }
        }

        /// <summary>
        /// A null identity or annihilator means the operation has none. Subclasses override these
        /// to enable the identity and annihilator rules.
        /// </summary>
        virtual internal Node GetLeftIdentity()
        {
            return null;
        }

        virtual internal Node GetRightIdentity()
        {
            return null;
        }

        virtual internal Node GetLeftAnnihilator()
        {
            return null;
        }

        virtual internal Node GetRightAnnihilator()
        {
            return null;
        }

        virtual internal bool GetIsAssociative()
        {
            return false;
        }

        virtual internal bool GetIsCommutative()
        {
            return false;
        }

        /// <summary>
        /// The base operation does not commute. Subclasses that do commute override this;
        /// MoveToFirst, MoveToRightChild and MoveToLeftChild depend on that override.
        /// </summary>
        virtual internal BinaryOperation Commute()
        {
            return MakeError(new Explanation("Does not Commute"));
        }

        internal override Node GetChangedNode()
        {
            return ChangedNode;
        }

        /// <summary>
        /// Replaces the right child with node, replaying node's history. node's StepParent chain is
        /// walked up until the current RightChild is reached (or the chain ends), then the steps
        /// are popped oldest first. Each step becomes a whole-expression step with the same
        /// explanation and difficulty.
        /// </summary>
        internal BinaryOperation ReplaceRight(Node node, bool doReassociateLeft = false, bool nullParent = false)
        {
            var s = new Stack<Node>();
            while (node != null && node != RightChild)
            {
                s.Push(node);
                node = node.StepParent;
            }


            // With nullParent the rebuilt chain starts unlinked; this is used for MoreDetail,
            // whose sub-derivation must not hang off the main step chain.
            BinaryOperation root = nullParent ? null : this;
            while (s.Any())
            {
                node = s.Pop();
                // The left child is reused unchanged; only the right side follows the child's
                // steps.
                BinaryOperation bo = (BinaryOperation)ReplaceBoth(LeftChild, node);


                bo = (BinaryOperation)bo.SkipIntermediateSteps(root, node.Explanation, node.Difficulty);
                bo.UndefinedExplanation = bo.UndefinedExplanation ?? node.UndefinedExplanation;
                bo.ChangedNode = node.GetChangedNode();

                // Optionally flattens every binary node to left-associated form after each
                // replayed step, keeping the step parent captured beforehand so the step stays
                // linked to the previous one.
                if (doReassociateLeft)
                {
                    var sp = bo.StepParent;
                    bo = (BinaryOperation)bo.ApplyCompletely<BinaryOperation>(x => x.AssociateLeft(), true, false);
                    //Negative one is assiciated left and causes hash errors when we try to replace
                    //But really this is just a matter of remembering negative one is express (+/-)(1)

                    //Only applies with multiplication and negative one involved
                    var m = bo.LeftChild as Multiplication;
                    // After flattening, a left child of the form -1 times a rational is replaced
                    // by the negated rational. For example, (-1*3) becomes -3.
                    if (m != null && m.LeftChild.Equals(RationalNumber.NegativeOne) &&
                        m.RightChild is RationalNumber)
                        bo = bo.ReplaceLeft(m.RightChild.Negate());

                    bo = (BinaryOperation)bo.SkipIntermediateSteps(sp, node.Explanation);
                }

                // Only ReplaceRight copies these method fields onto the rebuilt nodes; ReplaceLeft
                // does not.
                bo.DerivationMethod = node.DerivationMethod;
                bo.IntegrationMethod = node.IntegrationMethod;
                bo.LimitMethod = node.LimitMethod;


                if (node.MoreDetail == null)
                    bo.MoreDetail = null; //Don't see how this could happen
                else if (node.UseContextInMoreDetail)
                {
                    bo.MoreDetail = ReplaceRight(node.MoreDetail, doReassociateLeft, nullParent: true);
                    node.MoreDetail = null;
                }
                else
                {
                    bo.MoreDetail = node.MoreDetail;
                    node.MoreDetail = null;
                    bo.UseContextInMoreDetail = false;
                }

                // Each replayed step becomes the parent of the next, and the last one is returned.
                root = bo;
            }

            return root;
        }

        /// <summary>
        /// Left-hand counterpart of ReplaceRight. It keeps the right child and follows node's
        /// StepParent chain back to the current LeftChild, but it has no re-association option and
        /// does not copy the method fields.
        /// </summary>
        internal BinaryOperation ReplaceLeft(Node node, bool nullParent = false)
        {
            var s = new Stack<Node>();
            while (node != null && node != LeftChild)
            {
                s.Push(node);
                node = node.StepParent;
            }


            BinaryOperation root = nullParent ? null : this;
            while (s.Any())
            {
                node = s.Pop();
                BinaryOperation bo = (BinaryOperation)ReplaceBoth(node, RightChild);
                bo = (BinaryOperation)bo.SkipIntermediateSteps(root, node.Explanation, node.Difficulty);
                bo.UndefinedExplanation = bo.UndefinedExplanation ?? node.UndefinedExplanation;
                bo.ChangedNode = node.GetChangedNode();
                if (node.MoreDetail == null)
                    bo.MoreDetail = null; //Don't see how this could happen
                else if (node.UseContextInMoreDetail)
                {
                    bo.MoreDetail = ReplaceLeft(node.MoreDetail, nullParent: true);
                    node.MoreDetail = null;
                }
                else
                {
                    bo.MoreDetail = node.MoreDetail;
                    node.MoreDetail = null;
                    bo.UseContextInMoreDetail = false;
                }

                root = bo;
            }

            return root;
        }

        abstract internal BinaryOperation GetRetractionFixLeft();

        abstract internal BinaryOperation GetRetractionFixRight();

        /// <summary>
        /// Rewrites (a op b) op c into a op (b op c). It is allowed only for associative operations
        /// whose left child has the same concrete type.
        /// </summary>
        internal BinaryOperation AssociateRight()
        {
            if (!GetIsAssociative())
                return MakeError(new Explanation("This operation is not associative."));
            if (LeftChild.GetType() != GetType())
                return MakeError(new Explanation("Binary operations do not match."));

            //Take LeftChild operator this, RightChild = to right child x LeftChild.RightChild
            BinaryOperation percursorResult = ((BinaryOperation)LeftChild).ReplaceRight(ReplaceBoth(((BinaryOperation)LeftChild).RightChild, RightChild));

            // The step is labelled by comparing how many children are shown in parentheses before
            // and after. More gives "Add", equal gives "Move", fewer gives "Remove". Adding and
            // moving share the InsertParentheses difficulty.
            int parensBefore
                = this.Enumerate<BinaryOperation>().Count(x => x.LeftChildParen)
                + this.Enumerate<BinaryOperation>().Count(x => x.RightChildParen);

            int parensAfter
                = percursorResult.Enumerate<BinaryOperation>().Count(x => x.LeftChildParen)
                + percursorResult.Enumerate<BinaryOperation>().Count(x => x.RightChildParen);

            Explanation explanation = null;
            DifficultyMap difficulty = DifficultyMap.Unknown;

            if (parensBefore < parensAfter)
            {
                explanation = new Explanation("Add parentheses.");
                difficulty = DifficultyMap.InsertParentheses;
            }
            else if (parensBefore == parensAfter)
            {
                explanation = new Explanation("Move parentheses.");
                difficulty = DifficultyMap.InsertParentheses;
            }
            else
            {
                explanation = new Explanation("Remove parentheses.");
                difficulty = DifficultyMap.RemoveParentheses;
            }

            return (BinaryOperation)(percursorResult.SkipIntermediateSteps(this, explanation, difficulty));            
        }

        /// <summary>
        /// Rewrites a op (b op c) into (a op b) op c. It is allowed only for associative operations
        /// whose right child has the same concrete type.
        /// </summary>
        internal BinaryOperation AssociateLeft()
        {
            if (!GetIsAssociative())
                return MakeError(new Explanation("This operation is not associative."));
            if (RightChild.GetType() != GetType())
                return MakeError(new Explanation("Binary operations do not match."));

            //Take LeftChild operator this, RightChild = to right child x LeftChild.RightChild
            BinaryOperation percursorResult = ((BinaryOperation)RightChild).ReplaceLeft(ReplaceBoth(LeftChild, ((BinaryOperation)RightChild).LeftChild));

            int parensBefore
                = this.Enumerate<BinaryOperation>().Count(x => x.LeftChildParen)
                + this.Enumerate<BinaryOperation>().Count(x => x.RightChildParen);

            int parensAfter
                = percursorResult.Enumerate<BinaryOperation>().Count(x => x.LeftChildParen)
                + percursorResult.Enumerate<BinaryOperation>().Count(x => x.RightChildParen);

            Explanation explanation = null;
            DifficultyMap difficulty = DifficultyMap.Unknown;
               
            if (parensBefore < parensAfter)
            {
                explanation = new Explanation("Add parentheses.");
                difficulty = DifficultyMap.InsertParentheses;                
            }
            else if (parensBefore == parensAfter)
            {
                explanation = new Explanation("Move parentheses.");
                difficulty = DifficultyMap.InsertParentheses;
            }
            else
            {
                explanation = new Explanation("Remove parentheses.");
                difficulty = DifficultyMap.RemoveParentheses;
            }

            return (BinaryOperation)(percursorResult.SkipIntermediateSteps(this, explanation,difficulty));            
        }

        /// <summary>
        /// Rewrites a op (b op2 c) into (a op b) op2 (a op c), keeping the right child's operation
        /// on the outside.
        /// </summary>
        protected BinaryOperation _DistributeLeft()
        {
            if (RightChild is BinaryOperation == false)
                return MakeError(new Explanation("Right node is not a binary operation:{0}", RightChild));

            Node N1 = LeftChild;
            Node N2 = ((BinaryOperation)RightChild).LeftChild;
            Node N3 = ((BinaryOperation)RightChild).RightChild;

            // Each product gets its own clone of a, so the two new nodes do not share one node.
            BinaryOperation n1 = ReplaceBoth(N1.Clone(), N2);
            BinaryOperation n2 = ReplaceBoth(N1.Clone(), N3);
            BinaryOperation percursorResult = ((BinaryOperation)RightChild).ReplaceBoth(n1, n2);

            return (BinaryOperation)(percursorResult.SkipIntermediateSteps(this, new Explanation("Distribute {0} from the left over {1}.", LeftChild, RightChild)));
        }

        /// <summary>
        /// Rewrites (b op2 c) op a into (b op a) op2 (c op a), cloning a for each side.
        /// </summary>
        protected BinaryOperation _DistributeRight()
        {
            if (LeftChild is BinaryOperation == false)
                return MakeError(new Explanation("Left node is not a binary operation:{0}", LeftChild));

            Node N1 = RightChild;
            Node N2 = ((BinaryOperation)LeftChild).LeftChild;
            Node N3 = ((BinaryOperation)LeftChild).RightChild;

            BinaryOperation n1 = ReplaceBoth(N2, N1.Clone());
            BinaryOperation n2 = ReplaceBoth(N3, N1.Clone());
            BinaryOperation percursorResult = ((BinaryOperation)LeftChild).ReplaceBoth(n1, n2);

            return (BinaryOperation)(percursorResult.SkipIntermediateSteps(this, new Explanation("Distribute {0} from the right over {1}.", RightChild, LeftChild)));
        }

        /// <summary>
        /// Rewrites (a op2 b) op (a op2 c) into a op2 (b op c) when both left operands are Equal.
        /// For example, a*b + a*c becomes a*(b+c). The explanation names a.
        /// </summary>
        protected BinaryOperation _FactorLeft()
        {
            if (LeftChild is BinaryOperation == false)
                return MakeError(new Explanation("Left node is not a binary operation:{0} ", LeftChild));
            if (RightChild is BinaryOperation == false)
                return MakeError(new Explanation("Right node is not a binary operation:{0}", RightChild));

            if (!((BinaryOperation)LeftChild).LeftChild.Equals(((BinaryOperation)RightChild).LeftChild))
                return MakeError(new Explanation("Left factor does not equal right factor."));

            BinaryOperation n = ReplaceBoth(((BinaryOperation)LeftChild).RightChild, ((BinaryOperation)RightChild).RightChild);
            BinaryOperation percursorResult = ((BinaryOperation)LeftChild).ReplaceRight(n);

            return (BinaryOperation)(percursorResult.SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", percursorResult.LeftChild, this), DifficultyMap.FactorOut));
        }

        /// <summary>
        /// Rewrites (b op2 a) op (c op2 a) into a Multiplication a * (b op c), whatever op2 is. For
        /// example, b*a + c*a becomes a*(b+c).
        /// </summary>
        protected BinaryOperation _FactorLeftRightChild()
        {
            if (LeftChild is BinaryOperation == false)
                return MakeError(new Explanation("Left node is not a binary operation:{0} ", LeftChild));
            if (RightChild is BinaryOperation == false)
                return MakeError(new Explanation("Right node is not a binary operation:{0}", RightChild));

            if (!((BinaryOperation)LeftChild).RightChild.Equals(((BinaryOperation)RightChild).RightChild))
                return MakeError(new Explanation("Left factor does not equal right factor."));

            BinaryOperation n = ReplaceBoth(((BinaryOperation)LeftChild).LeftChild, ((BinaryOperation)RightChild).LeftChild);
            BinaryOperation percursorResult = new Multiplication(((BinaryOperation)LeftChild).RightChild, n);

            return (BinaryOperation)(percursorResult.SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", percursorResult.LeftChild, this), DifficultyMap.FactorOut));
        }

        /// <summary>
        /// Rewrites (b op2 a) op (c op2 a) into (b op c) op2 a, reusing the left child's node for
        /// the outer operation. The explanation names a.
        /// </summary>
        protected BinaryOperation _FactorRight()
        {
            if (LeftChild is BinaryOperation == false)
                return MakeError(new Explanation("Left node is not a binary operation:{0}", LeftChild));
            if (RightChild is BinaryOperation == false)
                return MakeError(new Explanation("Right node is not a binary operation:{0}", RightChild));
            if (!((BinaryOperation)LeftChild).RightChild.Equals(((BinaryOperation)RightChild).RightChild))
                return MakeError(new Explanation("Left factor does not equal right factor."));

            BinaryOperation n = ReplaceBoth(((BinaryOperation)LeftChild).LeftChild, ((BinaryOperation)RightChild).LeftChild);
            BinaryOperation percursorResult = ((BinaryOperation)LeftChild).ReplaceLeft(n);
            //Need to do simplfy here to fix the problem of n being 1+i and not i+1
            if (n.Any<Variable>() == false && n.Any<Imaginary>() == true)
                percursorResult = ((BinaryOperation)LeftChild).ReplaceLeft(n.Simplify());
            return (BinaryOperation)(percursorResult.SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", percursorResult.RightChild, this), DifficultyMap.FactorOut));
        }

        /// <summary>
        /// Drops a right identity and returns the left child as the step. The child is accepted
        /// when it Equals the identity or when both are rationals with equal Value.
        /// </summary>
        protected Node _ApplyRightIdentity()
        {
            RationalNumber rightChildValue = RightChild as RationalNumber;
            RationalNumber rightIdentity = GetRightIdentity() as RationalNumber;

            if (!RightChild.Equals(GetRightIdentity()) &&
                !(rightChildValue != null && rightIdentity != null && rightChildValue.Value.Equals(rightIdentity.Value)))                        
                return MakeError(new Explanation("Right node is not right identity."));
            
            Explanation explanation = new Explanation("Simplify.");

            // A rational raised to a rational identity gets a more specific explanation than the
            // general "Simplify.".
            if (LeftChild is RationalNumber && RightChild is RationalNumber && this is Exponentiation)
                explanation = new Explanation("Evaluate the exponent.");

            return LeftChild.SkipIntermediateSteps(this, explanation);

        }

        /// <summary>
        /// Drops a left identity and returns the right child, using the same Equals-or-equal-value
        /// test.
        /// </summary>
        protected Node _ApplyLeftIdentity()
        {
            RationalNumber leftChildValue = LeftChild as RationalNumber;
            RationalNumber leftIdentity = GetLeftIdentity() as RationalNumber;

            if (!LeftChild.Equals(GetLeftIdentity()) && 
                !(leftChildValue != null && leftIdentity != null && leftChildValue.Value.Equals(leftIdentity.Value)))
                return MakeError(new Explanation("Left node is not left identity"));           

            return RightChild.SkipIntermediateSteps(this, new Explanation("Apply left identity."));
        }

        /// <summary>
        /// The whole expression collapses to the annihilator itself, so the left child is returned
        /// as the step.
        /// </summary>
        protected Node _ApplyLeftAnnihilator()
        {
            RationalNumber leftChildValue = LeftChild as RationalNumber;
            RationalNumber leftIdentity = GetLeftAnnihilator() as RationalNumber;

            if (!LeftChild.Equals(GetLeftAnnihilator()) && 
                !(leftChildValue != null && leftIdentity != null && leftChildValue.Value.Equals(leftIdentity.Value)))
                return MakeError(new Explanation("Left node is not left annihilator"));

            return LeftChild.SkipIntermediateSteps(this, new Explanation("Apply left annihilator."));
        }

        /// <summary>
        /// Mirror of the left annihilator: the right child is returned as the step.
        /// </summary>
        protected Node _ApplyRightAnnihilator()
        {
            RationalNumber rightChildValue = RightChild as RationalNumber;
            RationalNumber rightIdentity = GetRightAnnihilator() as RationalNumber;

            if (!RightChild.Equals(GetRightAnnihilator()) &&
                !(rightChildValue != null && rightIdentity != null && rightChildValue.Value.Equals(rightIdentity.Value)))
                return MakeError(new Explanation("Right node is not right annihilator"));

            return RightChild.SkipIntermediateSteps(this, new Explanation("Apply right annihilator."));
        }

        /// <summary>
        /// Tries the four rules in a fixed order: annihilators come before identities, so a node
        /// with an annihilator on one side and an identity on the other collapses to the
        /// annihilator. It only enters a rule on Equals, and returns null when none applies.
        /// </summary>
        internal virtual Node Evaluate(SimplifyOptions so = null)
        {
            if (LeftChild.Equals(GetLeftAnnihilator()))
                return _ApplyLeftAnnihilator();
            if (RightChild.Equals(GetRightAnnihilator()))
                return _ApplyRightAnnihilator();
            if (LeftChild.Equals(GetLeftIdentity()))
                return _ApplyLeftIdentity();
            if (RightChild.Equals(GetRightIdentity()))
                return _ApplyRightIdentity();

            return null;
        }

        /// <summary>
        /// Rewrites at most one place per call. In pre-order this node is tried first; then the
        /// left subtree; then the right. The first change found is spliced in and returned at once,
        /// so for (a+b)+c a change inside a+b leaves c unvisited. In post-order this node is tried
        /// only when neither child changed.
        /// </summary>
        internal override Node ApplyRecursivelyWhen<T>(TypeToNode<T> func, TypeToBool<T> when, bool postOrder = true,
            bool returnErrors = false, bool reassociateLeft = false)
        {
            if (!postOrder)
            {
                var n1 = base.ApplyRecursivelyWhen(func, when, postOrder: false, returnErrors: returnErrors, reassociateLeft: reassociateLeft);
                if (this != n1) return n1;
            }

            Node left = LeftChild.ApplyRecursivelyWhen(func, when, postOrder, returnErrors, reassociateLeft);
            // Error results from a child are ignored unless returnErrors is set, in which case the
            // error node itself is returned instead of a rebuilt tree.
            if (left != null && left != LeftChild && (!left.Error || returnErrors))
            {
                if (left.Error && returnErrors) return left;
                else return ReplaceLeft(left);
            }

            Node right = RightChild.ApplyRecursivelyWhen(func, when, postOrder, returnErrors, reassociateLeft);
            if (right != null && right != RightChild && (!right.Error || returnErrors))
            {
                if (right.Error && returnErrors) return right;
                // Only the right-side replay receives reassociateLeft.
                return ReplaceRight(right, reassociateLeft);
            }

            if (postOrder)
                return base.ApplyRecursivelyWhen(func, when, postOrder, returnErrors, reassociateLeft);

            return this;
        }

        /// <summary>
        /// Applys a TypeToNode and tries associating the node prior looking for a match
        /// </summary>
        /// <typeparam name="T">Node type of Func parameter</typeparam>
        /// <param name="func">function to perform</param>
        /// <returns>the result of the function after attempting association</returns>
        internal Node ApplyTryAssociating<T>(TypeToNode<T> func) where T : BinaryOperation
        {
            // First tries func on this node. When that gives nothing usable, it re-associates
            // right and then left, looking for a match in the new grouping. An association that
            // fails, for example on a non-associative operation, just skips that attempt.
            Node result;
            if (this is T)
            {
                result = func((T)this);
                if (result != null && result != this && !result.Error)
                    return result;
            }

            BinaryOperation cummulative = null;

            Node right = null;
            cummulative = AssociateRight();
            if (!cummulative.Error)
            {
                right = cummulative.RightChild.ApplyRecursivelyTryAssociating(func, true);
                if (right != null && right != cummulative.RightChild && !right.Error)
                {
                    result = cummulative.ReplaceRight(right);
                    // The association and the rewrite are shown as a single step from the original
                    // node.
                    return result.SkipIntermediateSteps(this);
                }
            }

            cummulative = AssociateLeft();
            if (!cummulative.Error)
            {
                Node left = cummulative.LeftChild.ApplyRecursivelyTryAssociating(func, true);
                if (left != null && left != cummulative.LeftChild && !left.Error)
                {
                    result = cummulative.ReplaceLeft(left);
                    return result.SkipIntermediateSteps(this);
                }
            }

            // No grouping produced a change, so the node is returned as is, and callers can detect
            // this by comparing references.
            return this;
        }

        /// <summary>
        /// Error results are ordinary Addition nodes flagged with Error and carrying the reason, so
        /// they fit any BinaryOperation return type.
        /// </summary>
        internal static BinaryOperation MakeError(Explanation expl)
        {
            return new Addition(new Variable("error"), new Variable("error"))
            {
                Explanation = expl,
                Error = true

            };
        }

        /// <summary>
        /// Children are always yielded left first, then right.
        /// </summary>
        internal override IEnumerable<Node> Children()
        {
            yield return LeftChild;
            yield return RightChild;
        }

        /// <summary>
        /// Removes target from a chain of T nodes and returns what is left. It matches target as a
        /// direct child, or recurses into a child that is also a T. A target under any other
        /// operation is not found and an error node is returned.
        /// </summary>
        internal Node RemoveOver<T>(Node target) where T : BinaryOperation
        {
            if (this is T)
            {
                if (LeftChild == target)    //return as is
                    return RightChild;

                if (RightChild == target)
                    return LeftChild;

                T leftChildComparison = LeftChild as T;

                if (leftChildComparison != null)
                {
                    Node counter = leftChildComparison.RemoveOver<T>(target);
                    if (!counter.Error)
                    {
                        // p records whether the part that survives beside target was
                        // parenthesized: the right side when target was on the left, and the left
                        // side when target was on the right.
                        var p = leftChildComparison.LeftChild.ContainsOver<T>(target) && leftChildComparison.GetRightChildParen();
                        p = p || (leftChildComparison.RightChild.ContainsOver<T>(target) && leftChildComparison.GetLeftChildParen());

                        // The shortened left part replaces the left child, replaying its steps
                        // through ReplaceLeft.
                        counter = this.ReplaceLeft(counter);
                        var counterAsAddition = counter as Addition;
                        if (counterAsAddition != null)
                        {
                            // The new left child is parenthesized if either this node or the
                            // surviving part was. A failed SetLeftChildParen is ignored and the
                            // previous node kept.
                            var a = counterAsAddition.SetLeftChildParen(this.GetLeftChildParen() || p);
                            if (!a.Error)
                                counter = a;
                            counterAsAddition = counter as Addition;
                            a = counterAsAddition.SetRightChildParen(this.GetRightChildParen());
                            if (!a.Error)
                                counter = a;
                        }

                        var counterAsMultiplication = counter as Multiplication;
                        if (counterAsMultiplication != null)
                        {
                            var a = counterAsMultiplication.SetLeftChildParen(this.GetLeftChildParen() || p);
                            if (!a.Error)
                                counter = a;
                            counterAsMultiplication = counter as Multiplication;
                            a = counterAsMultiplication.SetRightChildParen(this.GetRightChildParen());
                            if (!a.Error)
                                counter = a;
                        }
                        return counter;
                    }
                }


                T rightChildComparison = RightChild as T;

                if (rightChildComparison != null)
                {
                    // Mirror for a target inside the right child: the remainder replaces the right
                    // child, and p is applied to the right parenthesis flag.
                    Node counter = rightChildComparison.RemoveOver<T>(target);
                    if (!counter.Error)
                    {
                        var p = rightChildComparison.LeftChild.ContainsOver<T>(target) && rightChildComparison.GetRightChildParen();
                        p = p || (rightChildComparison.RightChild.ContainsOver<T>(target) && rightChildComparison.GetLeftChildParen());
                        counter = this.ReplaceRight(counter);
                        var counterAsAddition = counter as Addition;
                        if (counterAsAddition != null)
                        {
                            var a = counterAsAddition.SetRightChildParen(this.GetRightChildParen() || p);
                            if (!a.Error)
                                counter = a;
                            counterAsAddition = counter as Addition;
                            a = counterAsAddition.SetLeftChildParen(this.GetLeftChildParen());
                            if (!a.Error)
                                counter = a;
                        }

                        var counterAsMultiplication = counter as Multiplication;
                        if (counterAsMultiplication != null)
                        {
                            var a = counterAsMultiplication.SetRightChildParen(this.GetRightChildParen() || p);
                            if (!a.Error)
                                counter = a;
                            counterAsMultiplication = counter as Multiplication;
                            a = counterAsMultiplication.SetLeftChildParen(this.GetLeftChildParen());
                            if (!a.Error)
                                counter = a;
                        }
                        return counter;
                    }
                }
            }

            // Reached when this is not a T, or when target was not found through any T child.
            return Node.MakeError(new Explanation("Target {0} not found.", target));
        }

    }
}
