using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Factors {
    /// <summary>Represents text of the form <code>x</code>. Where subscripts are needed, the
    ///                                               notation <code>x[a, b]</code> is used, where <code>a</code> is the subscript. Where
    ///                                                                                           needed, <code>b</code> is the number of the substitution created so that
    ///                                                                                               there exists a case where there are two or more variables <code>x</code>
    /// that are not the same.</summary>
    internal class Variable : Factor, IComparable<Variable> {
        internal readonly Node Subscript;
        internal readonly string Name = "";

        /// <summary>
        /// A null name is rejected. An empty name is still allowed.
        /// </summary>
        internal Variable(string name, Node subscript = null, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            Subscript = subscript;
            Name = name;
        }

        internal override Node Clone() {
            return new Variable(Name, Subscript, this, Explanation);
        }

        #region IComparable<Variable> Members

        /// <summary>
        /// Compares <c>this</c> with <c>y</c> and decides their relative position
        /// in the canonical ordering. Returns <code>-1</code> if <code>this</code> comes before
        /// <code>y</code>, <code>0</code> if they are the same, and <code>1</code> if
        /// <code>a</code> comes after <code>b</code>. This sorts alphabetically, with
        /// a null subscript before all non-null subscripts. Where both subscripts are non-null,
        /// sorts them using the canonical ordering.
        /// </summary>
        /// <param name="other"><code>Variable</code> to compare <code>this</code> to.</param>
        /// <returns><code>-1</code> if <code>a</code> comes before <code>b</code>,
        /// <code>0</code> if they are the same, and <code>1</code> if <code>a</code> comes
        /// after <code>b</code></returns>
        public int CompareTo(Variable other) {
            //Get alphabetical comparison
            int stringCmp = String.Compare(Name, other.Name, StringComparison.Ordinal);

            //If identical,
            if (stringCmp == 0) {
                //If both subs are null, comapre literally
                if (Subscript == null && other.Subscript == null) {
                    // Same name and no subscripts on either side count as equal in the ordering.
                    return 0;
                }
                //If only s2 is null, we go <
                if (other.Subscript == null) {
                    // A subscripted variable sorts after the same name without a subscript.
                    return 1;
                }
                //If only s1 is null, we go >
                if (Subscript == null) {
                    return -1;
                }
                //Otherwise, both subs are not null, so compare them
                return String.CompareOrdinal(Subscript.ToString(), other.Subscript.ToString());
            }
            return stringCmp;
        }
        #endregion

        public override bool Equals(object obj) {
            // This stops a plain Variable from claiming equality with a substitution variable.
            // Without it, equality would depend on which side is compared first, since
            // SubstitutionVariable.Equals rejects plain variables.
            if (obj is SubstitutionVariable && !(this is SubstitutionVariable)) {
                return false;
            }
            var v = obj as Variable;
            // Both subscripts must be null, or this subscript must equal the other one.
            return v != null && ((this.Subscript == null && v.Subscript == null)
                || ((Subscript != null && Subscript.Equals(v.Subscript))))
                && v.Name.Equals(Name);
        }


        internal new static Variable MakeError(Explanation expl) {
            return new Variable("error") { Explanation = expl, Error = true };
        }

        public override int GetHashCode() {
            return MakeHash(typeof(Variable), Name, Subscript);
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth) {

            var s = new string(' ', depth) + "<mi>" + Name + "</mi>\n";
            if (Subscript != null) {
                s = new string(' ', depth) + "<msub>\n" + s +
                    Subscript.ToMathML(ci, 0) + new string(' ', depth) + "</msub>\n";
            }
            return s;
        }


        public override string ToSolverFormatUndecorated() {
            var s = "+" + Name;
            if (Subscript != null) {
                s += "「" + Subscript.ToSolverFormat() + "」";
            }
            return s;
        }

        /// <summary>Turns this <see cref="Variable"/> into a string.</summary>
        /// <returns>A string representation of this <see cref="Variable"/>.</returns>
        public override string ToString() {
            var s = Name;
            if (Subscript != null) {
                s += "[" + Subscript + "]";
            }
            return s;
        }

        /// <summary>Turns this <see cref="Variable"/> into a string for use with 
        /// the AsciiMath MathJax input extension.</summary>
        /// <returns>A string representation of this <see cref="Variable"/>
        /// suitible for use with the AsciiMath MathJax input extension.</returns>
        public override string ToAsciiMath() {
            // Replacement order matters only if one Greek name appears inside another. Each
            // replacement is a plain substring replace.
            var s = Name.Replace("θ", "\\theta").Replace("Π", "pi").Replace("α", "\\alpha").Replace("μ", "\\mu")
                .Replace("σ", "\\sigma")
                .Replace("x̄", "\\bar{x}");
            if (Subscript != null) {
                // Single variables and numbers are written with a bare underscore. Anything else
                // gets parentheses so the whole subscript stays grouped.
                s += (Subscript is Variable || Subscript is Factors.RationalNumber)
                    //Avoid rendering half-width subscripts due to parens.
                    ? "_" + Subscript.ToAsciiMath()
                    : "_(" + Subscript.ToAsciiMath() + ")";
            }
            return s;
        }

        public override string ToSeoText(SeoTextOptions options) {
            var s = Name.Replace("θ", "theta").Replace("Π", "pi").Replace("α", "alpha").Replace("μ", "mu")
                .Replace("σ", "sigma")
                .Replace("x̄", "x bar");
            if (Subscript != null) {
                s += "_" + Subscript.ToSeoText(options);
            }
            return s;
        }

        /// <summary>Turns this <see cref="Variable"/> into a string for use with 
        /// LaTeX.</summary>
        /// <returns>A string representation of this <see cref="Variable"/> 
        /// suitible for use with LaTeX.</returns>
        public override string ToLatex() {
            var s = Name;
            if (Subscript != null) {
                s += "_{" + Subscript + "}";
            }
            return s;
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null,
            bool matchPart = false, bool limitMatchPartDepth = false) {
            mo = (mo == null) ? new MatchObject() : mo.MakeChild();
            if (mo.LiteralVariables) {
                foreach (var m in (IEnumerable<MatchObject>)base.Match(source, mo)) {
                    yield return m;
                }
            } else {
                Node n;
                if (mo.TryGetMatch(Name, out n)) {
                    MatchObject mot = new MatchObject();
                    mot.LiteralVariables = true;
                    var ms = n.Match(source, mot).FirstOrDefault();
                    if (ms != null && mo.SetMatch(Name, ms.Steps)) {
                        mo.Steps = ms.Steps;
                        yield return mo;
                    }
                } else {
                    foreach (var r in mo.MakeType(Name, source)) {
                        if (mo.SetMatch(Name, r)) {
                            mo.Steps = r;
                            yield return mo;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// A variable may take any real value with respect to itself. For any other variable no
        /// range is given and null is returned.
        /// </summary>
        internal override Interval GetMaxRange(Variable wrt) {
            return wrt.Equals(this) ? Interval.AllReals : null;
        }

        internal override Multiplication FactorOut(Node factor) {
            // When the factor is a power of this same tree, the variable is rewritten as an
            // exponentiation (x becomes x^1) so the power rules can factor it.
            return IsPowerOfSameTree(factor) ? this.ToExponentiation().FactorOut(factor) : base.FactorOut(factor);
        }
    }
}
