// This class takes all the steps and puts them nicer in an arraylist
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using static Solver.General.Variables;

namespace Solver
{
    public class StepResults
    {
        /// <summary>
        /// These lists run in parallel: createStep appends one entry each to _steptext,
        /// _stepTextUnformat, _preStepText, _explText and _actualStep for every step it keeps, so
        /// one index addresses the same step in all of them.
        /// </summary>
        private readonly ArrayList _preStepText = new ArrayList();
        private readonly Collection<string> _steptext = new Collection<string>();
        private readonly ArrayList _explText = new ArrayList();
        private readonly string _graphInput = "";
        private readonly ArrayList _tutorial = new ArrayList();
        private readonly StepHolder saveSteps = new StepHolder();
        private readonly ArrayList _stepTextUnformat = new ArrayList();
        /// <summary>
        /// Holds the StepHolder index each kept step came from, because skipped and duplicate steps
        /// make kept positions differ from source positions.
        /// </summary>
        private readonly ArrayList _actualStep = new ArrayList();
        private readonly ArrayList _altSteps = new ArrayList();
        private readonly ArrayList _fillBlank = new ArrayList();
        public string SingleExplanation = "";
        /// <summary>
        /// When false, only the first and last source steps are considered.
        /// </summary>
        private readonly bool _stepByStep;
        private readonly ProductName probInfo;
        public Subject subj;

        public StepResults(bool dMode, ProductName pn, StepHolder isteps, int detail, int numOfAlts, bool ptProb, bool success, Subject sbj, bool StepByStep)
        {
            int i;
            probInfo = pn;
            _stepByStep = StepByStep;
            subj = sbj;
            string rzFirstStep = "";
            // Steps are copied only when the holder has steps and a subject is given; otherwise
            // every list stays empty and stepCount reports -1.
            if (isteps.stepCount > 0 && subj != null)
            {
                i = 0;
                // Without step-by-step output, step 0 is processed here and the loop starts at the
                // last index. Example: with five steps createStep runs for 0 and then 4; with a
                // single step it runs twice for 0, and the repeat adds nothing because createStep
                // drops a text equal to the last kept one.
                if (_stepByStep == false)
                {
                    i = isteps.stepCount - 1;
                    ProbStep zPS = isteps.get_probStep(0);
                    if (isteps.noRounding == false)
                    {
                        zPS.stepText = roundDecimalStr(zPS.stepText);
                    }

                    createStep(0, isteps, detail);
                }


                for (int k = i; k <= isteps.stepCount - 1; k++)
                {
                    ProbStep PS;
                    PS = isteps.get_probStep(k);
                    if (isteps.noRounding == false)
                    {
                        PS.stepText = roundDecimalStr(PS.stepText);
                    }

                    createStep(k, isteps, detail);
                }

                if (rzFirstStep != "")
                {
                    _steptext.Add(rzFirstStep);
                    _stepTextUnformat.Add("");
                    _tutorial.Add("");

                    _preStepText.Add("");
                    _explText.Add("");
                    _altSteps.Add(new ArrayList());
                    _fillBlank.Add(false);
                }

                saveSteps = isteps;
                // Graph input is blank when the holder overrides graphing; otherwise it is
                // converted to input format.
                _graphInput = isteps.noGraphOverride == true ? "" : Example.changeToInputFormat(isteps.graphInput);
            }

            // Wraps both parts of a numeric fractional exponent in parentheses. Example: "x^(1/3)"
            // and "x^((1/3))" both become "x^((1)/(3))". The first pattern needs a digit right
            // after "^(", so it never touches the doubled form.
            if (_graphInput != "")
            {
                string MatchType = @"\^\(([0-9]+)\/([0-9]+)\)";
                _graphInput = Regex.Replace(_graphInput, MatchType, "^(($1)/($2))");
                MatchType = @"\^\(\(([0-9]+)\/([0-9]+)\)\)";
                _graphInput = Regex.Replace(_graphInput, MatchType, "^(($1)/($2))");
            }
        }

        /// <summary>
        /// Rounds every decimal number in the text. Each match of digits, point and digits is
        /// wrapped in "?" markers, and a character walk toggles between copying text and collecting
        /// the decimal, which is rounded when its closing marker is reached. Text without a decimal
        /// is returned as is.
        /// </summary>
        public string roundDecimalStr(string str)
        {
            Regex decFormat = new Regex(@"([0-9]*\.[0-9]+)");
            string append = str;
            if (decFormat.IsMatch(str))
            {
                append = decFormat.Replace(str, "?$1?");
                string output = "";
                bool inDec = false;
                string decStr = "";
                for (int n = 0; n <= append.Length - 1; n++)
                {
                    if (append[n] == '?')
                    {
                        inDec = !inDec;
                        if (!inDec)
                        {
                            string zDec = "";
                            // If the text contains "..." anywhere, each decimal is rounded to nine
                            // places and its last character dropped, unless that would leave a
                            // trailing point. Example: "0.1234567891" becomes "0.123456789" and
                            // then "0.12345678", while "2.5" stays "2.5".
                            if (append.Contains("..."))
                            {
                                zDec = string.Format("{0:F" + Convert.ToString(9) + "}", Convert.ToString(Math.Round(double.Parse(decStr), 9)));
                                if (zDec.Substring(0, zDec.Length - 1).EndsWith(".") == false)
                                {
                                    output += zDec.Substring(0, zDec.Length - 1);
                                }
                                else
                                {
                                    output += zDec;
                                }
                            }
                            else
                            {
                                // Otherwise each decimal is rounded to eight places. Example:
                                // "1.234567891" becomes "1.23456789", and "0.50" becomes "0.5".
                                zDec = string.Format("{0:F" + Convert.ToString(8) + "}", Convert.ToString(Math.Round(double.Parse(decStr), 8)));
                                output += zDec;
                            }

                            decStr = "";
                        }
                    }
                    else
                    {
                        if (!inDec)
                        {
                            output += Convert.ToString(append[n]);
                        }
                        else
                        {
                            decStr += Convert.ToString(append[n]);
                        }
                    }
                }

                if (output != "")
                {
                    append = output;
                }
            }

            return append;
        }

        /// <summary>
        /// Rewrites "&lt;F&gt;top/bottom&lt;f&gt;" fractions whose bottom is all digits so that the
        /// number stands as its own fraction before the top. Example: "&lt;F&gt;x+1/2&lt;f&gt;"
        /// becomes "&lt;F&gt;1/2&lt;f&gt;(x+1)", and "&lt;F&gt;x/2&lt;f&gt;" becomes
        /// "&lt;F&gt;1/2&lt;f&gt;x".
        /// </summary>
        internal string cleanSimpleDenominators(string ins)
        {
            string ts = ins;
            bool doneFixing = false;
            int cleanerCount = 0;
            int infiniteLoop = 0;
            PolyStr Ps = new PolyStr(ts);
            bool hasZeroDen = Ps.hasZeroInDenominator();
            bool zedBool = subj.id == 33 | subj.id == 183 | subj.id == 184 | subj.id == 189 | subj.id == 191 | subj.id == 571 | subj.id == 572 | subj.id == 573 | subj.id == 574 | subj.id == 575;
            // Runs only when the text has a log, ln or trig term or the subject id is in the fixed
            // list, and the text holds "<F>" with no zero denominator.
            if ((Ps.hasLogOrLn || Ps.hasTrig) | zedBool && ts.Contains("<F>") && !hasZeroDen)
            {
                do
                {
                    infiniteLoop += 1;
                    // The scan resumes at cleanerCount; when the fraction holds a nested "<F>",
                    // the end moves to the next "<f>" so one level of nesting is taken whole.
                    int startFrac = ts.IndexOf("<F>", cleanerCount) + 3;
                    int fracEnd = ts.IndexOf("<f>", cleanerCount + 4);
                    if (fracEnd > startFrac)
                    {
                        string fracValue = ts.Substring(startFrac, fracEnd - startFrac);
                        if (fracValue.Contains("<F>"))
                        {
                            int fracEndBak = fracEnd;
                            fracEnd = ts.IndexOf("<f>", fracEnd + 1);
                            if (fracEnd > fracEndBak)
                            {
                                fracValue = ts.Substring(startFrac, fracEnd - startFrac);
                            }
                        }

                        // The split is at the last "/", so a nested fraction stays inside the top.
                        string fracTop = fracValue.Substring(0, fracValue.LastIndexOf("/"));
                        string fracBottom = fracValue.Substring(fracValue.LastIndexOf("/") + 1);
                        if (fracTop == fracValue)
                        {
                            fracTop = "";
                        }

                        if (fracBottom == fracValue)
                        {
                            fracBottom = "";
                        }

                        string newValue = "";
                        if ((fracTop != "") & (fracBottom != ""))
                        {
                            ExprStr topEs = new ExprStr(fracTop);
                            ExprStr bottomEs = new ExprStr(fracBottom);
                            // Unbalanced F and f counts mean the split landed inside a nested
                            // fraction, and the whole clean-up stops.
                            if ((topEs.charCount("F") > topEs.charCount("f")) || (bottomEs.charCount("F") != bottomEs.charCount("f")))
                            {
                                doneFixing = true;
                            }
                            else if (Regex.IsMatch(fracBottom, "^[0-9]+$"))
                            {
                                PolyStr Pt = new PolyStr(Problem.addInitialPlusSigns(fracTop, null));
                                if (Pt.numberOfTerms > 1 && Pt.numberOfTerms <= 3 && !fracTop.Contains("("))
                                {
                                    newValue = "<F>1/" + fracBottom + "<f>(" + fracTop + ")";
                                }
                                else if (Pt.numberOfTerms == 1)
                                {
                                    if (Regex.IsMatch(fracTop, "^[a-zA-Z]"))
                                    {
                                        newValue = "<F>1/" + fracBottom + "<f>" + fracTop;
                                    }
                                    else if (Regex.IsMatch(fracTop, "[2-9]+\\("))
                                    {
                                        string mtchStr = @"^([2-9]+)\(([0-9a-zA-Z\(\)\;\~\|\[\]\+\-\*]+)";
                                        string powr = Regex.Replace(fracTop, mtchStr, "$1");
                                        string inSd = "(" + Regex.Replace(fracTop, mtchStr, "$2");
                                        Pt = new PolyStr(inSd);
                                        if (Pt.numberOfTerms > 1 && Pt.numberOfTerms <= 3 && !fracTop.Contains("("))
                                        {
                                            newValue = "<F>" + powr + "/" + fracBottom + "<f>(" + inSd + ")";
                                        }
                                        else if (Regex.IsMatch(fracTop, "^[a-zA-Z]"))
                                        {
                                            newValue = "<F>" + powr + "/" + fracBottom + "<f>" + inSd + "";
                                        }
                                    }
                                }
                            }

                            if (newValue != "")
                            {
                                // Replace rewrites every identical copy of this fraction at once.
                                ts = ts.Replace("<F>" + fracValue + "<f>", newValue);
                            }

                            // Moves past this fraction's "<f>" and stops once the next start lies
                            // within eight characters of the end.
                            cleanerCount = fracEnd + 4;
                            if (cleanerCount > ts.Length - 8)
                            {
                                doneFixing = true;
                            }
                        }
                        else
                        {
                            doneFixing = true;
                        }
                    }
                    else
                    {
                        doneFixing = true;
                    }
                } while (!(doneFixing == true | infiniteLoop >= 20));
            }

            // Reaching 20 passes discards all rewrites and returns the input unchanged.
            if (infiniteLoop == 20) // Prevents Loop
            {
                ts = ins;
            }

            return ts;
        }

        /// <summary>
        /// Adds source step i only when its depth is within detail. Outer parenthesis tags are
        /// removed unless the problem is geometry, base-e logs become "ln", and simple denominators
        /// are cleaned. The first kept step is always added; later ones only when their text
        /// differs from the last kept step, so consecutive repeats collapse.
        /// </summary>
        internal void createStep(int i, StepHolder isteps, int detail)
        {
            string rzEq = "";
            string zString;
            if (isteps.get_depth(i) <= detail)
            {
                ProbStep zPS;
                zPS = isteps.get_probStep(i);
                if (rzEq != "")
                {
                    _steptext.Add(rzEq);
                    _stepTextUnformat.Add("");
                    _explText.Add("");
                    _actualStep.Add(i);
                }

                zString = isteps.get_stepTextFormat(i);
                if (probInfo.isGeometry == false)
                {
                    zString = GFprintForSolver.FTagRemoveOutsideParenBrack(zString);
                }

                zString = zString.Replace("log「e」(", "ln(").Replace("loge(", "ln(").Replace("log「e」", "ln");
                zString = cleanSimpleDenominators(zString);
                string explain = isteps.get_explText(i, detail, true);
                if (_steptext.Count == 0)
                {
                    _steptext.Add(zString);
                    _stepTextUnformat.Add(isteps.get_stepTextUnformat(i));
                    _preStepText.Add(isteps.get_preStepText(i));
                    _explText.Add(explain);
                    _actualStep.Add(i);
                    return;
                }
                else if (_steptext.Count > 0 & zString != Convert.ToString(_steptext[_steptext.Count - 1]))
                {
                    _steptext.Add(zString);
                    _stepTextUnformat.Add(isteps.get_stepTextUnformat(i));
                    _preStepText.Add(isteps.get_preStepText(i));
                    _explText.Add(explain);
                    _actualStep.Add(i);
                }
            }
        }

        /// <summary>
        /// Index of the last kept step rather than the count; with no steps it is -1.
        /// </summary>
        public int stepCount
        {
            get
            {
                if (_steptext != null)
                {
                    return (_steptext.Count - 1);
                }

                return 0;
            }
        }

        /// <summary>
        /// Checks the index against _steptext, which has the same length as _explText, and returns
        /// an empty string when it is out of range.
        /// </summary>
        public string get_explText(int stepcount)
        {
            if ((stepcount < _steptext.Count) & (stepcount >= 0))
            {
                return Convert.ToString(_explText[stepcount]);
            }

            return "";
        }

        /// <summary>
        /// Text of the final kept step, or empty when nothing was kept.
        /// </summary>
        public string answer
        {
            get
            {
                if (_steptext.Count > 0)
                {
                    return Convert.ToString(_steptext[_steptext.Count - 1]);
                }

                return "";
            }
        }

        public StepResults get_extraSteps(int stepCount)
        {
            return null;
        }

        public Collection<string> GetAllSteps => _steptext;
    }
}
