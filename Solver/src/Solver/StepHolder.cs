using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.Equations;
using Solver.Solver2.Explanations;

namespace Solver
{
    /// <summary>
    /// The steps of a solution, in order. Each ProbStep holds its explanation at line 0 and its
    /// math (solver format) in the lines after it; "last" is the math of the final step.
    /// startPoly and endPoly frame every step added or merged into this holder, so a sub-result
    /// can be shown inside the whole expression. The public fields after them are the result
    /// flags and side data that solvers set; merge carries them from the merged holder.
    /// </summary>
    public class StepHolder : List<ProbStep>
    {
        public string startPoly = "";
        public string endPoly = "";
        // When set, merge adds the merged steps without the startPoly/endPoly frame.
        public bool IgnoreMergeStartEndPoly = false;

        public bool problemComplete = false;
        public bool noSolution = false;
        public bool indeterminateForm = false;
        public bool noGraphOverride = false;
        public bool undefined = false;
        public bool allRealNumbers = false;
        public bool alwaysTrue = false;
        public bool divideByZero = false;
        public bool domainIsPeriodic = false;
        public bool hasVerticalAsymptote = false;
        public bool hasObliqueAsymptote = false;
        public bool hasHorizontalAsymptoteTrig = false;
        public bool hasHorizontalAsymptote = false;
        public bool noRounding = false;
        public bool dividedIt = false;
        public bool finalValidate = false;
        public bool showSlope = false;
        public bool showQuadrants = false;
        public bool showIntersections = false;
        public bool didQuotientRule = false;
        public bool hasImag = false;
        public bool Defined = false;
        public bool unknown = false;

        public string graphInput = "";
        public string graphMethod = "";
        public string quadraticForm = "";
        public string factorMethod = "";
        public string trigExactValueMethod = "";
        public string saveCrossoutStep = "";
        public string SingleExplanation = "";
        public string reduceStepRemoved = "";
        public string solveMethod = "";
        public string saveFactor = "";
        public string saveExpl = "";
        public string leftHandLimit = "";
        public string integrationMethod = "";
        public string limitMethod = "";
        public Explanation derivationMethod = null;
        public ArrayList areaData = null;

        // Alternative renderings of a step (step index, text); only step-by-step test mode adds them.
        public List<KeyValuePair<int, string>> altSteps = new List<KeyValuePair<int, string>>();

        // The holder's own framing is not a result, so merge and clone's result copy skip it.
        private static readonly string[] notResults = { "startPoly", "endPoly", "IgnoreMergeStartEndPoly", "altSteps" };

        #region building

        /// <summary>
        /// Appends a step framed by startPoly and endPoly. The parameters, in this order, are the
        /// ones the ProbStep fields take: preStepText (ProbStep.prestepText), altStep (an
        /// alternative rendering, as addAltStepToLast), isText, dontFormat, dontFormatExplanation,
        /// completeTheSquareStep, tutorial (accepted for the callers that pass it; no ProbStep field
        /// keeps it), depth (detail level: shown when depth &lt;= the chosen detail) and graph.
        /// </summary>
        public void add(string step, string expl, string preStepText = "", string altStep = "", bool isText = false, bool dontFormat = false, bool dontFormatExplanation = false, bool completeTheSquareStep = false, string tutorial = "", int depth = 1, GraphImage graph = null)
        {
            ProbStep p = new ProbStep(startPoly + step + endPoly, expl);
            p.prestepText = preStepText;
            p.dontFormat = dontFormat;
            p.isText = isText;
            p.dontFormatExplanation = dontFormatExplanation;
            p.completeTheSquareStep = completeTheSquareStep;
            p.depth = depth;
            p.Graph = graph;
            Add(p);
            if (!string.IsNullOrEmpty(altStep))
            {
                addAltStepToLast(altStep);
            }
        }

        public void add(string step, string expl, int depth)
        {
            add(step, expl, "", "", false, false, false, false, "", depth, null);
        }

        // A step with no explanation.
        public void add(string step)
        {
            add(step, "");
        }

        public void add(ProbStep step)
        {
            Add(step.StartEndPoly(startPoly, endPoly));
        }

        /// <summary>
        /// Adds the step (framed like add) unless its math equals the current last step's.
        /// </summary>
        public void TryAdd(ProbStep step)
        {
            ProbStep framed = step.StartEndPoly(startPoly, endPoly);
            if (Count == 0 || !this[Count - 1].Equals(framed))
            {
                Add(framed);
            }
        }

        /// <summary>
        /// Appends the steps of other, each framed by this holder's startPoly/endPoly unless
        /// IgnoreMergeStartEndPoly is set. With an explanation the steps are first collapsed into
        /// one step (as CreateMoreSteps). Result flags set on other are set here, and its non-empty
        /// side data replace these. Returns false, changing nothing, when other has no steps or its
        /// steps only repeat the ones this holder ends with.
        /// </summary>
        public bool merge(StepHolder other, string expl = null)
        {
            return merge(other, expl, null, true);
        }

        public bool merge(StepHolder other, Explanation expl)
        {
            if (other == null || other.Count == 0)
            {
                return false;
            }
            ProbStep collapsed = new ProbStep();
            collapsed.Add(expl);
            collapsed.Add(other.last, true);
            collapsed.MoreSteps = other.clone();
            return mergeSteps(other, new List<ProbStep> { collapsed }, true);
        }

        /// <summary>
        /// copyResults false keeps the flags and side data of other out of this holder.
        /// </summary>
        public bool merge(StepHolder other, bool copyResults)
        {
            return merge(other, null, null, copyResults);
        }

        /// <summary>
        /// step is the math shown on the collapsed step when expl is given (other's last step when
        /// null); copyResults as in merge(StepHolder, bool).
        /// </summary>
        public bool merge(StepHolder other, string expl, string step, bool copyResults)
        {
            if (other == null || other.Count == 0)
            {
                return false;
            }
            if (expl == null)
            {
                return mergeSteps(other, other, copyResults);
            }
            ProbStep collapsed = new ProbStep(step ?? other.last, expl);
            collapsed.MoreSteps = other.clone();
            return mergeSteps(other, new List<ProbStep> { collapsed }, copyResults);
        }

        private bool mergeSteps(StepHolder other, List<ProbStep> steps, bool copyResults)
        {
            int offset = Count;
            List<ProbStep> framed = steps.Select(p => IgnoreMergeStartEndPoly ? p : p.StartEndPoly(startPoly, endPoly)).ToList();
            // Steps that repeat the ones this holder ends with (math and explanation) are nothing
            // new: a loop merging a "...Once" step ends when the same step comes again.
            if (framed.Count <= Count && framed.Select((p, i) => p.Equals(this[offset - framed.Count + i]) && p.getExpl() == this[offset - framed.Count + i].getExpl()).All(same => same))
            {
                return false;
            }
            AddRange(framed);
            if (steps == other)
            {
                foreach (KeyValuePair<int, string> alt in other.altSteps)
                {
                    altSteps.Add(new KeyValuePair<int, string>(alt.Key + offset, alt.Value));
                }
            }
            if (copyResults)
            {
                copyResultsFrom(other);
            }
            return true;
        }

        // Bool flags set on other are set here; other's strings that are not empty and its other
        // non-null data replace this holder's. Fields of a subclass are copied between holders of it.
        private void copyResultsFrom(StepHolder other)
        {
            foreach (FieldInfo f in other.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (notResults.Contains(f.Name) || !f.DeclaringType.IsInstanceOfType(this))
                {
                    continue;
                }
                object value = f.GetValue(other);
                if (value is bool)
                {
                    if ((bool)value)
                    {
                        f.SetValue(this, true);
                    }
                }
                else if (value is string)
                {
                    if ((string)value != "")
                    {
                        f.SetValue(this, value);
                    }
                }
                else if (value != null)
                {
                    f.SetValue(this, value);
                }
            }
        }

        /// <summary>
        /// Collapses all the steps into one step: explanation expl, math the last step's, and the
        /// old steps as its MoreSteps. An empty holder stays empty.
        /// </summary>
        public void CreateMoreSteps(string expl)
        {
            if (Count == 0)
            {
                return;
            }
            collapse(new ProbStep(last, expl));
        }

        public void CreateMoreSteps(Explanation expl)
        {
            if (Count == 0)
            {
                return;
            }
            ProbStep p = new ProbStep();
            p.Add(expl);
            p.Add(last, true);
            collapse(p);
        }

        private void collapse(ProbStep p)
        {
            StepHolder inner = new StepHolder();
            inner.AddRange(this);
            p.MoreSteps = inner;
            Clear();
            altSteps.Clear();
            Add(p);
        }

        public void removeLastStep()
        {
            if (Count > 0)
            {
                RemoveAt(Count - 1);
            }
        }

        /// <summary>
        /// Sets the math and explanation of the last step, keeping its other settings (no
        /// startPoly/endPoly frame is added).
        /// </summary>
        public void replaceLastStep(string step, string expl)
        {
            if (Count == 0)
            {
                Add(new ProbStep(step, expl));
                return;
            }
            this[Count - 1].stepText = step;
            this[Count - 1].setExpl(expl);
        }

        // Appends a line to the last step.
        public void AddToLastStep(Explanation line)
        {
            this[Count - 1].Add(line);
        }

        public void addAltStepToLast(string step)
        {
            altSteps.Add(new KeyValuePair<int, string>(Count - 1, step));
        }

        /// <summary>
        /// A copy with copied steps (sub-steps too) and the same framing, flags and side data.
        /// </summary>
        public StepHolder clone()
        {
            StepHolder copy = (StepHolder)Activator.CreateInstance(GetType());
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                f.SetValue(copy, f.GetValue(this));
            }
            copy.altSteps = new List<KeyValuePair<int, string>>(altSteps);
            if (areaData != null)
            {
                copy.areaData = new ArrayList(areaData);
            }
            foreach (ProbStep p in this)
            {
                ProbStep c = p.Clone();
                c.depth = p.depth;
                c.dontUseStartEndPoly = p.dontUseStartEndPoly;
                c.MoreSteps = p.MoreSteps == null ? null : p.MoreSteps.clone();
                copy.Add(c);
            }
            return copy;
        }

        /// <summary>
        /// Puts value in place of the variable in the math of every step and of their sub-steps.
        /// </summary>
        public void replaceVarWithValue(string var, string value)
        {
            foreach (ProbStep p in this)
            {
                for (int i = 0; i < p.Count; i++)
                {
                    Explanation e = p[i] as Explanation;
                    if (e != null)
                    {
                        p[i] = e.ReplaceVarWithValue(var, value);
                    }
                }
                if (p.MoreSteps != null)
                {
                    p.MoreSteps.replaceVarWithValue(var, value);
                }
            }
        }

        public void removeFrontOper()
        {
            foreach (ProbStep p in this)
            {
                p.removeFrontOper();
            }
        }

        public void replaceFrontPlus()
        {
            foreach (ProbStep p in this)
            {
                p.replaceFrontPlus();
            }
        }

        // Detail levels: a step shows when its depth <= the chosen detail (0 low, 1 medium, 2 high).
        public void increaseDetailOneLevel()
        {
            foreach (ProbStep p in this)
            {
                p.depth++;
            }
        }

        public void changeDetailLevelLastStep(int level, string expl = null)
        {
            if (Count == 0)
            {
                return;
            }
            this[Count - 1].depth = level;
            if (expl != null)
            {
                this[Count - 1].setExpl(expl);
            }
        }

        /// <summary>
        /// The steps become high detail only, and one step with the result and expl is added for
        /// low and medium detail.
        /// </summary>
        public void changeToHighSetMedLow(string expl)
        {
            if (Count == 0)
            {
                return;
            }
            string result = last;
            foreach (ProbStep p in this)
            {
                p.depth = 2;
            }
            ProbStep summary = new ProbStep(result, expl);
            summary.depth = 0;
            Add(summary);
        }

        public void setLastAsCompleteSquareStep()
        {
            this[Count - 1].completeTheSquareStep = true;
        }

        public void setExplanations(string text, int index)
        {
            this[index].setExpl(text);
        }

        public void SetFirstExplanationAsWordy()
        {
            foreach (ProbStep p in this)
            {
                p.SetFirstExplanationAsWordy();
            }
        }

        public string ToHTML(CultureInfo ci, bool stepbystep)
        {
            StringBuilder html = new StringBuilder();
            foreach (ProbStep p in this)
            {
                html.Append(p.ToHTML(ci, stepbystep));
            }
            return html.ToString();
        }

        // True when a step's math has more than one term, so it needs parentheses inside a product
        // or under a fraction bar.
        public bool hasStepThatNeedsParen()
        {
            return this.Any(p => new PolyStr(p.stepText).numberOfTerms > 1);
        }

        #endregion

        #region reading

        // The math of the last step, "" when there are no steps.
        public string last
        {
            get { return Count == 0 ? "" : this[Count - 1].stepText; }
        }

        public string lastExpl
        {
            get { return Count == 0 ? "" : this[Count - 1].getExpl(); }
        }

        // The last step's math, or original when there is none (no steps, or an empty last step).
        public string lastOrOriginal(string original)
        {
            return last == "" ? original : last;
        }

        public string get_last(string original)
        {
            return lastOrOriginal(original);
        }

        public int stepCount
        {
            get { return Count; }
        }

        public List<ProbStep> localStep
        {
            get { return this; }
        }

        public ProbStep get_probStep(int i)
        {
            return this[i];
        }

        public int get_depth(int i)
        {
            return this[i].depth;
        }

        public string get_stepTextFormat(int i)
        {
            return this[i].OutputStep;
        }

        public string get_stepTextUnformat(int i)
        {
            return this[i].stepText;
        }

        public void set_stepTextUnformat(int i, string value)
        {
            this[i].stepText = value;
        }

        public string get_preStepText(int i)
        {
            return this[i].prestepText;
        }

        public string get_explText(int i)
        {
            return this[i].OutputExplanation;
        }

        /// <summary>
        /// "" when the step is deeper than detail (hidden at that level); otherwise the explanation,
        /// cleaned for output when formatted is set, else as stored.
        /// </summary>
        public string get_explText(int i, int detail, bool formatted)
        {
            if (this[i].depth > detail)
            {
                return "";
            }
            return formatted ? this[i].OutputExplanation : this[i].getExpl();
        }

        public bool get_compelteSquareStep(int i)
        {
            return this[i].completeTheSquareStep;
        }

        // The math of the last step marked as the completed square, "" if none is.
        public string getCompleteTheSquareStepText()
        {
            ProbStep p = this.LastOrDefault(x => x.completeTheSquareStep);
            return p == null ? "" : p.stepText;
        }

        public PolyStr toPolyStr()
        {
            return new PolyStr(last);
        }

        internal CompoundPolyStr toCompoundPolyStr()
        {
            return new CompoundPolyStr(last);
        }

        public ExprStr toExprStr()
        {
            return new ExprStr(last);
        }

        internal CompoundExprStr toCompoundExprStr()
        {
            return new CompoundExprStr(last);
        }

        public double toDecimal()
        {
            return new ExprStr(last).toDecimal();
        }

        internal EquationStr equation()
        {
            return new EquationStr(last);
        }

        public string rightSide()
        {
            return new EquationStr(last).RightSide.str;
        }

        public string leftside()
        {
            return new EquationStr(last).LeftSide.str;
        }

        /// <summary>
        /// The graph text for a problem: an expression is graphed as y=expression, a function
        /// f(x)=... as y=..., an equation without y as its two sides y=left_y=right (their
        /// intersections are the solutions); anything else (y=..., inequalities) as it is.
        /// </summary>
        public string getGraphInput(string input)
        {
            EquationStr eq = new EquationStr(input);
            if (eq.Equal == "")
            {
                return "y=" + input;
            }
            if (eq.Equal != "=" || eq.LeftSide.str.TrimStart('+') == "y")
            {
                return input;
            }
            if (Regex.IsMatch(eq.LeftSide.str.TrimStart('+'), @"^[A-Za-z]\([A-Za-z]\)$"))
            {
                return "y=" + eq.RightSide.str;
            }
            if (!input.Contains("y"))
            {
                return "y=" + eq.LeftSide.str + "_y=" + eq.RightSide.str;
            }
            return input;
        }

        /// <summary>
        /// Turns asymptote text ("Vertical Asymptotes: x=2,x=-2&lt;N&gt;Horizontal Asymptotes: y=0...")
        /// into graph entries ("Asymptote:x=2_Asymptote:x=-2_Asymptote:y=0"). Lines saying there are
        /// none add nothing.
        /// </summary>
        public string GetAsymptotesFromStr(string text)
        {
            List<string> entries = new List<string>();
            foreach (string line in text.Replace("<n>", "").Split(new string[] { "<N>" }, StringSplitOptions.None))
            {
                string eqs = line.Contains(":") ? line.Substring(line.IndexOf(':') + 1) : line;
                foreach (string eq in eqs.Split(','))
                {
                    string e = eq.Trim();
                    if (e.Contains("="))
                    {
                        entries.Add("Asymptote:" + e.TrimStart('+'));
                    }
                }
            }
            return string.Join("_", entries);
        }

        /// <summary>
        /// The condition of the set in the last step, e.g. "x$2,-2" from "&lt;Z&gt;SET,x|x$2,x$-2&lt;z&gt;"
        /// (the excluded values after one "$"); a set of other conditions is returned as written.
        /// "" when the last step holds no set.
        /// </summary>
        public string GetDomainFromSet()
        {
            string text = last;
            int start = text.IndexOf("<Z>SET,");
            if (start < 0)
            {
                return "";
            }
            string set = text.Substring(start + 7);
            int end = set.LastIndexOf("<z>");
            if (end >= 0)
            {
                set = set.Substring(0, end);
            }
            if (set.Contains("|"))
            {
                set = set.Substring(set.IndexOf('|') + 1);
            }
            string[] parts = set.Split(',');
            if (!parts.All(x => x.Contains("$")))
            {
                return set;
            }
            string var = parts[0].Substring(0, parts[0].IndexOf('$'));
            return var + "$" + string.Join(",", parts.Select(x => x.Substring(x.IndexOf('$') + 1)));
        }

        // The excluded values of the domain in the last step, comma separated ("" if none).
        public string setValues()
        {
            string domain = GetDomainFromSet();
            return domain.Contains("$") ? domain.Substring(domain.IndexOf('$') + 1) : "";
        }

        public string ReplaceUnionWithUnderscore(string text)
        {
            return new PolyStr(text).StrReplaceUnionWithUnderscore();
        }

        public string LastReplaceUnionWithUnderscore()
        {
            return ReplaceUnionWithUnderscore(last);
        }

        public string LastOrOriginalReplaceUnionWithUnderscore(string original)
        {
            return ReplaceUnionWithUnderscore(lastOrOriginal(original));
        }

        public bool HasSingleExplanation()
        {
            return !string.IsNullOrEmpty(SingleExplanation);
        }

        // The single explanation as an explanation line, null when there is none.
        public ExplanationLine SingleExplanationObj
        {
            get { return HasSingleExplanation() ? Explanation.MakeFromSolver(SingleExplanation) : null; }
        }

        // The graph text for the apps in input notation, "" when the graph is turned off.
        public string GraphOutput()
        {
            return noGraphOverride ? "" : AlgStr.changeToInputFormat(graphInput);
        }

        #endregion

        #region printing

        /// <summary>
        /// A step's math as it is printed: the display tags of AlgStr.cleanIt (isProof: proof text).
        /// </summary>
        public static string cleanOutputStep(string step, bool dontFormat, bool isProof = false)
        {
            return AlgStr.cleanIt(step, dontFormat, isProof);
        }

        /// <summary>
        /// An explanation as it is printed: each #math# part is cleaned like a step, the words
        /// between them are kept.
        /// </summary>
        public static string cleanExpl(string expl, bool dontFormat)
        {
            if (dontFormat || string.IsNullOrEmpty(expl))
            {
                return expl ?? "";
            }
            string[] parts = expl.Split('#');
            for (int i = 1; i < parts.Length; i += 2)
            {
                parts[i] = AlgStr.cleanIt(parts[i]);
            }
            return string.Join("#", parts);
        }

        /// <summary>
        /// Rounds each decimal in the text to 8 places (9 when the text has "...", then dropping the
        /// last digit), with trailing zeros dropped, e.g. "x=0.123456789" gives "x=0.12345679".
        /// </summary>
        public static string roundDecimalStr(string str)
        {
            bool ellipsis = str.Contains("...");
            return Regex.Replace(str, @"[0-9]*\.[0-9]+", m =>
            {
                double d = double.Parse(m.Value, CultureInfo.InvariantCulture);
                string rounded = Math.Round(d, ellipsis ? 9 : 8).ToString(ellipsis ? "0.#########" : "0.########", CultureInfo.InvariantCulture);
                if (ellipsis && rounded.Contains(".") && !rounded.Substring(0, rounded.Length - 1).EndsWith("."))
                {
                    rounded = rounded.Substring(0, rounded.Length - 1);
                }
                return rounded;
            });
        }

        // Puts value in place of every occurrence of variable in the text.
        public static string replaceVar(string text, string variable, string value)
        {
            return text.Replace(variable, value);
        }

        #endregion
    }

    /// <summary>
    /// Steps of taking a root of a term, with the part that comes out of the radical (outTerm) and
    /// the factor left inside (insidefactor). merge carries both between these holders.
    /// </summary>
    public class FactoringStepHolder : StepHolder
    {
        public string outTerm = "";
        public string insidefactor = "";
    }
}
