/*
 * Holds one step of a worked solution as a list of lines: index 0 is the explanation, and every
 * later index is a line of the math or word result. Text enters through Add and the stepText
 * setter, which clean it with cleanStep and split it on "<N>" markers. stepText reads the result
 * lines back through CombineLines, so a multi-line step round-trips through one string. Output
 * comes from OutputStep and OutputExplanation, which clean through StepHolder, or from ToHTML,
 * which nests any MoreSteps as a collapsible block. Equality, hashing and ToString ignore the
 * explanation once a step has result lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Solver.Solver2.Explanations;
using System.Globalization;

namespace Solver
{
    /// <summary>
    /// The debugger shows ToString, so a step with result lines displays only those lines and not
    /// its explanation.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{this.ToString()}")]
    public class ProbStep : List<ExplanationLine>
    {
        /// <summary>
        /// Carried over by Clone and StartEndPoly, and not read elsewhere in this class.
        /// </summary>
        public GraphImage Graph = null;

        /// <summary>
        /// In this class completeTheSquareStep and isText are only copied by Clone. dontFormat
        /// feeds OutputStep, dontFormatExplanation feeds OutputExplanation, and dontUseStartEndPoly
        /// makes StartEndPoly leave the text and nested steps unwrapped.
        /// </summary>
        public bool completeTheSquareStep = false;
        public bool dontFormat = false;
        public bool isText = false;
        public bool dontFormatExplanation = false;
        public bool dontUseStartEndPoly = false;

        /// <summary>
        /// Not read or copied within this class, so a clone starts at 1.
        /// </summary>
        public int depth = 1;

        //this is a StepHolder just because I realized List<Solver.ProbStep> isn't as easy to create as StepHolder.
        public StepHolder MoreSteps = new StepHolder();

        /// <summary>
        /// Backing field for prestepText, which reads null as an empty string.
        /// </summary>
        public string _localPreStep = "";

        public ProbStep()
        {

        }

        public ProbStep(string nextStep, string explanation)
        {
            Add(explanation, false);
            Add(cleanStep(nextStep), true);
        }

        /// <summary>
        /// A step from its lines in order: the explanation first, then the math (or word) lines,
        /// e.g. new ProbStep(explanation, new Explanation("{0}", result)).
        /// </summary>
        public ProbStep(ExplanationLine explanation, params ExplanationLine[] lines)
        {
            Add(explanation);
            AddRange(lines);
        }

        /// <summary>
        /// Each piece becomes a line through Explanation.MakeFromSolver. With splitLines false the
        /// whole string is one line. Otherwise "&lt;n&gt;" markers are dropped and the text is
        /// split on "&lt;N&gt;", so "a&lt;N&gt;b" adds two lines.
        /// </summary>
        public void Add(string solverFormat, bool splitLines = true)
        {
            IEnumerable<string> lines;
            if (!splitLines)
            {
                List<string> temp = new List<string>() { solverFormat };
                lines = temp;
            }
            else
            {
                lines = BreakIntoLines(solverFormat);
            }
            foreach (string line in lines)
            {
                Add((ExplanationLine)Explanation.MakeFromSolver(line));
            }
        }

        /// <summary>
        /// The lines are copied into a fresh step so the explanation is cleaned with the default
        /// flags, whatever this step's dontFormatExplanation is, before it is compared with the
        /// summary heading.
        /// </summary>
        public bool IsSummary()
        {
            ProbStep temp = new ProbStep();
            temp.AddRange(this);
            return temp.OutputExplanation == "Summary:";
        }

        /// <summary>
        /// This is a shallow copy: the lines and the MoreSteps holder are the same objects, so
        /// adding to clone.MoreSteps also changes this step's nested list. depth and
        /// dontUseStartEndPoly keep their defaults in the clone.
        /// </summary>
        public ProbStep Clone()
        {
            ProbStep clone = new ProbStep();
            clone.AddRange(this);
            clone.MoreSteps = MoreSteps;
            clone.Graph = Graph;
            clone._localPreStep = _localPreStep;
            clone.completeTheSquareStep = completeTheSquareStep;
            clone.dontFormat = dontFormat;
            clone.isText = isText;
            clone.dontFormatExplanation = dontFormatExplanation;
            return clone;
        }

        /// <summary>
        /// Steps with the same count are equal when their lines match from index 1 on. The
        /// explanation at index 0 is compared only when each step holds just that one line.
        /// </summary>
        public override bool Equals(object obj)
        {
            ProbStep p = obj as ProbStep;
            if (p == null)
            {
                return false;
            }
            if (this.Count() != p.Count())
            {
                return false;
            }
            if (this.Count() == 1)
            {
                return this[0].Equals(p[0]);
            }
            for (int i = 1; i < this.Count(); i++)
            {
                if (!this[i].Equals(p[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Matches Equals: a one-line step hashes its only line, and otherwise the lines from index
        /// 1 are hashed together, so steps that differ only in explanation share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (!this.Any())
            {
                return 0;
            }
            if (this.Count() == 1)
            {
                return this[0].GetHashCode();
            }

            return global::Solver2.Node.MakeHash(this.Skip(1).ToArray());
        }

        /// <summary>
        /// Normalises solver text. Doubled signs collapse, so "3--2" becomes "3+2" and "x+-3"
        /// becomes "x-3". A bare "-/" gains a 1, so "-/2" becomes "-1/2". An exponent between
        /// paired carets that equals 1 is removed with its carets, so "x^1^+2" becomes "x+2" while
        /// "x^2^" stays.
        /// </summary>
        public static string cleanStep(string inStep)
        {
            string outStep;
            if (inStep.Contains("PROOF"))//hackiness: proof uses e ( e ) that doesn't need it
            {
                outStep = inStep;
            }
            else
            {
                outStep = inStep.Replace("/+", "/");  //New Solver, occasionally get a "+" that means nothing in leading position
            }
            outStep = outStep.Replace("+-", "-").Replace("++", "+");
            outStep = outStep.Replace("-+", "-").Replace("--", "+");
            outStep = outStep.Replace("#", ""); //New Solver, skips the "#" symbol for 'unknown expression'
            // The "-/" rewrite needs a "-/" and the exponent rewrite a "1", so text with
            // neither skips the character walk.
            if (outStep.Contains("1") || outStep.Contains("-/"))
            {
                outStep = outStep.Replace("-/", "-1/");
                if (outStep.Contains("^"))
                {
                    string rebuilt = "";
                    string stashed = "";
                    bool stash = false;
                    // Carets work in pairs. The first opens a stash that collects the exponent;
                    // the second closes it and writes it back with both carets, unless it is one
                    // of the three forms of 1.
                    foreach (char c in outStep)
                    {
                        if (c == '^')
                        {
                            if (!stash)
                            {
                                stash = true;
                            }
                            else
                            {
                                stash = false;
                                if (stashed == "(+1)" || stashed == "+1" || stashed == "1")
                                {
                                    //don't add this
                                }
                                else
                                {
                                    rebuilt += "^" + stashed + "^";
                                }
                                stashed = "";
                            }
                        }
                        else if (stash)
                        {
                            stashed += c;
                        }
                        else
                        {
                            rebuilt += c;
                        }
                    }
                    outStep = rebuilt;
                }
            }
            outStep = outStep.Replace("*+", "*");        //(-9)(-3)(-2)() with -(+3)(+25) as an input
            return outStep;
        }

        public bool hasMoreSteps
        {
            get
            {
                // False both when MoreSteps is null and when it is empty.
                return MoreSteps != null && MoreSteps.Count > 0;
            }
        }

        //------------------------------------------------------------------------------------------------

        public void removeFrontOper()
        {
            // Drops one leading operator character from the combined text, so "-x+1" becomes
            // "x+1". Writing stepText rebuilds the result lines and runs cleanStep again.
            if (stepText != "")
            {
                if (stepText[0] == '+' || stepText[0] == '-' || stepText[0] == '*' || stepText[0] == '/')
                {
                    stepText = stepText.Substring(1, stepText.Length - 1);
                }
            }
        }

        public void replaceFrontPlus()
        {
            // The rewritten text goes back through the stepText setter, so it is cleaned and split
            // again.
            stepText = new PolyStr(stepText).replaceFrontPlus();
        }

        public string prestepText
        {
            get { return _localPreStep ?? ""; }
            set { _localPreStep = value; }
        }

        public string GetRawStepTxt()
        {
            return stepText;
        }

        /// <summary>
        /// Reading this property also changes the step, because replaceFrontPlus rewrites the
        /// stored lines first. The text is then cleaned by StepHolder with this step's dontFormat
        /// flag, and its decimals are rounded.
        /// </summary>
        public string OutputStep
        {
            get
            {
                string hold = stepText;
                replaceFrontPlus();
                return StepHolder.roundDecimalStr(StepHolder.cleanOutputStep(stepText, this.dontFormat));
            }
        }

        public string OutputExplanation
        {
            get
            {
                return StepHolder.cleanExpl(getExpl(), this.dontFormatExplanation);
            }
        }

        public string stepText
        {
            get
            {
                if (Count==0)
                {
                    return "";
                }
                if (Count==1)
                {
                    return this[0].ToSolverFormat();
                }
                return CombineLines(GetRange(1, Count - 1).Select(x=>x.ToSolverFormat()));
            }
            set
            {
                // An equal value leaves the step untouched. Otherwise every line after index 0 is
                // removed and the cleaned value is appended, so the explanation is kept. On an
                // empty step the value lands at index 0.
                if (!stepText.Equals(value))
                {
                    while (Count >= 2)
                    {
                        RemoveAt(Count - 1);
                    }
                    Add(cleanStep(value));
                }
            }
        }

        public void setExpl(string expl)
        {
            if (this.Any())
            {
                RemoveAt(0);
            }
            Insert(0,Explanation.MakeFromSolver(expl));
        }

        public string getExpl()
        {
            if (this.Any())
            {
                return this.First().ToSolverFormat();
            }
            return "";
        }

        /// <summary>
        /// When nested steps exist and the step has lines, the explanation becomes a header with a
        /// "+" button and the nested steps render inside CollapsibleBody. The loop then starts at
        /// 1, so the remaining lines go into OuterExplanation without repeating the explanation.
        /// </summary>
        public virtual string ToHTML(CultureInfo ci, bool stepbystep)
        {
            string retval = "<div class='ExplanationStep'>";
            int i = 0;
            if (MoreSteps != null && MoreSteps.Any())
            {
                if(this.Any())
                {
                    retval = "<div class='MoreStepsExplanationStep'>";
                    retval += "<span class='MoreStepsButton'>+</span>";
                    retval += "<div class='MoreStepsExplanation'>" + this[0].ToHTML(ci,false) + "</div>";
                    i++;
                }
                retval += "<div class='CollapsibleBody'>";
                retval += MoreSteps.ToHTML(ci, stepbystep);
                retval += "</div>";
                retval += "<div class='OuterExplanation'>";
            }
            
            
            for (; i <Count;i++)
            {
                // A spacer separates neighbouring lines unless both are word explanations, so runs
                // of wordy lines stay together. Lines that are not Explanation objects always get
                // a spacer.
                if(i>0)
                {
                    Explanation curEx = this[i] as Explanation;
                    Explanation oldEx = this[i - 1] as Explanation;
                    bool prevWordy = curEx != null && curEx.GetExplanationType() == ExplanationType.Word;
                    bool newWordy = oldEx != null && oldEx.GetExplanationType() == ExplanationType.Word;
                    if(!(prevWordy && newWordy))
                    {
                        retval += "<div class='StepSpacer'></div>";
                    }
                }
                retval += "<div class='Explanation'>";
                retval += this[i].ToHTML(ci,false);
                if(this[i].Checkmarked)
                { 
                retval += "<div class='Checkmark'></div>";
                }
                retval += "</div>";
            }
            // Closes OuterExplanation. The final closing tag then ends whichever outer div was
            // opened.
            if (MoreSteps != null && MoreSteps.Any())
            {
                retval += "</div>";
            }
            retval += "</div>";
            return retval;
        }

        public override string ToString()
        {
            if (!this.Any())
            {
                return "Empty";
            }
            // A one-line step shows that line. Otherwise only the result lines are listed, one per
            // text line, and the trailing newline is cut.
            if(this.Count()==1)
            {
                return this[0].ToString();
            }
            string retval = "";
            for (int i = 1; i < this.Count(); i++)
            {
                retval += this[i].ToString() + "\n";
            }
            return retval.Substring(0,retval.Length-1);
        }

        /// <summary>
        /// Returns this step itself when both ends are null or empty; otherwise it returns a
        /// wrapped clone and leaves the original unchanged. With "2(" and ")", the text "x+1"
        /// becomes "2(x+1)". On a multi-line step the prefix joins the first line and the suffix
        /// the last, because the "&lt;n&gt;" before the suffix is stripped before splitting.
        /// </summary>
        public ProbStep StartEndPoly(string startPoly, string endPoly)
        {
            ProbStep hack = this;
            if (!string.IsNullOrEmpty(startPoly) || !string.IsNullOrEmpty(endPoly))
            {
                hack = Clone();
                if (startPoly == null)
                {
                    startPoly = "";
                }
                if (endPoly == null)
                {
                    endPoly = "";
                }
                string newStepTxt = "";
                if (this.Any())
                {
                    newStepTxt = stepText;
                }

                if (!dontUseStartEndPoly)
                {
                    newStepTxt = startPoly + newStepTxt + endPoly;
                }
                // The setter reruns cleanStep, so "3+" placed before "-x" collapses to "3-x". With
                // dontUseStartEndPoly set the text is equal and the setter does nothing.
                hack.stepText = newStepTxt;

                // Nested steps are wrapped recursively into a new holder, so the shared list of
                // the original is left alone. Each nested step's own dontUseStartEndPoly decides
                // whether that step is wrapped.
                if (hack.MoreSteps != null && !dontUseStartEndPoly)
                {
                    StepHolder wrapped = new StepHolder();
                    for (int i = 0; i < hack.MoreSteps.Count; i++)
                    {
                        wrapped.Add(hack.MoreSteps[i].StartEndPoly(startPoly, endPoly));
                    }
                    hack.MoreSteps = wrapped;
                }


            }

            return hack;
        }

        private IEnumerable<string> BreakIntoLines(string step)
        {
            // This undoes CombineLines: the trailing "<n>" markers are removed before the text is
            // split on "<N>".
            step = step.Replace("<n>", "");
            return step.Split(new string[] { "<N>" }, StringSplitOptions.None);
        }
        /// <summary>
        /// Writes "a&lt;N&gt;b&lt;n&gt;&lt;N&gt;c&lt;n&gt;": every line after the first is preceded
        /// by "&lt;N&gt;" and followed by "&lt;n&gt;".
        /// </summary>
        private string CombineLines(IEnumerable<string> lines)
        {
            StringBuilder retval = new StringBuilder();
            bool first = true;
            foreach(string line in lines)
            {
                string newline = first ? "" : "<N>";
                string keeplines = first ? "" : "<n>";
                retval.Append(newline + line + keeplines);
                first = false;
            }
            return retval.ToString();
        }
        /// <summary>
        /// Appends every line of p, including its explanation at index 0, so p's explanation
        /// becomes one of this step's result lines.
        /// </summary>
        public void AddProbStep(ProbStep p)
        {
            foreach(ExplanationLine e in p)
            {
                Add(e);
            }
        }

        /// <summary>
        /// The first line becomes a word explanation only when it is an Explanation of Math type.
        /// The call then passes on to MoreSteps when that is set.
        /// </summary>
        public void SetFirstExplanationAsWordy()
        {
            if (this.Any())
            {
                Explanation e = this.First() as Explanation;
                if (e != null && e.GetExplanationType() == ExplanationType.Math)
                {
                    this[0] = e.MakeWordExplanation();
                }
            }
            if (MoreSteps != null)
            {
                MoreSteps.SetFirstExplanationAsWordy();
            }
        }
    }
}
