/*
 * Decides whether a trigonometric equation is an identity and, when step-by-step output is asked
 * for, tries to build the steps that turn the left side into the right. verify first tests both
 * sides numerically at random sample values. It then normalizes the input text with createTemplate
 * and looks it up in a table of template-to-strategy numbers, loaded once from an embedded
 * resource; the number selects which strategy method runs. The strategies chain shared helpers
 * that rewrite three fields: cTrigEqTxt (the equation), cTrigTxt (the left side being transformed)
 * and interTrigTxt (the current working expression). checkIfDone compares a candidate against the
 * equation's right side and decides success. If no strategy reaches the right side, a second
 * verifier runs on the swapped equation with recursion disabled, so that retry happens at most
 * once.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.Equations;
using Solver.General;
using Solver.Input;
using Solver.Trigonometry;

namespace Solver
{
    internal class TrigVerifier
    {
        /// <summary>
        /// The whole equation being verified. Its right side is the target that checkIfDone
        /// compares against, so methods that swap the sides here also change that target.
        /// </summary>
        private EquationStr cTrigEqTxt;
        /// <summary>
        /// The left side as the strategies currently see it. Several attempts replace it with an
        /// intermediate result and put the saved text back when they fail, and helpers that start
        /// afresh reset interTrigTxt from it.
        /// </summary>
        private TrigPolyStr cTrigTxt;
        /// <summary>
        /// Working expression for the current chain of steps. Helpers such as minimize,
        /// convertToSinCos and factor read it and replace it with their last step, so calls made in
        /// sequence build on each other's output.
        /// </summary>
        private TrigPolyStr interTrigTxt;
        /// <summary>
        /// When true, verify and verifyOld do not retry with the sides swapped. The swapped retry
        /// and the nested verifier in factorVerify are both built with it set.
        /// </summary>
        private readonly bool _noRecursive;
        private readonly ProblemInfo probInfo;
        private Hashtable trigTemplates = new Hashtable();
        /// <summary>
        /// Input text last passed to verify. factorVerify hands it to the nested verifier it
        /// creates.
        /// </summary>
        private string inputFormat = "";

        /// <summary>
        /// ins is an equation string that EquationStr splits into sides. The left side seeds both
        /// cTrigTxt and interTrigTxt, so a strategy that does not reset interTrigTxt starts from
        /// the left side.
        /// </summary>
        public TrigVerifier(string ins, ProblemInfo pInfo, bool noRecursive)
        {
            cTrigEqTxt = new EquationStr(ins);
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            _noRecursive = noRecursive;
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            probInfo = pInfo;
        }

        /// <summary>
        /// Renames the equation's variables to letters counted from 'x' by their position in
        /// varList. The first variable gets x, the second y and the third z, so sin(a)+b with
        /// variables a and b becomes sin(x)+y. The counter also advances on a repeated name, so
        /// that name's letter slot is skipped.
        /// </summary>
        public EquationStr changeToStandardVars(EquationStr eq)
        {
            int x = 0;
            string end = eq.str;
            string chr = null;
            Hashtable newNames = new Hashtable();
            string pattern = "sin|cos|tan|cot|csc|sec";
            foreach (string item in eq.varList())
            {
                chr = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("x")) + x));
                // All names are renamed in one pass, and function names are matched first so
                // their letters are left as they are.
                if (!newNames.ContainsKey(item))
                {
                    newNames.Add(item, chr);
                    pattern += "|" + Regex.Escape(item);
                }
                x++;
            }
            // Each match is either a function name, returned unchanged, or a variable, replaced by
            // its new letter. A match not in the map is left as it is.
            end = Regex.Replace(end, pattern,
                                m => newNames.ContainsKey(m.Value) ? (string)newNames[m.Value] : m.Value);
            return new EquationStr(end);
        }

        /// <summary>
        /// Normalizes how trig powers and arguments are written, so varied inputs map to one key in
        /// GTrigVerify. Spaces are dropped and θ becomes x. Then, for each function, the variables
        /// x and y and exponents 2 to 9, a series of replacements rewrites the forms into fn(v) or
        /// fn^n(v). Example: in sinx^2 the rule for n=2 first turns sinx into sin(x), giving
        /// sin(x)^2, and a later rule in the same pass turns that into sin^2(x).
        /// </summary>
        public string createTemplate(string s)
        {
            string theTemp = s.Replace(" ", "");
            // Only x and y are handled by the rewrites below, so θ is mapped to x first.
            theTemp = theTemp.Replace("θ", "x");
            foreach (string item in "sin,cos,tan,cot,csc,sec".Split(','))
            {
                foreach (string vr in "x,y".Split(','))
                {
                    // Drops redundant parentheses around a single call, so (cos(y)) becomes
                    // cos(y). This runs once per function and variable, before the exponent loop.
                    theTemp = theTemp.Replace("(" + item + "(" + vr + "))", item + "(" + vr + ")");
                    foreach (string n in "2,3,4,5,6,7,8,9".Split(','))
                    {
                        theTemp = theTemp.Replace(item + " " + n + vr, item + "(" + n + vr + ")");
                        theTemp = theTemp.Replace(item + vr, item + "(" + vr + ")");
                        // A digit written between the name and the variable is read as a power:
                        // sin2x becomes sin^2(x).
                        theTemp = theTemp.Replace(item + n + vr, item + "^" + n + "(" + vr + ")");
                        theTemp = theTemp.Replace(item + "^" + n + vr, item + "^" + n + "(" + vr + ")");
                        theTemp = theTemp.Replace(item + "(" + n + ")" + vr, item + "^" + n + "(" + vr + ")");
                        theTemp = theTemp.Replace(item + "(" + n + ")" + vr, item + "^" + n + "(" + vr + ")");
                        // The null-coalescing operator applies to the whole concatenated string,
                        // which is never null, so the search text is simply fn(v)^n; cos(x)^3
                        // becomes cos^3(x).
                        theTemp = theTemp.Replace(item + "(" + vr + ")^" + n ?? "", item + "^" + n + "(" + vr + ")");
                        // Removes the parentheses around a bracketed exponent, so tan^(2) becomes
                        // tan^2. The ?? again applies to a non-null string.
                        theTemp = theTemp.Replace(item + "^(" + n + ")", item + "^" + n ?? "");
                        theTemp = theTemp.Replace(item + "(" + vr + ")^(" + n + ")", item + "^" + n + "(" + vr + ")");
                        theTemp = theTemp.Replace(item + " " + vr, item + "(" + vr + ")");
                        theTemp = theTemp.Replace(item + "^" + n + vr, item + "^" + n + "(" + vr + ")");
                        theTemp = theTemp.Replace(item + "^" + n + vr, item + "^" + n + "(" + vr + ")");
                    }
                }
                // Restores four function names that contain an x to their usual spelling. For
                // example, xin becomes sin and cxc becomes csc.
                theTemp = theTemp.Replace("txn", "tan");
                theTemp = theTemp.Replace("xan", "tan");
                theTemp = theTemp.Replace("xin", "sin");
                theTemp = theTemp.Replace("cxc", "csc");
            }
            return theTemp;
        }

        /// <summary>
        /// Only builds the template for the left side and returns an empty StepHolder. verify does
        /// its own template lookup.
        /// </summary>
        public StepHolder checkTemplates()
        {
            StepHolder ret = new StepHolder();
            string ans = createTemplate(cTrigTxt.str);
            return ret;
        }

        /// <summary>
        /// Loads the embedded resource Solver.Data.TrigVerify.txt into the shared
        /// Variables.GTrigVerify table. Each line has the form equation;;number. The number selects
        /// a case in verify's switch; an empty number is stored as -1, which falls to the default
        /// case. Each equation is also stored with its sides swapped, so the line a=b;;3 adds both
        /// a=b and b=a with 3. A key that is already present keeps its first number.
        /// </summary>
        public void downloadTemplates()
        {
            StreamReader sr =
              new StreamReader(
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.Data.TrigVerify.txt"));

            // The loop reads a line before it tests Peek, so the last line is still processed. The
            // loop stops once the reader has no more characters.
            do
            {
                string s = sr.ReadLine();
                // A line without a ;; separator splits into one part and is skipped by the length
                // check below.
                string[] lineSplt = Regex.Split(s, ";;");
                if (lineSplt.Length > 1)
                {
                    int i = 0;
                    if (lineSplt[1] == "")
                        i = -1;
                    else
                        i = Convert.ToInt16(lineSplt[1]);
                    if (!Variables.GTrigVerify.ContainsKey(lineSplt[0]))
                    {
                        Variables.GTrigVerify.Add(lineSplt[0], i);
                        // Only the first two parts of the split on '=' are used to build the
                        // swapped key.
                        var bothSides = lineSplt[0].Split('=');
                        if (bothSides.Length > 1 && !Variables.GTrigVerify.ContainsKey(bothSides[1] + "=" + bothSides[0]))
                        {
                            Variables.GTrigVerify.Add(bothSides[1] + "=" + bothSides[0], i);
                        }
                    }
                }
            } while (sr.Peek() >= 0);
        }

        /// <summary>
        /// Gives a quick numeric verdict, then picks a strategy from the template table and tries
        /// to produce steps. input_format is the text used for the template lookup, while the
        /// equation itself comes from the constructor. The returned StepHolder holds the verdict
        /// message, the strategy's steps, the swapped retry's output or a no-steps message.
        /// </summary>
        public StepHolder verify(string input_format)
        {
            StepHolder ret = new StepHolder();
            StepReplacer sr = new StepReplacer();
            bool testSomething = false;

            // Saved first so that factorVerify, if a case below chooses it, can pass the same text
            // to its nested verifier.
            inputFormat = input_format;
            // Variables.GTrigVerify is reached through the class name and is filled only while it
            // is empty, so a table that another verifier already loaded is reused.
            if (Variables.GTrigVerify.Count == 0)
            {
                downloadTemplates();
            }
            // The lookup key is built from input_format, not from cTrigEqTxt, so which strategy
            // runs depends only on that text.
            string testTemplate = createTemplate(input_format);
            double lftSol;
            double rtSol;
            double randNum;
            bool sidesMatch = true;
            // The two sides are compared at three sample points, after rounding to six decimal
            // places, so a non-identity such as sin(x)=x is not taken for one near a single point.
            for (int sample = 0; sample < 3; sample++)
            {
                string lftStr = cTrigEqTxt.LeftSide.str;
                string rtStr = cTrigEqTxt.RightSide.str;
                foreach (string vars in cTrigEqTxt.varList())
                {
                    // Each variable gets one value in [0, 1) with four decimals, such as 0.1234.
                    // The same value goes into both sides, so both are evaluated at the same
                    // point.
                    randNum = Convert.ToDouble(new Random().Next(10000)) / 10000d;
                    // Function names come first in the alternation, so a variable whose letter
                    // occurs inside sin, cos and the rest is not replaced there. With x at 0.5,
                    // sin(x)+x becomes sin((0.5))+(0.5).
                    lftStr = Regex.Replace(lftStr, "sin|cos|tan|cot|csc|sec|" + Regex.Escape(vars), m => m.Value == vars ? "(" + randNum + ")" : m.Value);
                    rtStr = Regex.Replace(rtStr, "sin|cos|tan|cot|csc|sec|" + Regex.Escape(vars), m => m.Value == vars ? "(" + randNum + ")" : m.Value);
                }
                lftSol = new PolyStr(lftStr).toDecimal();
                rtSol = new PolyStr(rtStr).toDecimal();
                // A single mismatched sample makes sidesMatch false for good.
                sidesMatch &= Math.Round(lftSol, 6) == Math.Round(rtSol, 6);
            }
            // In step-by-step mode the verdict is not written yet. testSomething keeps it for the
            // no-steps message at the end.
            if (sidesMatch)
            {
                if (!probInfo.stepByStep)
                {
                    ret.add(cTrigEqTxt.str + " is an identity", "#" + cTrigEqTxt.str + "# is an identity", "", "",
                            false,
                            false, false, false);
                }
                else
                {
                    testSomething = true;
                }
            }
            else
            {
                if (!probInfo.stepByStep)
                {
                    ret.add(cTrigEqTxt.str + " is not an identity", "#" + cTrigEqTxt.str + "# is not an identity",
                            "", "", false, false,
                            false, false);
                }
                else
                {
                    testSomething = false;
                }
            }

            // Check to see if its one of the hard coded ones.
            int lookAtResultNum = -1;
            // lookAtResultNum stays -1 when the template is not in the table, which sends control
            // to the default case.
            if (Variables.GTrigVerify.ContainsKey(testTemplate))
            {
                lookAtResultNum = Variables.GTrigVerify[testTemplate];
            }
            StepHolder useMethod = new StepHolder();

            // Each case runs one strategy, or two in sequence for cases 7, 20 and 21, where the
            // second works on the fields the first left behind. Numbers 1 to 13 follow the order
            // in which verifyOld tries its strategies and the ;;n tag it writes.
            switch (lookAtResultNum)
            {
                case 1:
                    useMethod.merge(basicSimplify());
                    break;
                case 2:
                    useMethod.merge(rationalizeNumDen(false));
                    break;
                case 3:
                    useMethod.merge(simplifySubInPhy());
                    break;
                case 4:
                    useMethod.merge(simplifyThenConvertThenSimplify());
                    break;
                case 5:
                    useMethod.merge(simplifyThenConvertThenSimplifyEachSide());
                    break;
                case 6:
                    useMethod.merge(sumDiffThenSimplifyorRationalize());
                    break;
                case 7:
                    useMethod.merge(simplifyRationalizeDenSimplify());
                    useMethod.merge(divideEachByOneTerm());
                    break;
                case 8:
                    useMethod.merge(convertSimpRationalizeDouble());
                    break;
                case 9:
                    useMethod.merge(divideEach());
                    break;
                case 10:
                    useMethod.merge(divideEachByOneTerm());
                    break;
                case 11:
                    useMethod.merge(subInPyth());
                    break;
                case 12:
                    useMethod.merge(factorVerify(cTrigTxt.str));
                    break;
                case 13:
                    useMethod.merge(method13());
                    break;
                case 14:
                    useMethod.merge(method14());
                    break;
                case 15:
                    useMethod.merge(method15());
                    break;
                case 16:
                    useMethod.merge(method16());
                    break;
                case 17:
                    useMethod.merge(method17());
                    break;
                case 18:
                    useMethod.merge(method18());
                    break;
                case 19:
                    useMethod.merge(genericSubAndSimplify(false, false));
                    break;
                case 20:
                    useMethod.merge(simplifyThenConvertThenSimplify());
                    useMethod.merge(divideEachByOneTerm());
                    break;
                case 21:
                    useMethod.merge(simplifyTopic());
                    useMethod.merge(minimize());
                    break;
                default:
                    useMethod.merge(basicSimplify());
                    break;
            }
            // Steps are kept only when the last step matches the right side and step-by-step
            // output was requested. Without step-by-step output the verdict above is final.
            if (!probInfo.stepByStep || checkIfDone(useMethod.last))
            {
                if (probInfo.stepByStep)
                    ret.merge(useMethod);
            }
            else if (!_noRecursive)
            {
                // The reversed attempt uses a fresh ProblemInfo marked only as trigonometry, not
                // the caller's probInfo. Of the caller's options, only stepByStep is carried
                // over.
                ProblemInfo X = new ProblemInfo();
                X.pName.isTrigonometry = true;
                X.stepByStep = probInfo.stepByStep;
                // The nested verifier has noRecursive set, so if it fails it ends with a no-steps
                // message and does not swap the sides back again.
                ret.merge(new TrigVerifier(cTrigEqTxt.RightSide.str + "=" + cTrigEqTxt.LeftSide.str, X, true).verify(inputFormat));
            }
            else
            {
                if (testSomething)
                {
                    ret.add(cTrigEqTxt.str + " is an identity",
                            "#" + cTrigEqTxt.str + "# is an identity but there are no steps available.",
                            "", "", false, false,
                            false, false);
                }
                else
                {
                    ret.add(cTrigEqTxt.str + " is not an identity",
                            "#" + cTrigEqTxt.str + "# is not an identity but there are no steps available.",
                            "", "", false, false,
                            false, false);
                }
            }
            return ret;
        }

        /// <summary>
        /// Swaps the sides of cTrigEqTxt for the rest of this verifier's life, so the old right
        /// side is transformed and checkIfDone compares against the old left side. It then
        /// rationalizes the numerator only, applies a Pythagorean check, multiplies out the
        /// numerator and denominator, and cleans up each term.
        /// </summary>
        public StepHolder method14()
        {
            StepHolder ret = new StepHolder();
            cTrigEqTxt = new EquationStr(cTrigEqTxt.RightSide.str + "=" + cTrigEqTxt.LeftSide.str);
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(rationalizeNumDen(true));
            ret.merge(checkForPhythIden());
            ret.merge(multiplyOutExprNumAndDen());
            ret.merge(minimize());
            return ret;
        }

        /// <summary>
        /// Like method15 but keeps the sides as given. It resets the working fields from the left
        /// side, rationalizes the numerator only, simplifies with factoring turned off and cleans
        /// up each term.
        /// </summary>
        public StepHolder method17()
        {
            StepHolder ret = new StepHolder();
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(rationalizeNumDen(true));
            ret.merge(genericSubAndSimplify(true));
            ret.merge(minimize());
            return ret;
        }

        /// <summary>
        /// Resets cTrigTxt and interTrigTxt from the left side and returns no steps.
        /// </summary>
        public StepHolder method18()
        {
            StepHolder ret = new StepHolder();
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);

            return ret;
        }

        /// <summary>
        /// Runs one general PolyOper simplification of the left side with every passed option
        /// false. interTrigTxt is reset but is not updated from the result.
        /// </summary>
        public StepHolder method16()
        {
            StepHolder ret = new StepHolder();
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(
                new PolyOper(cTrigTxt.str, probInfo, false, false, false, false, false, false, false, false, false, false,
                             false, false, false).simplify(false));
            return ret;
        }

        /// <summary>
        /// Same chain as method17 after swapping the sides, so the steps start from the original
        /// right side and aim at the original left side.
        /// </summary>
        public StepHolder method15()
        {
            StepHolder ret = new StepHolder();
            cTrigEqTxt = new EquationStr(cTrigEqTxt.RightSide.str + "=" + cTrigEqTxt.LeftSide.str);
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(rationalizeNumDen(true));
            ret.merge(genericSubAndSimplify(true));
            ret.merge(minimize());
            return ret;
        }

        /// <summary>
        /// Verifying routine with a built-in table instead of the resource file. It does the same
        /// three-sample numeric test, then matches the exact canonical equation text against a
        /// fixed list of cases. When that yields nothing, it tries the strategies one after another
        /// in the order of verify's case numbers and tags the first success. The tagged step text,
        /// last;;n, has the same layout as a line of TrigVerify.txt.
        /// </summary>
        public StepHolder verifyOld()
        {
            StepHolder ret = new StepHolder();
            StepReplacer sr = new StepReplacer();
            bool testSomething = false;

            double lftSol;
            double rtSol;
            decimal randNum;
            StepHolder perRet;
            bool sidesMatch = true;
            for (int sample = 0; sample < 3; sample++)
            {
                string lftStr = cTrigEqTxt.LeftSide.str;
                string rtStr = cTrigEqTxt.RightSide.str;
                foreach (string vars in cTrigEqTxt.varList())
                {
                    // Unlike verify, the samples here are large integers from Random.Next(). The
                    // rounded comparison is therefore made at three arbitrary integer arguments.
                    randNum = new Random().Next();
                    lftStr = Regex.Replace(lftStr, "sin|cos|tan|cot|csc|sec|" + Regex.Escape(vars), m => m.Value == vars ? "(" + randNum + ")" : m.Value);
                    rtStr = Regex.Replace(rtStr, "sin|cos|tan|cot|csc|sec|" + Regex.Escape(vars), m => m.Value == vars ? "(" + randNum + ")" : m.Value);
                }
                lftSol = new PolyStr(lftStr).toDecimal();
                rtSol = new PolyStr(rtStr).toDecimal();
                sidesMatch &= Math.Round(lftSol, 6) == Math.Round(rtSol, 6);
            }
            if (sidesMatch)
            {
                if (!probInfo.stepByStep)
                {
                    ret.add(cTrigEqTxt.str + " is an identity", "#" + cTrigEqTxt.str + "# is an identity", "", "",
                            false,
                            false, false, false);
                }
                else
                {
                    testSomething = true;
                }
            }
            else
            {
                if (!probInfo.stepByStep)
                {
                    ret.add(cTrigEqTxt.str + " is not an identity", "#" + cTrigEqTxt.str + "# is not an identity",
                            "", "", false, false,
                            false, false);
                }
                else
                {
                    testSomething = false;
                }
            }

            // Keys are compared with cTrigEqTxt.str exactly, in the notation EquationStr produces,
            // so an equal equation written differently matches no case. The first case calls
            // method13 and every other case calls basicSimplify.
            switch (cTrigEqTxt.str)
            {
                case "+(+@sin^+2^(+x)&-@tan(+x)&)/(+@cos^+2^(+x)&-@cot(+x)&)=+@tan^+2^(+x)&":
                    ret.merge(method13());
                    break;
                case "+@tan^+2^(+x)&-@sec^+2^(+x)&=-1":
                    ret.merge(basicSimplify());
                    break;
                case "+(+1)/(+@sec^+2^(+x)&)+(+1)/(+@csc^+2^(+x)&)=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@tan^+3^(+x)&-1)/(+@tan(+x)&-1)=+@sec^+2^(+x)&+@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cos^+2^(+x)&-1)(+@tan^+2^(+x)&+1)=+1-@sec^+2^(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@cot(+x)&@sec(+x)&=+@csc(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cscx&)/(+@tanx&+@cotx&)=+@cosx&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+x)&@csc^+2^(+x)&-@tan(+x)&=+@cot(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cot(-x)&)/(+@csc(-x)&)=+@cosx&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@sec^+2^(+x)&)/(+@cot(+x)&)-@tan^+3^x&=+@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+1+@tan^+2^x&)@cos^+2^x&=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+2x-x)&=-@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+x-x)&=-@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+1-@cos^+2^(+x)&)(+1+@cot^+2^(+x)&)=+1":
                    ret.merge(basicSimplify());
                    break;
                case "-@tan(+x)&+@sec(+x)&@csc(+x)&=+@cot(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+2@tan(+x)&@csc(+2x)&-@tan^+2^(+x)&=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+@cos(-x)&=+@cos(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@cos(+x)&(+@tan(+x)&+@cot(+x)&)=+@csc(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@cosx&@cscx&=+@cotx&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cotx&)/(+@cosx&)=+@cscx&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@csc(+x)&)/(+@cot(+x)&+@tan(+x)&)=+@cos(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@sec^+2^x&@cot^+2^x&=+@csc^+2^x&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+x)&+@cot(+x)&(+@tan(+x)&<C>=<c>+@csc^+2^(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cscx&)/(+@cotx&+@tanx&)=+@cosx&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@sec^+2^(+x)&)/(+@cot(+x)&)-@tan^+3^(+x)&=+@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cot(+x)&)/(+@cos(+x)&)=+@csc(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@csc(+x)&)(+@sec(+x)&)-@cot(+x)&=+@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@tan(+x)&+@cot(+x)&)@tan(+x)&=+(+@sec^+2^(+x)&)":
                    ret.merge(basicSimplify());
                    break;
                case "+1+@tan^+2^x&=+@sec^+2^x&":
                    ret.merge(basicSimplify());
                    break;
                case "+@cos^+2^(+x)&(+1+@tan^+2^(+x)&)=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+(+1)/(+@tan(+x)&)=+@cot(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@secx&(+1+@cosx&)=+1+@secx&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+x+`)&=+@tanx&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+x)&@cot(+x)&=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan^+2^(+x)&+1=+@sec^+2^(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cosx&@secx&)/(+@cotx&)=+@tanx&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tanx&@cotx&=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+@secx&*@tanx&(+1-@cosx&<C>=<c>+1+@secx&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tanx&-@cotx&(+1-@cotx&<C>=<c>+1+@tanx&":
                    ret.merge(basicSimplify());
                    break;
                case "-@cot(+x)&+@sec(+x)&@csc(+x)&=+@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@cos(+x)&*@sec(+x)&)/(+@tan(+x)&)=+@cot(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@sec(+x)&-1)/(+@sec(+x)&+1)+(+@cos(+x)&-1)/(+@cos(+x)&+1)=+0":
                    ret.merge(basicSimplify());
                    break;
                case "+(+(+@sec(+x)&)/(+@cos(+x)&))-(+(+@sec^+2^(+x)&)/(+@csc^+2^(+x)&))=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@tan^+3^x&-1)/(+@tanx&-1)=+@sec^+2^x&+@tanx&":
                    ret.merge(basicSimplify());
                    break;
                case "-1(+4@csc(+.5x)&<C>=<c>+@cos(+.5x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+4@cos(+x)&@tan(+x)&@csc(+x)&=+4":
                    ret.merge(basicSimplify());
                    break;
                case "+@cos(+x)&@csc(+x)&@tan(+x)&=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+@cos^+2^(+x)&(+@tan^+2^(+x)&+1)=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+(+1)/(+1+@tan^+2^x&)=+@cos^+2^x&":
                    ret.merge(basicSimplify());
                    break;
                case "+@cot(+x-(+`)/(+2))&=-@tanx&":
                    ret.merge(basicSimplify());
                    break;
                case "+@cotx&-@cosx&(+@cotx&+@cosx&<C>=<c>+@cscx&-1(+@cscx&+1":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+x)&@csc(+x)&=+@sec(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+(+@sec(+x)&)/(+@csc(+x)&)=+@tan(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@sec(+x)&@cot(+x)&=+@csc(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tan(+x)&(+@cot(+x)&+@tan(+x)&)=+@sec^+2^(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@tanx&@cscx&@cosx&=+1":
                    ret.merge(basicSimplify());
                    break;
                case "+@cos(+x)&*@csc(+x)&=+@cot(+x)&":
                    ret.merge(basicSimplify());
                    break;
                case "+@cosx&(+@tanx&+@cotx&)=+@cscx&":
                    ret.merge(basicSimplify());
                    break;
            }

            // A non-empty last step, whether from the fixed list or from anything added above,
            // ends the routine with tag 0 and no checkIfDone test.
            if (ret.last != "")
            {
                ret.add(ret.last + ";;0", "test", "", "", false, false, false, false);
                return ret;
            }
            // The attempts run in sequence on the same fields, so each starts from whatever
            // cTrigTxt and interTrigTxt the failed attempt before it left. The first attempt whose
            // last step passes checkIfDone is returned with its number appended.
            perRet = new StepHolder();
            perRet = basicSimplify();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;1", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = rationalizeNumDen(false);
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;2", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = simplifySubInPhy();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;3", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = simplifyThenConvertThenSimplify();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;4", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = simplifyThenConvertThenSimplifyEachSide();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;5", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = sumDiffThenSimplifyorRationalize();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;6", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = simplifyRationalizeDenSimplify();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;7", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = convertSimpRationalizeDouble();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;8", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = divideEach();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;9", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = divideEachByOneTerm();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;10", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = subInPyth();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;11", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = factorVerify(cTrigTxt.str);
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;12", "test", "", "", false, false, false, false);
                return perRet;
            }
            perRet = method13();
            if (checkIfDone(perRet.last))
            {
                perRet.add(perRet.last + ";;13", "test", "", "", false, false, false, false);
                return perRet;
            }
            // Unlike verify, the swapped retry shares this verifier's probInfo and calls
            // verifyOld.
            if (!_noRecursive)
            {
                ret.merge(new TrigVerifier(cTrigEqTxt.RightSide.str + "=" + cTrigEqTxt.LeftSide.str, probInfo, true).verifyOld());
            }
            else
            {
                if (testSomething)
                {
                    ret.add(cTrigEqTxt.str + " is an identity",
                            "#" + cTrigEqTxt.str + "# is an identity but there are no steps available.",
                            "", "", false, false,
                            false, false);
                }
                else
                {
                    ret.add(cTrigEqTxt.str + " is not an identity",
                            "#" + cTrigEqTxt.str + "# is not an identity but there are no steps available.",
                            "", "", false, false,
                            false, false);
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs a TrigPolyOper simplification of interTrigTxt with one option set and returns its
        /// steps unchanged. interTrigTxt is not updated, so a following helper still sees the
        /// input.
        /// </summary>
        public StepHolder regularSimplify()
        {
            StepHolder ret = new StepHolder();
            TrigPolyOper tPoly = new TrigPolyOper(interTrigTxt.str, probInfo, false, false, false, false, true, false);
            return tPoly.simplify();
        }

        /// <summary>
        /// Swaps the sides of cTrigEqTxt, then simplifies, applies a Pythagorean check, converts to
        /// sin and cos and simplifies again. Its steps are kept only when the final form passes
        /// checkIfDone; otherwise an empty StepHolder is returned, though the sides stay swapped.
        /// </summary>
        private StepHolder subPhyConvertSimplify()
        {
            StepHolder ret = new StepHolder();
            cTrigEqTxt = new EquationStr(cTrigEqTxt.RightSide.str + "=" + cTrigEqTxt.LeftSide.str);
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(newSimplify(false, false));
            ret.merge(checkForPhythIden());
            ret.merge(convertToSinCos());
            ret.merge(regularSimplify());
            if (!checkIfDone(ret.last))
            {
                ret = new StepHolder();
            }
            return ret;
        }

        /// <summary>
        /// Returns the result of basicSimplify unchanged.
        /// </summary>
        private StepHolder method1()
        {
            StepHolder ret = new StepHolder();
            ret = basicSimplify();
            return ret;
        }

        /// <summary>
        /// Works on interTrigTxt as it stands rather than resetting it, so the caller decides the
        /// starting form; in verify that is the left side set by the constructor. It converts to
        /// sin and cos, runs genericSubAndSimplify with both options false, then cleans up each
        /// term.
        /// </summary>
        private StepHolder method13()
        {
            StepHolder ret = new StepHolder();
            ret.merge(convertToSinCos());
            ret.merge(genericSubAndSimplify(false, false));
            ret.merge(minimize());
            return ret;
        }

        /// <summary>
        /// Runs a PolyOper simplification of interTrigTxt with two options set. It then lowers the
        /// last step's detail level to 0 and makes the result the new working expression.
        /// </summary>
        private StepHolder simplifyTopic()
        {
            StepHolder ret = new StepHolder();
            PolyOper pOper = new PolyOper(interTrigTxt.str, probInfo, false, false, false, true, false, false, false,
                                          false, true, false, false, false, false);
            ret = pOper.simplify(false);
            ret.changeDetailLevelLastStep(0);
            if (ret.last != "")
                interTrigTxt = new TrigPolyStr(ret.last);
            return ret;
        }

        /// <summary>
        /// Tries several routes on the left side and returns the first whose result passes
        /// checkIfDone. Route one is a TrigPolyOper pass, with a per-term cleanup if needed. Route
        /// two is a different TrigPolyOper pass from the original left side, then cleanup. Routes
        /// three and four are simplify without and with dontFactorExpr. If all of them fail,
        /// cTrigTxt is restored and an empty StepHolder is returned.
        /// </summary>
        private StepHolder basicSimplify()
        {
            StepHolder ret = new StepHolder();
            StepHolder toAdd = new StepHolder();
            StepHolder perRet = new StepHolder();
            // The routes below may leave cTrigTxt changed. This copy is put back when none of them
            // succeeds.
            string backup = cTrigTxt.str;
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            perRet = new TrigPolyOper(interTrigTxt.str, probInfo, false, true, false, false, false, false).simplify();
            interTrigTxt = new TrigPolyStr(perRet.last);
            // minimize reads interTrigTxt, so the lines above must set it to the first pass's
            // result before cleanup runs.
            if (!checkIfDone(perRet.last))
            {
                interTrigTxt = new TrigPolyStr(perRet.last);
                perRet.merge(minimize());
            }
            if (checkIfDone(perRet.last))
            {
                ret.merge(perRet);
                return ret;
            }
            // Route two restarts from the original left side and discards route one's steps and
            // working expression.
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            perRet = new TrigPolyOper(interTrigTxt.str, probInfo, false, false, false, false, true, false).simplify();
            if (checkIfDone(perRet.last))
            {
                ret.merge(perRet);
                return ret;
            }
            perRet.merge(minimize());
            // Cleanup can go past a form that already matched. If the second-to-last step equals
            // the target, the last step is removed so the steps end on the match: steps [A, B, C],
            // where B passes and C does not, leave [A, B].
            if (!checkIfDone(perRet.last) && perRet.stepCount > 1)
            {
                if (checkIfDone(perRet.get_stepTextUnformat(perRet.stepCount - 2)))
                {
                    perRet.removeLastStep();
                }
            }
            if (checkIfDone(perRet.last))
            {
                ret.merge(perRet);
                if (ret.last != "")
                    interTrigTxt = new TrigPolyStr(ret.last);
                return ret;
            }
            // simplify resets interTrigTxt from cTrigTxt itself, so these two routes do not depend
            // on the working expression the earlier routes left.
            perRet = simplify(false);
            if (checkIfDone(perRet.last))
            {
                return perRet;
            }
            perRet = simplify(true);
            if (checkIfDone(perRet.last))
            {
                return perRet;
            }
            cTrigTxt = new TrigPolyStr(backup);
            return ret;
        }

        /// <summary>
        /// Passes both options to newSimplify and returns its steps.
        /// </summary>
        public StepHolder newFactor(bool dontFactor, bool nosincos)
        {
            StepHolder ret = new StepHolder();
            StepReplacer replNoSin = new StepReplacer(false, true, "", false, false);
            StepHolder sh1 = new StepHolder();
            ret.merge(newSimplify(dontFactor, nosincos));
            return ret;
        }

        public StepHolder newFactor(bool dontFactor)
        {
            return newFactor(dontFactor, false);
        }

        /// <summary>
        /// The suffixes give the two genericSubAndSimplify arguments in order, T for true and F for
        /// false: FT means dontFactor false and nosincos true.
        /// </summary>
        public StepHolder genericSubAndSimplifyTT()
        {
            return genericSubAndSimplify(true, true);
        }

        public StepHolder genericSubAndSimplifyTF()
        {
            return genericSubAndSimplify(true, false);
        }

        public StepHolder genericSubAndSimplifyFT()
        {
            return genericSubAndSimplify(false, true);
        }

        public StepHolder genericSubAndSimplifyFF()
        {
            return genericSubAndSimplify(false, false);
        }

        /// <summary>
        /// Simplifies interTrigTxt after StepReplacer.replaceOutExpr swaps its subexpressions for
        /// replacement names, then writes the original subexpressions back into every step. The
        /// result becomes the working expression when it is non-empty and differs from the left
        /// side. Two follow-ups run on it: a TrigPolyOper pass when the right side has two terms
        /// but the result has one, and, unless dontFactor is set, FactorAndReduce on a single-term
        /// result.
        /// </summary>
        public StepHolder genericSubAndSimplify(bool dontFactor, bool nosincos)
        {
            StepHolder ret = new StepHolder();
            StepReplacer sbs = new StepReplacer(false, true, "", false, false);
            StepHolder sh1 = new StepHolder();
            string replStr = null;
            replStr = sbs.replaceOutExpr(interTrigTxt);
            sh1.merge(new PolyOper(replStr, probInfo, false, false, false, false, false, false, dontFactor, false, false,
                                   false, false, nosincos, false).simplify(false));
            // Each name recorded in sbs.used is replaced by its saved value in all steps, so the
            // steps show the original subexpressions again.
            foreach (string keyVar in sbs.used)
            {
                sh1.replaceVarWithValue(keyVar, sbs.get_val(keyVar));
            }
            ret.merge(sh1);
            // The comparison is with cTrigTxt, the left side, not with the previous working
            // expression.
            if (ret.last != cTrigTxt.str && ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            // With a two-term right side, a single-term result goes through one more TrigPolyOper
            // simplification with two options set.
            if (cTrigEqTxt.RightSide.numberOfTerms == 2 && interTrigTxt.numberOfTerms == 1)
            {
                sh1 = new TrigPolyOper(interTrigTxt.str, probInfo, false, true, false, true, false, false).simplify();
                interTrigTxt = new TrigPolyStr(sh1.last);
                ret.merge(sh1);
            }
            // Factoring runs only on a single-term expression, and dontFactor turns it off.
            if (!dontFactor && interTrigTxt.numberOfTerms == 1)
            {
                sh1 = new StepHolder();
                sh1.merge(new TrigExprOper(interTrigTxt.str, probInfo).FactorAndReduce());
                foreach (string keyVar in sbs.used)
                {
                    sh1.replaceVarWithValue(keyVar, sbs.get_val(keyVar));
                }
                ret.merge(sh1);
                if (ret.last != cTrigTxt.str && ret.last != "")
                {
                    interTrigTxt = new TrigPolyStr(ret.last);
                }
            }
            return ret;
        }

        public StepHolder genericSubAndSimplify(bool dontFactor)
        {
            return genericSubAndSimplify(dontFactor, false);
        }

        /// <summary>
        /// Sets replacedDoubleAngle and insertedDoubleAngle on the shared probInfo before
        /// converting and simplifying. The flags stay set for every later call that uses the same
        /// ProblemInfo, including the caller's.
        /// </summary>
        public StepHolder convertThenSimplifyThenFactorDiff()
        {
            StepHolder ret = new StepHolder();
            probInfo.replacedDoubleAngle = true;
            probInfo.insertedDoubleAngle = true;
            ret.merge(convertToSinCos());
            ret.merge(newSimplify(false, false));
            return ret;
        }

        /// <summary>
        /// Resets the working expression to the left side and applies a fixed chain. The chain
        /// simplifies without factoring, converts to sin and cos and simplifies without factoring
        /// again, then simplifies with factoring and substitutes Pythagorean forms, twice over, and
        /// finally multiplies out. The accumulated steps are returned as soon as one of the
        /// checkIfDone tests passes.
        /// </summary>
        public StepHolder simplifyThenConvertThenSimplify()
        {
            StepHolder ret = new StepHolder();
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(genericSubAndSimplifyTF());
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(convertToSinCos());
            ret.merge(genericSubAndSimplifyTF());
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(genericSubAndSimplifyFF());
            if (checkIfDone(ret.last))
                return ret;
            // subInPyth gets the last step text, so it substitutes into the current result rather
            // than into the left side.
            ret.merge(subInPyth(ret.last));
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(genericSubAndSimplifyFF());
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(subInPyth(ret.last));
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(multiplyOutExpr());
            checkIfDone(ret.last);
            return ret;
        }

        /// <summary>
        /// Same chain as simplifyThenConvertThenSimplify but without the Pythagorean substitutions.
        /// It ends with a per-term cleanup instead of a check.
        /// </summary>
        public StepHolder simpConvertSimpNoSub()
        {
            StepHolder ret = new StepHolder();
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(genericSubAndSimplifyTF());
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(convertToSinCos());
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(genericSubAndSimplifyFF());
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(multiplyOutExpr());
            if (checkIfDone(ret.last))
                return ret;
            ret.merge(minimize());
            return ret;
        }

        /// <summary>
        /// Simplifies each side on its own and succeeds when the simplified left side matches the
        /// simplified right side. On success the left side's steps show =right after them, the
        /// right side's steps show left= before them, and problemComplete is set. On failure
        /// cTrigTxt and cTrigEqTxt are restored and an empty StepHolder is returned.
        /// </summary>
        public StepHolder simplifyThenConvertThenSimplifyEachSide()
        {
            StepHolder ret = new StepHolder();
            StepHolder lftEq = null;
            StepHolder rtEq = null;
            string OldCTrigTXt = null;
            string OldCTRigEqTxt = null;
            OldCTrigTXt = cTrigTxt.str;
            OldCTRigEqTxt = cTrigEqTxt.str;
            // Simp easy side
            lftEq = new PolyOper(cTrigTxt.str, probInfo).simplify(false);
            // cTrigTxt holds the right side while it is simplified. It is restored only on
            // failure; on success it is left holding the right side.
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.RightSide.str);
            rtEq = new PolyOper(cTrigTxt.str, probInfo).simplify(false);
            // A right side that does not simplify gives an empty last step, and the method then
            // fails even when the left side already matches.
            if (rtEq.last != "")
            {
                // The equation's right side is replaced by its simplified form, so the checkIfDone
                // call below compares against that form.
                cTrigEqTxt = new EquationStr(cTrigEqTxt.LeftSide.str + "=" + rtEq.last);
                if (checkIfDone(lftEq.last))
                {
                    // cTrigTxt here is the unsimplified right side, so the left side's steps are
                    // shown next to the original right side. The right side's steps then follow
                    // with the final left side in front.
                    ret.endPoly = "=" + cTrigTxt.str;
                    ret.merge(lftEq);
                    ret.startPoly = lftEq.last + "=";
                    ret.endPoly = "";
                    ret.merge(rtEq);
                    ret.problemComplete = true;
                    return ret;
                }
            }
            cTrigTxt = new TrigPolyStr(OldCTrigTXt);
            cTrigEqTxt = new EquationStr(OldCTRigEqTxt);
            return ret;
        }

        /// <summary>
        /// Rationalizes the denominator of a single-term left side and simplifies. If that does not
        /// reach the target, it runs simpConvertSimpNoSub from the original left side and
        /// rationalizes again when the result is a single term. Steps from the failed first try
        /// stay in the returned holder ahead of the later ones. When the end result still does not
        /// match, cTrigTxt and cTrigEqTxt are restored.
        /// </summary>
        public StepHolder simplifyRationalizeDenSimplify()
        {
            StepHolder ret = new StepHolder();
            string oldctrigtxt = null;
            string oldctrigeqtxt = null;
            oldctrigtxt = cTrigTxt.str;
            oldctrigeqtxt = cTrigEqTxt.str;
            if (cTrigTxt.numberOfTerms == 1)
            {
                ret.merge(new TrigExprOper(oldctrigtxt, probInfo).RationalizeDenominator());
                if (ret.last != "")
                {
                    cTrigTxt = new TrigPolyStr(ret.last);
                }
                ret.merge(new TrigPolyOper(cTrigTxt.str, probInfo, true, false, false, false, false, false).simplify());
                interTrigTxt = new TrigPolyStr(ret.last);
                if (checkIfDone(interTrigTxt.str))
                    return ret;
            }

            // simpConvertSimpNoSub resets interTrigTxt from cTrigTxt, so restoring cTrigTxt here
            // restarts the second try from the original left side.
            cTrigTxt = new TrigPolyStr(oldctrigtxt);
            ret.merge(simpConvertSimpNoSub());
            if (ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
                cTrigTxt = new TrigPolyStr(ret.last);
            }
            if (cTrigTxt.numberOfTerms == 1)
            {
                ret.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeDenominator());
                if (ret.last != "")
                {
                    cTrigTxt = new TrigPolyStr(ret.last);
                }
                ret.merge(new TrigPolyOper(cTrigTxt.str, probInfo, true, false, false, false, false, false).simplify());
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            if (!checkIfDone(interTrigTxt.str))
            {
                cTrigTxt = new TrigPolyStr(oldctrigtxt);
                cTrigEqTxt = new EquationStr(oldctrigeqtxt);
            }
            return ret;
        }

        /// <summary>
        /// Runs simplifyThenConvertThenSimplify. For a single-term result it then rationalizes the
        /// denominator, multiplies out and simplifies with two options set, keeping cTrigTxt and
        /// interTrigTxt equal to the last step after each stage. Both fields are restored when the
        /// final working expression does not match.
        /// </summary>
        public StepHolder convertSimpRationalizeDouble()
        {
            StepHolder ret = new StepHolder();
            string oldctrigtxt = null;
            string oldctrigeqtxt = null;
            oldctrigtxt = cTrigTxt.str;
            oldctrigeqtxt = cTrigEqTxt.str;
            ret.merge(simplifyThenConvertThenSimplify());
            if (ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
                cTrigTxt = new TrigPolyStr(ret.last);
            }
            // Rationalizing applies only to a single term, so a multi-term result goes straight to
            // the final check.
            if (cTrigTxt.numberOfTerms == 1)
            {
                ret.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeDenominator());
                if (ret.last != "")
                {
                    cTrigTxt = new TrigPolyStr(ret.last);
                    interTrigTxt = new TrigPolyStr(ret.last);
                }
                ret.merge(multiplyOutExpr());
                if (ret.last != "")
                {
                    cTrigTxt = new TrigPolyStr(ret.last);
                    interTrigTxt = new TrigPolyStr(ret.last);
                }
                ret.merge(new TrigPolyOper(interTrigTxt.str, probInfo, true, false, true, false, false, false).simplify());
                if (ret.last != "")
                {
                    cTrigTxt = new TrigPolyStr(ret.last);
                    interTrigTxt = new TrigPolyStr(ret.last);
                }
            }
            if (!checkIfDone(interTrigTxt.str))
            {
                cTrigTxt = new TrigPolyStr(oldctrigtxt);
                cTrigEqTxt = new EquationStr(oldctrigeqtxt);
            }
            return ret;
        }

        /// <summary>
        /// Multiplies out the single term of interTrigTxt, with subexpressions swapped for
        /// replacement names and then written back; both MultiplyOutExpr options are false. For
        /// more than one term it returns an empty StepHolder. interTrigTxt is not updated, so
        /// callers refresh it from the last step when they need to.
        /// </summary>
        public StepHolder multiplyOutExprNumAndDen()
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = new StepHolder();
            StepReplacer outEx = new StepReplacer(false, true, "", false, false);
            string replStr = null;
            if (interTrigTxt.numberOfTerms == 1)
            {
                replStr = outEx.replaceOutExpr(interTrigTxt);
                perRet.merge(new CompoundExprOper(replStr, probInfo).MultiplyOutExpr(false, false));
                foreach (string keyVar in outEx.used)
                {
                    perRet.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                }
                ret.merge(perRet);
            }
            return ret;
        }

        /// <summary>
        /// Same as multiplyOutExprNumAndDen except that the first MultiplyOutExpr option is true.
        /// </summary>
        public StepHolder multiplyOutExpr()
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = new StepHolder();
            StepReplacer outEx = new StepReplacer(false, true, "", false, false);
            string replStr = null;
            if (interTrigTxt.numberOfTerms == 1)
            {
                replStr = outEx.replaceOutExpr(interTrigTxt);
                perRet.merge(new CompoundExprOper(replStr, probInfo).MultiplyOutExpr(true, false));
                foreach (string keyVar in outEx.used)
                {
                    perRet.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                }
                ret.merge(perRet);
            }
            return ret;
        }

        /// <summary>
        /// Restarts from the left side. It converts to sin and cos, then simplifies with
        /// subexpressions swapped for replacement names. When dontFactorExpr is set and the result
        /// changed, two more TrigPolyOper passes follow. It then cleans up each term and, if the
        /// target is still not reached, divides each part of the last result.
        /// </summary>
        public StepHolder simplify(bool dontFactorExpr)
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = new StepHolder();
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            ret.merge(convertToSinCos());
            StepReplacer outEx = new StepReplacer(false, true, "", false, false);
            // The replacement works on interTrigTxt as it stands after the sin/cos conversion
            // above.
            string replStr = outEx.replaceOutExpr(interTrigTxt);
            perRet.merge(new PolyOper(replStr, probInfo, false, false, false, false, false, false, dontFactorExpr, false,
                                      true, false, false, false, false).simplify(false));
            foreach (string keyVar in outEx.used)
            {
                perRet.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
            }

            ret.merge(perRet);
            // Only this branch refreshes interTrigTxt from the PolyOper result. Without it,
            // minimize below reads the expression as it was after the sin/cos conversion.
            if (dontFactorExpr && ret.last != cTrigTxt.str)
            {
                ret.merge(new TrigPolyOper(ret.last, probInfo, false, false, false, false, false, false).simplify());
                interTrigTxt = new TrigPolyStr(ret.last);
                ret.merge(
                    new TrigPolyOper(ret.last, probInfo, false, false, true, false, false, false).simplify());
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            ret.merge(minimize());
            if (!checkIfDone(ret.last))
            {
                // divideEach gets the last step text explicitly, so it does not fall back to
                // cTrigTxt.
                ret.merge(divideEach(ret.last));
            }
            return ret;
        }

        /// <summary>
        /// Acts only on a single-term expression that has a fraction: ins, or the left side when
        /// ins is empty. It applies divideExpr to that term, converts to sin and cos and cleans up.
        /// If that does not reach the target, it simplifies again from the sin/cos form saved
        /// before the cleanup and cleans up once more. A last cleanup runs whenever no earlier
        /// check succeeded, and steps from every try are kept.
        /// </summary>
        private StepHolder divideEach(string ins)
        {
            StepHolder ret = new StepHolder();
            string replStr = null;
            StepReplacer outEx = new StepReplacer(false, true, "", false, false);
            TrigPolyStr myPS = null;
            // The parameterless overload passes an empty string, which selects cTrigTxt.
            if (ins != "")
                myPS = new TrigPolyStr(ins);
            else
                myPS = new TrigPolyStr(cTrigTxt.str);
            if (myPS.numberOfTerms == 1 && myPS.hasFraction)
            {
                replStr = outEx.replaceOutExpr(new CompoundPolyStr(myPS.str));
                ret.merge(new CompoundPolyOper(replStr, probInfo).divideExpr(false));
                foreach (string keyVar in outEx.used)
                {
                    ret.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                }
                if (ret.last != "")
                {
                    interTrigTxt = new TrigPolyStr(ret.last);
                }
                ret.merge(new TrigPolyOper(interTrigTxt.str, probInfo).convertToSinCos());
                if (ret.last != "")
                {
                    interTrigTxt = new TrigPolyStr(ret.last);
                    // holdVar keeps the sin/cos form, so the second try restarts from it rather
                    // than from the cleaned-up form.
                    string holdVar = ret.last;
                    ret.merge(minimize());
                    if (checkIfDone(ret.last))
                    {
                        return ret;
                    }
                    replStr = outEx.replaceOutExpr(new CompoundPolyStr(holdVar));
                    ret.merge(new PolyOper(replStr, probInfo, false, false, false, false, true, false, false, false, true,
                                           false, false, false, false).simplify(false));
                    foreach (string keyVar in outEx.used)
                    {
                        ret.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                    }
                    if (ret.last != "")
                    {
                        interTrigTxt = new TrigPolyStr(ret.last);
                    }
                    ret.merge(minimize());
                    if (checkIfDone(ret.last))
                    {
                        return ret;
                    }
                }
                ret.merge(minimize());
            }
            return ret;
        }

        private StepHolder divideEach()
        {
            return divideEach("");
        }

        /// <summary>
        /// Converts the terms of a fraction such as (a+b)/(c+d) to tan and cot, one term at a time.
        /// It acts only on a single-term working expression whose numerator and denominator are
        /// each one factor with no trig factor, and it walks the terms inside each factor's
        /// parentheses. Each step is framed by startPoly and endPoly so it shows the whole
        /// fraction, with the terms converted so far in front and the terms still to do after.
        /// </summary>
        private StepHolder convertToTanCot()
        {
            StepHolder ret = new StepHolder();
            StepHolder to1 = new StepHolder();
            string start = "";
            StepHolder to2 = new StepHolder();
            if (interTrigTxt.numberOfTerms == 1)
            {
                TrigExprStr sb = new TrigExprStr(interTrigTxt.getExpr(0).str);
                if (!sb.numerator.hasTrigFactor() && !sb.denominator.hasTrigFactor()
                    && sb.numerator.FactorCount == 1 && sb.denominator.FactorCount == 1)
                {
                    // These frames are set before the numerator's steps are merged, so those steps
                    // appear inside ( ... )/denominator.
                    ret.startPoly = "(";
                    ret.endPoly = ")/" + sb.denominator.str;
                    foreach (ExprStr expr in sb.numerator.getFactor(0).insideParen.getExprAll())
                    {
                        // endPoly is the rest of the numerator after this term and startPoly holds
                        // the terms already converted, so converting A in (A+B) shows the
                        // converted A followed by B.
                        to1.endPoly = sb.numerator.getFactor(0).insideParen.getRemainingExpr(expr);
                        to1.startPoly = start;
                        to2 = new TrigExprOper(expr.str, probInfo).ConvertToTanCot();
                        to1.merge(to2);
                        if (to2.last != "")
                        {
                            // A term that gives no conversion is carried over as written, so start
                            // always holds the whole processed part of the numerator.
                            start += to2.last;
                        }
                        else
                        {
                            start += expr.str;
                        }
                    }
                    ret.merge(to1);
                    // The numerator pass's final text is parsed again, so the denominator pass is
                    // framed with the converted numerator in front.
                    sb = new TrigExprStr(ret.last);
                    ret.startPoly = sb.numerator.str + "/(";
                    ret.endPoly = ")";
                    start = "";
                    to1 = new StepHolder();
                    foreach (ExprStr expr in sb.denominator.getFactor(0).insideParen.getExprAll())
                    {
                        to1.endPoly = sb.denominator.getFactor(0).insideParen.getRemainingExpr(expr);
                        to1.startPoly = start;
                        to2 = new TrigExprOper(expr.str, probInfo).ConvertToTanCot();
                        to1.merge(to2);
                        if (to2.last != "")
                        {
                            start += to2.last;
                        }
                        else
                        {
                            start += expr.str;
                        }
                    }
                    ret.merge(to1);
                }
            }
            return ret;
        }

        /// <summary>
        /// Converts the working expression to sin and cos and makes the result the new working
        /// expression when there is one.
        /// </summary>
        private StepHolder convertToSinCos()
        {
            StepHolder ret = new StepHolder();
            ret.merge(new TrigPolyOper(interTrigTxt.str, probInfo).convertToSinCos());
            if (ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            return ret;
        }

        /// <summary>
        /// Simplifies the left side with one TrigPolyOper option set, then substitutes Pythagorean
        /// forms into that result. cTrigTxt is set first because subInPyth starts from cTrigTxt.
        /// The steps are returned only when the end result matches the target; otherwise cTrigTxt
        /// is restored and an empty StepHolder comes back.
        /// </summary>
        private StepHolder simplifySubInPhy()
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = new StepHolder();
            string backup = null;
            backup = cTrigTxt.str;
            perRet.merge(new TrigPolyOper(cTrigTxt.str, probInfo, false, true, false, false, false, false).simplify());
            if (perRet.last != "")
            {
                cTrigTxt = new TrigPolyStr(perRet.last);
                perRet.merge(subInPyth());
                if (checkIfDone(perRet.last))
                {
                    ret.merge(perRet);
                }
                else
                {
                    cTrigTxt = new TrigPolyStr(backup);
                }
            }
            return ret;
        }

        /// <summary>
        /// Applies sum and difference rewriting to the left side, then runs rationalizeNumDen on
        /// that result; rationalizeNumDen reads cTrigTxt, so the result is put into cTrigTxt first.
        /// The steps are kept only on a match; otherwise cTrigTxt is restored and nothing is
        /// returned.
        /// </summary>
        private StepHolder sumDiffThenSimplifyorRationalize()
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = new StepHolder();
            perRet.merge(new TrigPolyOper(cTrigTxt.str, probInfo, false, false, false, false, false, false).sumDiff());
            if (perRet.last != "")
            {
                string backup = cTrigTxt.str;
                cTrigTxt = new TrigPolyStr(perRet.last);
                perRet.merge(rationalizeNumDen(false));
                if (checkIfDone(perRet.last))
                {
                    ret.merge(perRet);
                }
                else
                {
                    cTrigTxt = new TrigPolyStr(backup);
                }
            }
            return ret;
        }

        /// <summary>
        /// For a left side that is one fraction of single factors with non-compound insides,
        /// divides every term of the numerator and denominator by each replaced-out subexpression
        /// in turn. For each divisor it records the division, cancels in the numerator and the
        /// denominator separately, writes the subexpressions back and converts to tan and cot. The
        /// first divisor that reaches the target returns its steps. perRet keeps growing across
        /// divisors, and an empty StepHolder is returned when none succeeds.
        /// </summary>
        private StepHolder divideEachByOneTerm()
        {
            StepHolder ret = new StepHolder();
            TrigExprStr sb = null;
            PolyStr num = null;
            PolyStr den = null;
            StepReplacer outEx = new StepReplacer(false, true, "", false, false);
            string holder = null;
            StepHolder perRet = new StepHolder();
            string inst = null;
            string inst1 = null;
            if (new PolyStr(cTrigTxt.str).numberOfTerms == 1)
            {
                sb = new TrigExprStr(cTrigTxt.str);
                if (sb.numerator.FactorCount == 1 && sb.denominator.FactorCount == 1)
                {
                    string xin = outEx.replaceOutExpr(new CompoundExprStr(sb.str));
                    // num and den are the insides of the numerator's and denominator's only
                    // factor, taken from the text after replacement.
                    num = new CompoundExprStr(xin).numerator.getFactor(0).insideParen;
                    den = new CompoundExprStr(xin).denominator.getFactor(0).insideParen;
                    // Both insides must be non-compound; otherwise no steps come back.
                    if (!num.IsCompound && !den.IsCompound)
                    {
                        // The candidate divisors are exactly the names that replaceOutExpr
                        // recorded in outEx.used.
                        foreach (string keyVar in outEx.used)
                        {
                            inst = "";
                            inst1 = "";
                            holder = "(";
                            foreach (ExprStr expr in num.getExprAll())
                            {
                                // Terms are joined with no separator, each followed by /divisor.
                                // With terms written +A and -B and divisor k, the numerator
                                // becomes (+A/k-B/k).
                                holder = holder + expr.str + "/" + keyVar;
                                inst = inst + expr.str + "/" + keyVar;
                            }
                            holder += ")/(";
                            foreach (ExprStr expr in den.getExprAll())
                            {
                                holder = holder + expr.str + "/" + keyVar;
                                inst1 = inst1 + expr.str + "/" + keyVar;
                            }
                            holder += ")";
                            perRet.add(holder, "Divide each term in the expression by #" + keyVar + "#.", "", "",
                                    false, false, false, false);
                            CompoundExprStr sb2 = new CompoundExprStr(holder);
                            // The frame places the numerator's cancellation inside the full
                            // fraction, with ( before it and )/denominator after it.
                            perRet.endPoly = ")/" + sb2.denominator.str;
                            perRet.startPoly = "(";
                            StepHolder cancelOut1 =
                                new SimplePolyOper(inst, probInfo, false, false, true, false, false, false, false,
                                                   false, false, false, false, false).simplify();
                            perRet.merge(cancelOut1);
                            perRet.startPoly = "(" + cancelOut1.last + ")/(";
                            perRet.endPoly = ")";
                            StepHolder cancelOut2 =
                                new SimplePolyOper(inst1, probInfo, false, false, true, false, false, false, false,
                                                   false, false, false, false, false).simplify();
                            perRet.merge(cancelOut2);
                            // All replacement names, not only the divisor, are written back before
                            // the tan/cot conversion reads interTrigTxt.
                            foreach (string keyVar1 in outEx.used)
                            {
                                perRet.replaceVarWithValue(keyVar1, outEx.get_val(keyVar1));
                            }
                            interTrigTxt = new TrigPolyStr(perRet.last);
                            perRet.startPoly = "";
                            perRet.endPoly = "";
                            perRet.merge(convertToTanCot());
                            if (checkIfDone(perRet.last))
                            {
                                return perRet;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Factors the working expression and checks the result. If it does not yet match, it
        /// simplifies with two options set and, failing that, hands result=right side to a nested
        /// verifier with recursion off, whose steps replace everything gathered so far. For a
        /// multi-term left side it then converts to sin and cos and recurses on that form. starting
        /// is the text the current level began from. An empty StepHolder is returned when nothing
        /// matches.
        /// </summary>
        private StepHolder factorVerify(string starting)
        {
            StepHolder ret = new StepHolder();
            ret = factor();
            // This branch runs only when factoring changed the text compared with the left side.
            if (ret.last != "" && cTrigTxt.str != ret.last)
            {
                if (checkIfDone(ret.last))
                {
                    return ret;
                }
                ret.merge(new PolyOper(ret.last, probInfo, false, false, false, false, false, false, false, false, true,
                                       true, false, false, false).simplify(false));
                if (!checkIfDone(ret.last))
                {
                    // The nested verifier gets this verifier's probInfo and inputFormat, so its
                    // template lookup uses the same key as the outer call.
                    ret = new TrigVerifier(ret.last + "=" + cTrigEqTxt.RightSide.str, probInfo, true).verify(inputFormat);
                    if (checkIfDone(ret.last))
                    {
                        return ret;
                    }
                }
                else
                {
                    return ret;
                }
            }
            if (cTrigTxt.numberOfTerms > 1)
            {
                interTrigTxt = new TrigPolyStr(cTrigTxt.str);
                ret = convertToSinCos();
                // The test against starting ends the recursion. On the nested call interTrigTxt is
                // reset to the same left side, the conversion yields the same text, and that text
                // equals the argument passed down, so the branch is skipped.
                if (ret.last != cTrigTxt.str && ret.last != "" && ret.last != starting)
                {
                    interTrigTxt = new TrigPolyStr(ret.last);
                    ret.merge(factorVerify(ret.last));
                    if (checkIfDone(ret.last))
                    {
                        return ret;
                    }
                }
            }
            return new StepHolder();
        }

        /// <summary>
        /// Factors the left side, converts to sin and cos and factors again, then simplifies with
        /// subexpressions swapped for replacement names and written back. A factoring result
        /// replaces interTrigTxt only when it is non-empty and differs from the left side.
        /// </summary>
        private StepHolder factorSubFactor()
        {
            StepHolder ret = new StepHolder();
            StepReplacer sr = new StepReplacer(false, false, "", false, false);
            StepHolder sh = new StepHolder();
            string repEr = null;
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            sh.merge(new PolyOper(interTrigTxt.str, probInfo).factor(false));
            if (sh.last != cTrigTxt.str && sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }
            sh.merge(convertToSinCos());
            sh.merge(new PolyOper(sh.last, probInfo).factor(false));
            if (sh.last != cTrigTxt.str && sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }
            repEr = sr.replaceOutExpr(interTrigTxt);
            CompoundFactorStr cfs = new CompoundFactorStr(repEr);
            sh.merge(new CompoundExprOper(repEr, probInfo, false, false, true, false, false, false, false, false, false,
                                          false, false, "").simplify());

            foreach (string vars in sr.used)
            {
                sh.replaceVarWithValue(vars, sr.get_val(vars));
            }
            return sh;
        }

        /// <summary>
        /// Decides whether inPoly has reached the target. If inPoly is itself an equation with =
        /// after its first character, the answer is whether its two sides are equivalent. Otherwise
        /// the equation's right side and inPoly are each simplified, with subexpressions replaced
        /// out and written back, and combined into one equation. They count as equal only when its
        /// sides have the same number of terms and either the two texts match after
        /// replaceFrontPlus or both sides simplify to identical text.
        /// </summary>
        private bool checkIfDone(string inPoly)
        {
            TrigPolyStr myIn = null;
            TrigPolyStr other = null;
            StepHolder sh = null;
            string toSimp = null;
            StepReplacer outEx = new StepReplacer(false, true, "", false, false);
            // The <X> and <x> markers are removed and <E> and <e> become ^ before the text is
            // parsed.
            inPoly = inPoly.Replace("<X>", "").Replace("<x>", "").Replace("<E>", "^").Replace("<e>", "^");
            // An = in the first position is not counted, so such text takes the expression branch.
            // An equation whose sides are not equivalent falls through to false.
            if (inPoly.IndexOf("=") > 0)
            {
                EquationStr eqSt = new EquationStr(inPoly);
                if (eqSt.LeftSide.get_isEquivalentTo(eqSt.RightSide))
                {
                    return true;
                }
            }
            else
            {
                // The right side is simplified again on every call: by SimplePolyOper when the
                // replaced form is not compound, otherwise by simplifying inside the compound
                // expression.
                toSimp = outEx.replaceOutExpr(new CompoundPolyStr(cTrigEqTxt.RightSide.str));
                if (!new PolyStr(toSimp).IsCompound)
                {
                    sh = new SimplePolyOper(toSimp, probInfo, false, false, false, false, false, true, false, false, false,
                                            false, false, false).simplify();
                }
                else
                {
                    sh = new CompoundExprOper(toSimp, probInfo, false, false, false, false, true, false, false, false,
                                              false, false, false, "").simplifyInside(true);
                }
                foreach (string keyVar in outEx.used)
                {
                    sh.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                }
                if (sh.last != "")
                {
                    other = new TrigPolyStr(sh.last);
                }
                else
                {
                    // This fallback tests cTrigTxt.parenDepth, which belongs to the left side, not
                    // the right side.
                    if (cTrigTxt.parenDepth > 0)
                    {
                        sh = new PolyOper(toSimp, probInfo, false, false, false, false, true, false, false, false, true,
                                          false, false, false, false).simplify(false);
                        if (sh.last != "")
                        {
                            other = new TrigPolyStr(sh.last);
                        }
                        else
                        {
                            other = new TrigPolyStr(cTrigEqTxt.RightSide.str);
                        }
                    }
                    else
                    {
                        other = new TrigPolyStr(cTrigEqTxt.RightSide.str);
                    }
                }
                // inPoly goes through the same simplification as the right side, so both are
                // compared in the form those simplifiers produce.
                toSimp = outEx.replaceOutExpr(new CompoundPolyStr(inPoly));
                if (!new PolyStr(toSimp).IsCompound)
                {
                    sh = new SimplePolyOper(toSimp, probInfo, false, false, false, false, false, true, false, false, false,
                                            false, false, false).simplify();
                }
                else
                {
                    sh = new CompoundExprOper(toSimp, probInfo, false, false, false, false, true, false, false, false,
                                              false, false, false, "").simplifyInside(true);
                }
                foreach (string keyVar in outEx.used)
                {
                    sh.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                }
                if (sh.last != "")
                {
                    myIn = new TrigPolyStr(sh.last);
                }
                else
                {
                    myIn = new TrigPolyStr(inPoly);
                }

                StepReplacer outEq = new StepReplacer();
                // The equation is built target first. replaceOutEq swaps subexpressions out of
                // both sides before the term counts are compared.
                toSimp = outEq.replaceOutEq(new EquationStr(other.str + "=" + myIn.str));
                EquationStr eqSt1 = new EquationStr(toSimp);
                toSimp = eqSt1.LeftSide.str + eqSt1.Equal + eqSt1.RightSide.str;
                if (eqSt1.LeftSide.numberOfTerms == eqSt1.RightSide.numberOfTerms)
                {
                    StepHolder sh2 = new PolyOper(eqSt1.LeftSide.str, probInfo).simplify(false);
                    if (sh2.last != "")
                        toSimp = sh2.last;
                    else
                        toSimp = eqSt1.LeftSide.str;
                    toSimp += eqSt1.Equal;
                    StepHolder sh3 = new PolyOper(eqSt1.RightSide.str, probInfo).simplify(false);
                    if (sh3.last != "")
                        toSimp += sh3.last;
                    else
                        toSimp += eqSt1.RightSide.str;
                    eqSt1 = new EquationStr(toSimp);
                    // This comparison uses other and myIn as built above, not the replaced and
                    // simplified sides. The eqSt1 sides are consulted only when it fails.
                    if (other.replaceFrontPlus() == myIn.replaceFrontPlus())
                    {
                        return true;
                    }
                    else
                    {
                        if (eqSt1.LeftSide.str == eqSt1.RightSide.str)
                            return true;
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the Pythagorean check to the working expression and keeps the result when it is
        /// non-empty and differs from the left side.
        /// </summary>
        private StepHolder checkForPhythIden()
        {
            StepHolder ret = new StepHolder();
            string backup = interTrigTxt.str;
            ret.merge(new TrigPolyOper(interTrigTxt.str, probInfo, false, false, false, false, false, false).checkForPhythag());
            if (ret.last != cTrigTxt.str && ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            return ret;
        }

        /// <summary>
        /// Like genericSubAndSimplify without the follow-up passes. The StepReplacer here has its
        /// second option false and noTrigSubVars set before replacing.
        /// </summary>
        public StepHolder newSimplify(bool dontFactor, bool nosincos)
        {
            StepHolder ret = new StepHolder();
            StepReplacer subBySubs = new StepReplacer(false, false, "", false, false);
            StepHolder perRet = new StepHolder();
            subBySubs.noTrigSubVars = true;
            string replStr = null;
            replStr = subBySubs.replaceOutExpr(interTrigTxt);
            perRet.merge(new PolyOper(replStr, probInfo, false, false, false, false, false, false, dontFactor, false, false,
                                      false, false, nosincos, false).simplify(false));
            foreach (string keyVar in subBySubs.used)
            {
                perRet.replaceVarWithValue(keyVar, subBySubs.get_val(keyVar));
            }
            ret.merge(perRet);
            if (ret.last != cTrigTxt.str && ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            return ret;
        }

        public StepHolder newSimplify(bool dontFactor)
        {
            return newSimplify(dontFactor, false);
        }

        /// <summary>
        /// Substitutes Pythagorean forms term by term. Pass i asks subInPythag for term i of
        /// interTrigTxt, simplifies the result with subexpressions replaced out, cleans up, and
        /// returns as soon as the target is reached. ins gives the starting text, or the left side
        /// when ins is empty. The number of passes comes from cTrigTxt, not from ins, so a
        /// three-term left side gives passes 0, 1 and 2.
        /// </summary>
        private StepHolder subInPyth(string ins)
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = new StepHolder();
            StepReplacer stepSubs = new StepReplacer(false, true, "", false, false);
            if (ins == "")
            {
                interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            }
            else
            {
                interTrigTxt = new TrigPolyStr(ins);
            }
            for (int i = 0; i <= cTrigTxt.numberOfTerms - 1; i++)
            {
                // ret is cleared on each pass while interTrigTxt keeps the earlier passes'
                // changes, so the returned steps cover only the final pass.
                ret = new StepHolder();
                perRet = new TrigPolyOper(interTrigTxt.str, probInfo, false, false, false, false, false, false).subInPythag(i.ToString());
                if (perRet.last != "")
                {
                    ret.merge(perRet);
                    perRet = new PolyOper(stepSubs.replaceOutExpr(new PolyStr(perRet.last)), probInfo).simplify(false);
                    if (perRet.last != "")
                    {
                        foreach (string keyVar in stepSubs.used)
                        {
                            perRet.replaceVarWithValue(keyVar, stepSubs.get_val(keyVar));
                        }
                        ret.merge(perRet);
                        interTrigTxt = new TrigPolyStr(perRet.last);
                    }
                    ret.merge(minimize());
                    if (checkIfDone(ret.last))
                    {
                        return ret;
                    }
                }
            }
            return ret;
        }

        private StepHolder subInPyth()
        {
            return subInPyth("");
        }

        /// <summary>
        /// Acts on a single-term left side with a fraction. It rationalizes the numerator and
        /// applies a Pythagorean check; if that does not match, it divides each part and cleans up.
        /// With numOnly false and still no match, the numerator steps are discarded and the
        /// denominator route is tried from the left side, followed by simplification, division,
        /// cleanup and up to two factoring passes with a full cleanup between them. Any other left
        /// side returns an empty StepHolder.
        /// </summary>
        private StepHolder rationalizeNumDen(bool numOnly)
        {
            StepHolder ret = new StepHolder();
            if (cTrigTxt.numberOfTerms == 1 && cTrigTxt.hasFraction)
            {
                ret.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeNumerator());
                interTrigTxt = new TrigPolyStr(ret.last);
                ret.merge(new TrigExprOper(interTrigTxt.str, probInfo).CheckForPhythag());
                if (!checkIfDone(ret.last))
                {
                    ret.merge(divideEach(ret.last));
                    ret.merge(minimize());
                    // When numOnly is true, the numerator steps are returned even if they did not
                    // reach the target.
                    if (!checkIfDone(ret.last) && !numOnly)
                    {
                        interTrigTxt = new TrigPolyStr(cTrigTxt.str);
                        ret = new StepHolder();
                        ret.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeDenominator());
                        interTrigTxt = new TrigPolyStr(ret.last);
                        ret.merge(new TrigExprOper(interTrigTxt.str, probInfo).CheckForPhythag());
                        interTrigTxt = new TrigPolyStr(ret.last);
                        if (!checkIfDone(ret.last))
                        {
                            // trying is kept in its own holder so its result can be tested before
                            // its steps are added. When it already matches, it is merged and the
                            // method ends.
                            StepHolder trying =
                                new PolyOper(ret.last, probInfo, false, false, false, false, true, false, false, false, true,
                                             false, false, false, false).simplify(false);
                            if (!checkIfDone(trying.last))
                            {
                                ret.merge(trying);
                                interTrigTxt = new TrigPolyStr(ret.last);
                                ret.merge(divideEach(trying.last));
                                interTrigTxt = new TrigPolyStr(ret.last);
                                ret.merge(minimize());
                                interTrigTxt = new TrigPolyStr(ret.last);
                                ret.merge(factor());
                                if (!checkIfDone(ret.last))
                                {
                                    interTrigTxt = new TrigPolyStr(ret.last);
                                    ret.merge(minimizeAll());
                                    if (!checkIfDone(ret.last))
                                    {
                                        ret.merge(factor());
                                    }
                                }
                            }
                            else
                            {
                                ret.merge(trying);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Cleans up each term of the working expression in turn. Each step is framed by startPoly,
        /// the terms already processed, and endPoly, the terms still waiting, so it shows the whole
        /// expression: with terms A and B, the step for B carries the cleaned A in front. When any
        /// term changed, the last result becomes the working expression.
        /// </summary>
        private StepHolder minimize()
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = null;
            string start = "";
            foreach (TrigExprStr expr in interTrigTxt.GetExprAll())
            {
                perRet = new TrigExprOper(expr.str, probInfo).Cleanup();
                ret.startPoly = start;
                ret.endPoly = interTrigTxt.GetRemainingExpr(expr);
                if (perRet.last != "")
                {
                    ret.merge(perRet);
                    start += perRet.last;
                }
                else
                {
                    start += expr.str;
                }
            }
            if (ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            return ret;
        }

        /// <summary>
        /// Same as minimize, but each term goes through CleanupAllNoDenom.
        /// </summary>
        private StepHolder minimizeAll()
        {
            StepHolder ret = new StepHolder();
            StepHolder perRet = null;
            string start = "";
            foreach (TrigExprStr expr in interTrigTxt.GetExprAll())
            {
                perRet = new TrigExprOper(expr.str, probInfo).CleanupAllNoDenom();
                ret.startPoly = start;
                ret.endPoly = interTrigTxt.GetRemainingExpr(expr);
                if (perRet.last != "")
                {
                    ret.merge(perRet);
                    start += perRet.last;
                }
                else
                {
                    start += expr.str;
                }
            }
            if (ret.last != "")
            {
                interTrigTxt = new TrigPolyStr(ret.last);
            }
            return ret;
        }

        /// <summary>
        /// Factors the working expression after replacing out its subexpressions. A non-compound
        /// result goes to SimplePolyOper.factor; a compound single term goes to FactorAndReduce,
        /// and the originals are written back. Cleanup, compound factoring and a Pythagorean check
        /// on the working expression follow.
        /// </summary>
        private StepHolder factor()
        {
            StepHolder ret = new StepHolder();
            string replaceObjs = null;
            StepReplacer outEx = new StepReplacer();
            replaceObjs = outEx.replaceOutExpr(new CompoundPolyStr(interTrigTxt.str));
            if (!new PolyStr(replaceObjs).IsCompound)
            {
                ret.merge(new SimplePolyOper(replaceObjs, probInfo, false, false, true, false, false, false, false, false,
                                             false, false, false, false).factor());
                foreach (string keyVar in outEx.used)
                {
                    ret.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                }
                if (ret.last != "")
                {
                    interTrigTxt = new TrigPolyStr(ret.last);
                }
            }
            else
            {
                // A compound form with more than one term is not factored here; only the cleanup
                // and later passes apply to it.
                if (interTrigTxt.numberOfTerms == 1)
                {
                    ret.merge(new TrigExprOper(replaceObjs, probInfo).FactorAndReduce());
                    foreach (string keyVar in outEx.used)
                    {
                        ret.replaceVarWithValue(keyVar, outEx.get_val(keyVar));
                    }
                    interTrigTxt = new TrigPolyStr(ret.last);
                }
            }
            ret.merge(minimize());
            ret.merge(new CompoundFactorOper(interTrigTxt.str, probInfo).factor());
            ret.merge(checkForPhythIden());
            // If the right side uses sin or cos but the result has neither, the result is
            // converted back to sin/cos and simplified so the two can be compared. basicSimplify
            // works from cTrigTxt, so cTrigTxt holds this result during the call.
            if (!interTrigTxt.hasSin && !interTrigTxt.hasCos && (cTrigEqTxt.RightSide.hasSin || cTrigEqTxt.RightSide.hasCos))
            {
                ret.merge(convertToSinCos());
                string oldLeft = cTrigTxt.str;
                cTrigTxt = new TrigPolyStr(interTrigTxt.str);
                ret.merge(basicSimplify());
                cTrigTxt = new TrigPolyStr(oldLeft);
            }
            return ret;
        }
    }
}
