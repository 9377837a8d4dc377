using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Factors {
    /// <summary> Represents text of the form <code>x{[a, b]}</code> which always substitutes to <code>x</code>.
    /// {[a, b]} is the subscript, where a is the actual name and b is the number. This 
    /// reduces some chances for error. In other methods we need to make a new
    /// <code>SubstitutionVariable</code>, which is accomplished by the constructor by using
    /// IdCounter, which is to be incremented each time the method is called.
    /// </summary>
    internal class SubstitutionVariable : Variable {
        internal readonly Node SubbedFor; //What this variable substitutes in for
        internal readonly int Id;
        internal static int IdCounter;
        internal string FinalName;
        internal Node FinalSubscript;

        /// <summary>
        /// Only the private constructor and Clone pass an explicit id, so a clone keeps the id it
        /// was made with and stays equal to the original under Equals.
        /// </summary>
        private SubstitutionVariable(string name, int id, Node subbedFor = null)
            : base(name) {
            Id = id;
            SubbedFor = subbedFor;
            FinalName = Name;
            FinalSubscript = Subscript;
        }

        /// <summary>
        /// Takes the current IdCounter without advancing it, so two calls with no
        /// MakeSubstitutionVariable between them get the same id and compare equal when their names
        /// match.
        /// </summary>
        internal SubstitutionVariable(string name, Node subbedFor = null)
            : this(name, IdCounter, subbedFor) { }

        /// <summary>
        /// Advances IdCounter before building, so each variable made here gets an id no earlier one
        /// from this path has. The counter is static and shared by every caller.
        /// </summary>
        internal static SubstitutionVariable MakeSubstitutionVariable(string name, Node subbedFor = null) {
            IdCounter++;
            return new SubstitutionVariable(name, subbedFor);
        }

        internal override Node Clone() {
            return new SubstitutionVariable(Name, Id, SubbedFor);
        }

        internal int CompareTo(SubstitutionVariable other) {
            return String.Compare(Name, other.Name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) {
            var sv = obj as SubstitutionVariable;
            if (sv != null) {
                // Equality needs both name and id. A SubstitutionVariable never equals a plain
                // Variable from this side, whatever the subscript.
                return sv.Name.Equals(Name) && sv.Id.Equals(Id);
            }
            return false;
        }


        internal new static SubstitutionVariable MakeError(Explanation expl) {
            return new SubstitutionVariable("error") { Explanation = expl, Error = true };
        }

        /// <summary>
        /// Hashes on the name alone, so variables that differ only by id share a bucket. That is
        /// consistent with Equals, which also needs the names to match.
        /// </summary>
        public override int GetHashCode() {
            return Name.GetHashCode();
        }

        internal static Node SubstituteIn(SubstitutionVariable sv, Node root) {
            // Every subtree equal to SubbedFor is replaced by this variable. The explanation is
            // built from the original root, so the intermediate rewrites do not show up as steps.
            var r = root.ApplyCompletelyWhen<Node>(x => sv, x => x.Equals(sv.SubbedFor));
            // A null solver format for SubbedFor becomes an empty string here, so the "Let" text
            // still forms.
            var subStringStep = sv + "=" + (sv.SubbedFor.ToSolverFormat() ?? "");
            return r.SkipIntermediateSteps(root, new Explanation("Let {0}. Substitute {1} for all occurrences of {2}.", subStringStep, sv, sv.SubbedFor));
        }

        internal static Node SubstituteOut(SubstitutionVariable sv, Node root) {
            return
                root.ApplyCompletelyWhen<SubstitutionVariable>(
                    //func to apply
                    u => {
                        return u.SubbedFor;
                    },
                    //predicate:
                    u => u.Equals(sv)).SkipIntermediateSteps(root, new Explanation("Replace all occurrences of {0} with {1}.", sv, sv.SubbedFor));
        }

        /// <summary>
        /// Matches any Variable with the same name, ignoring id, subscript and whether it is a
        /// substitution variable. A plain variable that shares the name is replaced as well.
        /// </summary>
        internal static Node SubstituteOutComparingOnlyNames(SubstitutionVariable sv, Node root) {
            return root.ApplyCompletelyWhen<Variable>(u => sv.SubbedFor, u => u.Name == sv.Name).SkipIntermediateSteps(root, new Explanation("Substitute {0} for {1}.", sv.SubbedFor, sv));
        }

        /// <summary>
        /// As different things are passed to <c>SubstitutionVariable.SubstituteIn</c> and other methods,
        /// the final value of <c>SubstitutionVariable.Subscript</c> gets nasty. This fixes it up to be nice
        /// and readable. Must be called on every a tree.
        /// </summary>
        internal static void Cleanup(Node lastStep) {
            //Find all substitution variables
            var substitutionVariables = new List<SubstitutionVariable>();
            // Collects each distinct substitution variable across every detailed step. Contains
            // goes through Equals, so repeats of the same name and id are counted once.
            foreach (var s in lastStep.StepsWithMoreDetail()) {
                foreach (var subVar in s.Enumerate<SubstitutionVariable>()) {
                    if (!substitutionVariables.Contains(subVar)) {
                        substitutionVariables.Add(subVar);
                    }
                }
            }

            //Find all variables
            var variableList = new List<Variable>();
            foreach (var s in lastStep.StepsWithMoreDetail()) {
                foreach (var variable in s.Enumerate<Variable>()) {
                    // Substitution variables are left out here so the list holds only the plain
                    // variables a subscript might clash with.
                    if (variable is SubstitutionVariable) continue;
                    variableList.Add(variable);
                }
            }
            variableList = variableList.Distinct().ToList();

            //Make default subscripts for variables
            var varSubs = new Dictionary<SubstitutionVariable, Tuple<string, Node>>();
            // Each distinct variable gets one name and subscript pair, computed before anything is
            // written back. All occurrences then agree even though GetSubscript reads FinalName
            // and FinalSubscript.
            foreach (var s in substitutionVariables) {
                if (!varSubs.ContainsKey(s)) {
                    varSubs.Add(s, new Tuple<string, Node>(s.FinalName, GetSubscript(s, substitutionVariables, variableList)));
                }
            }

            //Apply the final names and subscripts to every occurrence.
            foreach (var s in lastStep.StepsWithMoreDetail()) {
                // Every occurrence must already be in varSubs, because both loops walk the same
                // steps.
                foreach (var subVar in s.Enumerate<SubstitutionVariable>()) {
                    subVar.FinalName = varSubs[subVar].Item1;
                    subVar.FinalSubscript = varSubs[subVar].Item2;
                }
            }
        }

        internal static Node GetSubscript(SubstitutionVariable subVar, List<SubstitutionVariable> subVarList,
            List<Variable> variableList) {
            // A numbered subscript is given only when the variable equals a plain variable, or
            // another substitution variable shares its final name. Otherwise it keeps its current
            // FinalSubscript.
            if (variableList.Any(x => x.Equals(subVar)) ||
                subVarList.Any(x => x.FinalName.Equals(subVar.FinalName) && !x.Equals(subVar))) {
                // The number is the 1-based position among the substitution variables with the
                // same Name, in order of first appearance. For example, with three variables named
                // u, the second one found gets subscript 2.
                return new RationalNumber(subVarList.Where(x => x.Name.Equals(subVar.Name)).ToList().IndexOf(subVar) + 1);
            }
            return subVar.FinalSubscript;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth) {
            var s = new string(' ', depth) + "<mi>" + FinalName + "</mi>\n";
            if (FinalSubscript != null) {
                s = new string(' ', depth) + "<msub>\n" + s +
                    FinalSubscript.ToMathML(ci, 0) + new string(' ', depth) + "</msub>\n";
            }
            return s;
        }

        /// <summary>
        /// Writes the cleaned-up FinalName and FinalSubscript, while ToString, ToAsciiMath and
        /// ToLatex use Name and Subscript.
        /// </summary>
        public override string ToSolverFormatUndecorated() {
            var s = "+" + FinalName;
            if (FinalSubscript != null) {
                s += "「" + RemoveLeadingPlus(FinalSubscript.ToSolverFormat()) + "」";
            }
            return s;
        }

        /// <summary>Turns this <see cref="SubstitutionVariable"/> into a string.</summary>
        /// <returns>A string representation of this <see cref="SubstitutionVariable"/>.</returns>
        public override string ToString() {
            var s = Name;
            if (Subscript != null) {
                s += "[" + Subscript + "]";
            }
            return s;
        }

        /// <summary>Turns this <see cref="SubstitutionVariable"/> into a string for use with 
        /// the AsciiMath MathJax input extension.</summary>
        /// <returns>A string representation of this <see cref="SubstitutionVariable"/>
        /// suitible for use with the AsciiMath MathJax input extension.</returns>
        public override string ToAsciiMath() {
            var s = Name;
            if (Subscript != null) {
                s += "[" + Subscript + "]";
            }
            return s;
        }

        /// <summary>Turns this <see cref="SubstitutionVariable"/> into a string for use with 
        /// LaTeX.</summary>
        /// <returns>A string representation of this <see cref="SubstitutionVariable"/> 
        /// suitible for use with LaTeX.</returns>
        public override string ToLatex() {
            var s = Name;
            if (Subscript != null) {
                s += "_{" + Subscript + "}";
            }
            return s;
        }

        public override string ToSeoText(SeoTextOptions options) {
            var s = FinalName;
            if (FinalSubscript != null) {
                s += "_" + FinalSubscript.ToSeoText(options);
            }
            return s;
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null,
            bool matchPart = false, bool limitMatchPartDepth = false) {
            // A child MatchObject is made when one is passed in, so bindings tried on one branch
            // are kept apart from the caller's.
            mo = (mo == null) ? new MatchObject() : mo.MakeChild();
            if (mo.LiteralVariables) {
                foreach (var m in base.Match(source, mo)) {
                    yield return m;
                }
            } else {
                Node n;
                // If the name is already bound, the source must literally match that earlier
                // binding. The check uses a fresh MatchObject with LiteralVariables on, so the
                // bound tree's own variables are not treated as patterns.
                if (mo.TryGetMatch(Name, out n)) {
                    MatchObject mot = new MatchObject();
                    mot.LiteralVariables = true;
                    var ms = n.Match(source, mot).FirstOrDefault();
                    if (ms != null && mo.SetMatch(Name, ms.Steps)) {
                        mo.Steps = ms.Steps;
                        yield return mo;
                    }
                } else {
                    // When the name is unbound, each candidate from MakeType is tried. A result is
                    // yielded only when SetMatch accepts the binding.
                    foreach (var r in mo.MakeType(Name, source)) {
                        if (mo.SetMatch(Name, r)) {
                            mo.Steps = r;
                            yield return mo;
                        }
                    }
                }
            }
        }
    }
}
