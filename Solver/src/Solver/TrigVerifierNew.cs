/*
 * Tries to prove a trigonometric identity by rewriting the left side of an equation, step by step,
 * until it matches the right side. verify runs a fixed series of strategies, each returning a
 * StepHolder of steps, and returns the first one whose final text checkIfDone accepts against the
 * right side. The strategies share three fields: cTrigEqTxt is the whole equation, cTrigTxt is the
 * left side being worked on, and interTrigTxt is scratch text that helper steps read and then
 * overwrite with their result. Many strategies save cTrigTxt and cTrigEqTxt first and restore them
 * on failure, so the next strategy starts from the original left side. Most operator calls first
 * swap subexpressions for placeholder variables through a StepReplacer, then put the values back
 * into every recorded step.
 */
using System;
using Solver.Core;
using System.Collections;
using System.Text.RegularExpressions;
using Solver.Input;
using Solver.Trigonometry;
using Solver.Equations;

namespace Solver
{
    class TrigVerifierNew
    {
        EquationStr cTrigEqTxt; //entire equation
        TrigPolyStr cTrigTxt; //left side of equation
        /// <summary>
        /// Most helpers read this as their input and replace it with their last non-empty result,
        /// so the order of helper calls decides what the next helper works on.
        /// </summary>
        TrigPolyStr interTrigTxt; //used for intermediate simplification. contains <X^2> formatting.
      
        Hashtable trigTemplates = new Hashtable();
        /// <summary>
        /// When true, verify skips its final attempt with the sides swapped. Every instance this
        /// class creates for itself passes true.
        /// </summary>
        readonly bool _noRecursive;
        /// <summary>
        /// Passed to every operator this class creates; convertThenSimplifyThenFactorDiff sets two
        /// flags on it before it converts.
        /// </summary>
        readonly ProblemInfo probInfo;

        /// <summary>
        /// Parses ins as an equation; its left side becomes both the working text cTrigTxt and the
        /// first scratch text interTrigTxt.
        /// </summary>
        TrigVerifierNew(string ins, ProblemInfo pInfo, bool noRecursive)
        {
            cTrigEqTxt = new EquationStr(ins);
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            _noRecursive = noRecursive;
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            probInfo = pInfo;
        }

        #region Templates
        /// <summary>
        /// Gives variables standard names: the n-th entry of varList, counting from 0, maps to the
        /// character n places after 'x'. Example: with varList [a, b], the pattern becomes
        /// "sin|cos|tan|cot|csc|sec|a|b", so "a+sin(b)" becomes "x+sin(y)".
        /// </summary>
        EquationStr changeToStandardVars(EquationStr eq)
        {
            int count = 0;
            string newStr = eq.str;
            string newVar = null;
            Hashtable newNames = new Hashtable();
            string pattern = "sin|cos|tan|cot|csc|sec";
            foreach (string v in eq.varList())
            {
                // count rises for every entry, repeats included, so a repeated name in varList
                // uses up a letter without being given one.
                newVar = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("x")) + count));
                // All names are renamed in one pass, and function names are matched first so
                // their letters are left as they are.
                if (!newNames.ContainsKey(v))
                {
                    newNames.Add(v, newVar);
                    // Names are escaped so that regex characters in a variable name are matched
                    // literally.
                    pattern += "|" + Regex.Escape(v);
                }
                count++;
            }
            newStr = Regex.Replace(newStr, pattern,
                                   m => newNames.ContainsKey(m.Value) ? (string)newNames[m.Value] : m.Value);
            return new EquationStr(newStr);
        }

        /// <summary>
        /// Builds a normalized equation string. Extra parentheses are stripped from each side, the
        /// variables are renamed by changeToStandardVars, and the StepReplacer then substitutes out
        /// subexpressions.
        /// </summary>
        string createTemplate(string s)
        {
            StepReplacer subVars = new StepReplacer(false, true);
            subVars.noTrigSubVars = true;
            EquationStr eqS = new EquationStr(s);
            string newLeft = new PolyOper(eqS.LeftSide.str, probInfo).removeExtraParen().last;
            string newRight = new PolyOper(eqS.RightSide.str, probInfo).removeExtraParen().last;
            // An empty last means removeExtraParen recorded no step, so the side's original text
            // is kept; the same holds for the right side below.
            if (newLeft != "")
            {
                s = newLeft;
            }
            else
            {
                s = eqS.LeftSide.str;
            }
            s += "=";
            if (newRight != "")
            {
                s += newRight;
            }
            else
            {
                s += eqS.RightSide.str;
            }
            eqS = new EquationStr(s);
            return subVars.replaceOutEq(changeToStandardVars(eqS));
        }

        /// <summary>
        /// Builds a template from the current left side and returns a new, empty StepHolder.
        /// </summary>
        StepHolder checkTemplates()
        {
            StepHolder sh = new StepHolder();
            string mainTemplate = createTemplate(cTrigTxt.str);
            return sh;
        }
#endregion

        /// <summary>
        /// Runs each strategy in turn and returns the first StepHolder whose last text checkIfDone
        /// accepts. A strategy that fails may still return steps, but they are dropped when the
        /// next strategy's result replaces tempSh. If every strategy fails, the result is empty
        /// unless the swapped-sides attempt below succeeds.
        /// </summary>
        StepHolder verify()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = null;

            tempSh = checkTemplates();

            // This strategy runs here and again later; the later run starts from whatever cTrigTxt
            // holds after the strategies in between.
            tempSh = simplifyRationalizeDenSimplify();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = basicSimplify();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            // The choice depends on the left side as it stands after the strategies above. Those
            // strategies restore cTrigTxt when they fail.
            if (cTrigTxt.hasFraction)
            {
                tempSh = rationalizeNumDen();
                if (checkIfDone(tempSh.last))
                {
                    return tempSh;
                }
            }
            else
            {
                tempSh = simplifySubInPhy();
                if (checkIfDone(tempSh.last))
                {
                    return tempSh;
                }
            }

            tempSh = simplifyThenConvertThenSimplify();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = simplifyThenConvertThenSimplifyEachSide();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = sumDiffThenSimplifyorRationalize();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = simplifyRationalizeDenSimplify();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = convertSimpRationalizeDouble();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = divideEach();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = divideEachByOneTerm();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            tempSh = subInPyth();
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            // factorVerify starts by factoring interTrigTxt, so it works on whatever subInPyth
            // left there.
            tempSh = factorVerify(cTrigTxt.str);
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }

            if (!_noRecursive)
            {
                // Proves the identity from the other direction: the right side becomes the
                // expression to rewrite. The new instance gets noRecursive true, so it does not
                // swap the sides back.
                sh.merge(new TrigVerifierNew(cTrigEqTxt.RightSide.str + "=" + cTrigEqTxt.LeftSide.str, probInfo, true).verify());
            }

            return sh;
        }

        /// <summary>
        /// Swaps the equation's sides in all three fields and does not restore them. It then
        /// simplifies, checks for a Pythagorean identity, converts to sin/cos and simplifies again.
        /// It keeps the steps only when the final text matches; otherwise it returns an empty
        /// holder.
        /// </summary>
        StepHolder subPhyConvertSimplify()
        {
            StepHolder sh = new StepHolder();
            cTrigEqTxt = new EquationStr(cTrigEqTxt.RightSide.str + "=" + cTrigEqTxt.LeftSide.str);
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            sh.merge(newSimplify(false,false));
            sh.merge(checkForPhythIden());
            sh.merge(convertToSinCos());
            sh.merge(regularSimplify());
            if (!checkIfDone(sh.last))
            {
                sh = new StepHolder();
            }
            return sh;
        }

        /// <summary>
        /// Simplifies interTrigTxt without changing it; callers must adopt the result themselves.
        /// </summary>
        StepHolder regularSimplify()
        {
            StepHolder sh = new StepHolder();
            sh.merge(new PolyOper(interTrigTxt.str, probInfo).simplify(false));
            return sh;
        }

        /// <summary>
        /// Tries two trig-simplify passes on the original left side, each with different operator
        /// flags and each followed by minimize. If neither matches, it tries simplify(false) and
        /// then simplify(true). On success it returns the steps; on failure it puts cTrigTxt back
        /// and returns an empty holder.
        /// </summary>
        StepHolder basicSimplify()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = new StepHolder();
            string polyStart = cTrigTxt.str;
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            tempSh = new TrigPolyOper(interTrigTxt.str, probInfo, false, true,false).simplify();
            interTrigTxt = new TrigPolyStr(tempSh.last);
            if (!(checkIfDone(tempSh.last)))
            {
                interTrigTxt = new TrigPolyStr(tempSh.last);
                // minimize runs only when the simplify result does not already match, so a
                // finished result is not rewritten again.
                tempSh.merge(minimize());
            }
            if (checkIfDone(tempSh.last))
            {
                sh.merge(tempSh);
                return sh;
            }
            // Starts the second pass from the original left side rather than from the first pass's
            // output.
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            tempSh = new TrigPolyOper(interTrigTxt.str, probInfo, false, false, false, false, true).simplify();
            if (checkIfDone(tempSh.last))
            {
                sh.merge(tempSh);
                return sh;
            }
            tempSh.merge(minimize());
            if (!checkIfDone(tempSh.last))
            {
                // If the last step overshot, the step before it is used. Example: with steps [A,
                // B, C], where B matches and C does not, stepCount is 3, index 1 is B, and C is
                // removed.
                if (tempSh.stepCount > 1)
                {
                    if (checkIfDone(tempSh.get_stepTextUnformat(tempSh.stepCount - 2)))
                    {
                        tempSh.removeLastStep();
                    }
                }
            }
            if (checkIfDone(tempSh.last))
            {
                sh.merge(tempSh);
                // Adopts the matching text into interTrigTxt only when there is one.
                if (sh.last != "")
                {
                    interTrigTxt = new TrigPolyStr(sh.last);
                }
                return sh;
            }
            tempSh = simplify(false);
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }
            tempSh = simplify(true);
            if (checkIfDone(tempSh.last))
            {
                return tempSh;
            }
            // Restores the left side as it was when this method was entered.
            cTrigTxt = new TrigPolyStr(polyStart);
            return sh;
        }

        /// <summary>
        /// Forwards both flags to newSimplify and returns its steps.
        /// </summary>
        StepHolder newFactor(bool dontFactor, bool nosincos)
        {
            StepHolder sh = new StepHolder();
            StepReplacer subVars = new StepReplacer(false, true);
            StepHolder tempSh = new StepHolder();
            sh.merge(newSimplify(dontFactor, nosincos));
            return sh;
        }

        StepHolder newFactor(bool dontFactor)
        {
            return newFactor(dontFactor, false);
        }

        /// <summary>
        /// The two letters of the suffix give dontFactor and then nosincos: T means true and F
        /// means false.
        /// </summary>
        StepHolder genericSubAndSimplifyTT()
        {
            return genericSubAndSimplify(true, true);
        }

        StepHolder genericSubAndSimplifyTF()
        {
            return genericSubAndSimplify(true, false);
        }

        StepHolder genericSubAndSimplifyFT()
        {
            return genericSubAndSimplify(false, true);
        }

        StepHolder genericSubAndSimplifyFF()
        {
            return genericSubAndSimplify(false, false);
        }

        /// <summary>
        /// Substitutes placeholders in interTrigTxt and simplifies with PolyOper, passing
        /// dontFactor and nosincos in their fixed argument positions. It then restores the values
        /// in every step and adopts the result. Two follow-ups may run on that result: a trig
        /// simplify, and a FactorAndReduce when factoring is allowed.
        /// </summary>
        StepHolder genericSubAndSimplify(bool dontFactor, bool nosincos)
        {
            StepHolder sh = new StepHolder();
            StepReplacer subVars = new StepReplacer(false, true);
            StepHolder tempSh = new StepHolder();
            string eqText = null;
            eqText = subVars.replaceOutExpr(interTrigTxt);

            tempSh.merge(new PolyOper(eqText, probInfo, false, false, false, false, false, false, dontFactor, false, false, false, false, nosincos).simplify(false));

            foreach (string f in subVars.used)
            {
                tempSh.replaceVarWithValue(f, subVars.get_val(f));
            }

            sh.merge(tempSh);

            // The result is adopted only when it is non-empty and differs from the left side held
            // in cTrigTxt, not from the previous scratch text.
            if (sh.last != cTrigTxt.str & sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }

            // Runs only when the right side has two terms and the current text has collapsed to
            // one term. The trig simplify then uses a different set of flags.
            if (cTrigEqTxt.RightSide.numberOfTerms == 2 & interTrigTxt.numberOfTerms == 1)
            {
                tempSh = new TrigPolyOper(interTrigTxt.str, probInfo,false,true,false,true).simplify();
                interTrigTxt = new TrigPolyStr(tempSh.last);
                sh.merge(tempSh);
            }

            // FactorAndReduce is used only on a single term, and only when the caller allows
            // factoring.
            if (!dontFactor & interTrigTxt.numberOfTerms == 1)
            {
                tempSh = new StepHolder();
                tempSh.merge(new TrigExprOper(interTrigTxt.str, probInfo).FactorAndReduce());
                foreach (string f in subVars.used)
                {
                    tempSh.replaceVarWithValue(f, subVars.get_val(f));
                }
                sh.merge(tempSh);
                if (sh.last != cTrigTxt.str & sh.last != "")
                {
                    interTrigTxt = new TrigPolyStr(sh.last);
                }
            }

            return sh;
        }

        StepHolder genericSubAndSimplify(bool dontFactor)
        {
            return genericSubAndSimplify(dontFactor, false);
        }

        /// <summary>
        /// Sets replacedDoubleAngle and insertedDoubleAngle to true and never resets them. It then
        /// converts interTrigTxt to sin/cos and simplifies.
        /// </summary>
        StepHolder convertThenSimplifyThenFactorDiff()
        {
            StepHolder sh = new StepHolder();
            probInfo.replacedDoubleAngle = true;
            probInfo.insertedDoubleAngle = true;
            sh.merge(convertToSinCos());
            sh.merge(newSimplify(false,false));
            return sh;
        }

        /// <summary>
        /// Starts again from the left side and chains these stages: simplify without factoring,
        /// convert to sin/cos, simplify without factoring, simplify with factoring, Pythagorean
        /// substitution, simplify with factoring, Pythagorean substitution, multiply out. It stops
        /// at the first matching stage. Each stage reads interTrigTxt as the stage before left it,
        /// and all steps build up in one holder.
        /// </summary>
        StepHolder simplifyThenConvertThenSimplify()
        {
            StepHolder sh = new StepHolder();
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            sh.merge(genericSubAndSimplifyTF());
            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(convertToSinCos());

            sh.merge(genericSubAndSimplifyTF());

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(genericSubAndSimplifyFF());

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            // If no step has been recorded yet, sh.last is empty and subInPyth falls back to the
            // left side.
            sh.merge(subInPyth(sh.last));

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(genericSubAndSimplifyFF());

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(subInPyth(sh.last));

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(multiplyOutExpr());

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            return sh;
        }

        /// <summary>
        /// Follows the same chain as simplifyThenConvertThenSimplify but without the Pythagorean
        /// substitutions, and it ends with minimize rather than a further check.
        /// </summary>
        StepHolder simpConvertSimpNoSub()
        {
            StepHolder sh = new StepHolder();
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            sh.merge(genericSubAndSimplifyTF());
            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(convertToSinCos());

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(genericSubAndSimplifyFF());

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(multiplyOutExpr());

            if (checkIfDone(sh.last))
            {
                return sh;
            }

            sh.merge(minimize());

            return sh;
        }

        /// <summary>
        /// Simplifies the left and right sides separately and succeeds if the simplified left
        /// matches the simplified right. If the right side gives no simplification steps, the
        /// strategy fails whatever the left side does. On failure, both fields are restored to
        /// their starting text.
        /// </summary>
        StepHolder simplifyThenConvertThenSimplifyEachSide()
        {
            StepHolder sh = new StepHolder();
            StepHolder shLeft = null;
            StepHolder shRight = null;
            string polyStart = null;
            string eqStart = null;

            polyStart = cTrigTxt.str;
            eqStart = cTrigEqTxt.str;

            shLeft = new PolyOper(cTrigTxt.str, probInfo).simplify(false);

            // cTrigTxt briefly holds the right side, so during the checkIfDone call below,
            // parenDepth is read from the right side.
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.RightSide.str);

            shRight = new PolyOper(cTrigTxt.str, probInfo).simplify(false);
            if (shRight.last != "")
            {
                // The equation's right side is replaced by its simplified form before the check,
                // so checkIfDone compares against that form.
                cTrigEqTxt = new EquationStr(cTrigEqTxt.LeftSide.str + "=" + shRight.last);
                if (checkIfDone(shLeft.last))
                {
                    // The framing text puts the unchanged right side after each left-side step,
                    // then the final left text before each right-side step, so the merged steps
                    // show the whole equation.
                    sh.endPoly = "=" + cTrigTxt.str;
                    sh.merge(shLeft);
                    sh.startPoly = shLeft.last + "=";
                    sh.endPoly = "";
                    sh.merge(shRight);
                    sh.problemComplete = true;
                    return sh;
                }
            }
            
            cTrigTxt = new TrigPolyStr(polyStart);
            cTrigEqTxt = new EquationStr(eqStart);
            return sh;
        }

        /// <summary>
        /// For a single-term left side, it first rationalizes the denominator and then runs a trig
        /// simplify. If that does not match, it restarts from the original left side with
        /// simpConvertSimpNoSub, adopts that result into both fields and, if one term remains,
        /// rationalizes and simplifies again. On success the fields are left in their rewritten
        /// state; on failure they are restored.
        /// </summary>
        StepHolder simplifyRationalizeDenSimplify()
        {
            StepHolder sh = new StepHolder();
            string polyStart = null;
            string eqStart = null;

            polyStart = cTrigTxt.str;
            eqStart = cTrigEqTxt.str;

            if (cTrigTxt.numberOfTerms == 1)
            {
                sh.merge(new TrigExprOper(polyStart, probInfo).RationalizeDenominator());

                if (sh.last != "")
                {
                    cTrigTxt = new TrigPolyStr(sh.last);
                }

                sh.merge(new TrigPolyOper(cTrigTxt.str, probInfo,true).simplify());
                interTrigTxt = new TrigPolyStr(sh.last);

                if (checkIfDone(interTrigTxt.str))
                {
                    return sh;
                }
                
            }

            // The second attempt starts from the saved left side, not from the first attempt's
            // output, while its steps are added after the first attempt's steps.
            cTrigTxt = new TrigPolyStr(polyStart);
            sh.merge(simpConvertSimpNoSub());
            if (sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
                cTrigTxt = new TrigPolyStr(sh.last);
            }

            if (cTrigTxt.numberOfTerms == 1)
            {
                sh.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeDenominator());

                if (sh.last != "")
                {
                    cTrigTxt = new TrigPolyStr(sh.last);
                }

                sh.merge(new TrigPolyOper(cTrigTxt.str, probInfo,true).simplify());
                interTrigTxt = new TrigPolyStr(sh.last);
            }

            if (!checkIfDone(interTrigTxt.str))
            {
                cTrigTxt = new TrigPolyStr(polyStart);
                cTrigEqTxt = new EquationStr(eqStart);
            }

            return sh;
        }

        /// <summary>
        /// Runs simplifyThenConvertThenSimplify and adopts its result. If one term remains, it
        /// rationalizes the denominator, multiplies out and runs a trig simplify, adopting every
        /// non-empty result into both fields. The fields are restored only when the final text does
        /// not match.
        /// </summary>
        StepHolder convertSimpRationalizeDouble()
        {
            StepHolder sh = new StepHolder();
            string polyStart = null;
            string eqStart = null;

            polyStart = cTrigTxt.str;
            eqStart = cTrigEqTxt.str;

            sh.merge(simplifyThenConvertThenSimplify());
            if (sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
                cTrigTxt = new TrigPolyStr(sh.last);
            }

            if (cTrigTxt.numberOfTerms == 1)
            {
                sh.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeDenominator());

                if (sh.last != "")
                {
                    cTrigTxt = new TrigPolyStr(sh.last);
                    interTrigTxt = new TrigPolyStr(sh.last);
                }

                sh.merge(multiplyOutExpr());

                if (sh.last != "")
                {
                    cTrigTxt = new TrigPolyStr(sh.last);
                    interTrigTxt = new TrigPolyStr(sh.last);
                }

                sh.merge(new TrigPolyOper(interTrigTxt.str, probInfo,true,false,true).simplify());

                if (sh.last != "")
                {
                    cTrigTxt = new TrigPolyStr(sh.last);
                    interTrigTxt = new TrigPolyStr(sh.last);
                }
            }

            if (!checkIfDone(interTrigTxt.str))
            {
                cTrigTxt = new TrigPolyStr(polyStart);
                cTrigEqTxt = new EquationStr(eqStart);
            }

            return sh;
        }

        /// <summary>
        /// Works only when interTrigTxt is a single term; otherwise it returns an empty holder. It
        /// does not update interTrigTxt; callers adopt the result.
        /// </summary>
        StepHolder multiplyOutExpr()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = new StepHolder();
            StepReplacer subVars = new StepReplacer(false, true);
            if (interTrigTxt.numberOfTerms == 1)
            {
                string eqText = subVars.replaceOutExpr(interTrigTxt);
                tempSh.merge(new CompoundExprOper(eqText, probInfo).MultiplyOutExpr(true, false));
                foreach (string f in subVars.used)
                {
                    tempSh.replaceVarWithValue(f, subVars.get_val(f));
                }
                sh.merge(tempSh);
            }
            return sh;
        }

        /// <summary>
        /// Restarts from the left side, converts to sin/cos and simplifies the substituted text,
        /// passing dontFactorExpr as the factoring flag. When factoring is off and the text
        /// changed, two trig-simplify passes follow. The method ends with minimize and, if that
        /// does not match, divideEach on the latest text.
        /// </summary>
        StepHolder simplify(bool dontFactorExpr)
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = new StepHolder();
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            sh.merge(convertToSinCos());
            StepReplacer subVars = new StepReplacer(false, true);
            string eqText = subVars.replaceOutExpr(interTrigTxt);
            tempSh.merge(new PolyOper(eqText, probInfo, false, false, false, false, false, false, dontFactorExpr, false,true).simplify(false));
            foreach (string f in subVars.used)
            {
                tempSh.replaceVarWithValue(f, subVars.get_val(f));
            }
            sh.merge(tempSh);
            if (dontFactorExpr)
            {
                if (sh.last != cTrigTxt.str)
                {
                    sh.merge(new TrigPolyOper(sh.last, probInfo).simplify());
                    sh.merge(tempSh);
                    interTrigTxt = new TrigPolyStr(sh.last);
                    sh.merge(new TrigPolyOper(sh.last, probInfo,false,false,true).simplify());
                    interTrigTxt = new TrigPolyStr(sh.last);
                }
            }
            sh.merge(minimize());
            if (!checkIfDone(sh.last))
            {
                sh.merge(divideEach(sh.last));
            }
            return sh;
        }
#region Divide
        /// <summary>
        /// Acts only on a single term that contains a fraction, taken from ins or, when ins is
        /// empty, from the left side. It divides the expression after substitution, converts to
        /// sin/cos and minimizes. If that does not match, it simplifies the sin/cos form again with
        /// other options and minimizes again. Otherwise it returns an empty holder.
        /// </summary>
        StepHolder divideEach(string ins)
        {
            StepHolder sh = new StepHolder();
            string numerDiv = null;
            StepReplacer subVars = new StepReplacer(false, true);
            TrigPolyStr polyTemp = null;
            if (ins != "")
            {
                polyTemp = new TrigPolyStr(ins);
            }
            else
            {
                polyTemp = new TrigPolyStr(cTrigTxt.str);
            }
            if (polyTemp.numberOfTerms == 1 & polyTemp.hasFraction)
            {
                numerDiv = subVars.replaceOutExpr(new CompoundPolyStr(polyTemp.str));
                sh.merge(new CompoundPolyOper(numerDiv, probInfo,false,false,true).divideExpr(false));
                foreach (string f in subVars.used)
                {
                    sh.replaceVarWithValue(f, subVars.get_val(f));
                }
                if (sh.last != "")
                {
                    interTrigTxt = new TrigPolyStr(sh.last);
                }
                // convertToSinCos works on the division result only if division produced one;
                // otherwise it works on whatever interTrigTxt held when the method was entered.
                sh.merge(new TrigPolyOper(interTrigTxt.str, probInfo).convertToSinCos());
                string midStr = null;
                if (sh.last != "")
                {
                    interTrigTxt = new TrigPolyStr(sh.last);
                    midStr = sh.last;
                    sh.merge(minimize());
                    if(checkIfDone(sh.last))
                    {
                        return sh;
                    }
                    // Restarts from midStr, the sin/cos form before minimize, so the second
                    // attempt is not built on the first minimize's output.
                    numerDiv = subVars.replaceOutExpr(new CompoundPolyStr(midStr));
                    sh.merge(new PolyOper(numerDiv, probInfo, false, false, false, false, true,false,false,false,true).simplify(false));
                    foreach (string f in subVars.used)
                    {
                        sh.replaceVarWithValue(f, subVars.get_val(f));
                    }
                    if (sh.last != "")
                    {
                        interTrigTxt = new TrigPolyStr(sh.last);
                    }
                    sh.merge(minimize());
                    if (checkIfDone(sh.last))
                    {
                        return sh;
                    }
                }
                sh.merge(minimize());
            }
            return sh;
        }

        /// <summary>
        /// The empty string makes divideEach use the left side.
        /// </summary>
        StepHolder divideEach()
        {
            return divideEach("");
        }

        /// <summary>
        /// Handles one quotient whose numerator and denominator each have exactly one factor and no
        /// trig factor. It converts each term inside the numerator's parentheses to tan/cot, then
        /// each term inside the denominator's parentheses. As each term is rewritten, temp holds
        /// the terms already done and endPoly holds the terms still to come, so every step shows
        /// the whole group.
        /// </summary>
        StepHolder convertToTanCot()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = new StepHolder();
            string temp = "";
            StepHolder temp2 = new StepHolder();
            if (interTrigTxt.numberOfTerms == 1)
            {
                TrigExprStr expr = new TrigExprStr(interTrigTxt.getExpr(0).str);
                if (!expr.numerator.hasTrigFactor() & !expr.denominator.hasTrigFactor())
                {
                    if (expr.numerator.FactorCount == 1 & expr.denominator.FactorCount == 1)
                    {
                        // Frames the numerator steps so that each one is shown inside parentheses
                        // over the unchanged denominator.
                        sh.startPoly = "(";
                        sh.endPoly = ")/" + expr.denominator.str;
                        foreach (ExprStr curExpr in expr.numerator.getFactor(0).insideParen.getExprAll())
                        {
                            tempSh.endPoly = expr.numerator.getFactor(0).insideParen.getRemainingExpr(curExpr);
                            tempSh.startPoly = temp;
                            temp2 = new TrigExprOper(curExpr.str, probInfo).ConvertToTanCot();
                            tempSh.merge(temp2);
                            if (temp2.last != "")
                            {
                                temp =temp+ temp2.last;
                            }
                            else
                            {
                                // A term whose conversion gives no step keeps its original text in
                                // the accumulated result.
                                temp += curExpr.str;
                            }
                        }
                        sh.merge(tempSh);
                        // The text is parsed again from the numerator result, so the denominator
                        // pass sees the rewritten numerator.
                        expr = new TrigExprStr(sh.last);
                        sh.startPoly = expr.numerator.str + "/(";
                        sh.endPoly = ")";
                        temp = "";
                        tempSh = new StepHolder();
                        foreach (ExprStr curExpr in expr.denominator.getFactor(0).insideParen.getExprAll())
                        {
                            tempSh.endPoly = expr.denominator.getFactor(0).insideParen.getRemainingExpr(curExpr);
                            tempSh.startPoly = temp;
                            temp2 = new TrigExprOper(curExpr.str, probInfo).ConvertToTanCot();
                            tempSh.merge(temp2);
                            if (temp2.last != "")
                            {
                                temp += temp2.last;
                            }
                            else
                            {
                                temp += curExpr.str;
                            }
                        }
                        sh.merge(tempSh);
                    }
                }
            }
            return sh;
        }

        /// <summary>
        /// Converts interTrigTxt to sin/cos and adopts the result when there is one.
        /// </summary>
        StepHolder convertToSinCos()
        {
            StepHolder sh = new StepHolder();
            sh.merge(new TrigPolyOper(interTrigTxt.str, probInfo).convertToSinCos());
            if (sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }
            return sh;
        }
#endregion
        /// <summary>
        /// Trig-simplifies the left side, adopts the result into cTrigTxt and applies a Pythagorean
        /// substitution to it. The steps are kept only when they match; otherwise cTrigTxt is
        /// restored and an empty holder is returned.
        /// </summary>
        StepHolder simplifySubInPhy()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = new StepHolder();
            string polyStart = null;
            polyStart = cTrigTxt.str;
            tempSh.merge(new TrigPolyOper(cTrigTxt.str, probInfo,false,true).simplify());
            if (tempSh.last != "")
            {
                cTrigTxt = new TrigPolyStr(tempSh.last);
                tempSh.merge(subInPyth());
                if (checkIfDone(tempSh.last))
                {
                    sh.merge(tempSh);
                }
                else
                {
                    cTrigTxt = new TrigPolyStr(polyStart);
                }
            }
            return sh;
        }

        /// <summary>
        /// Applies the sum/difference rewrite, adopts the result into cTrigTxt and runs
        /// rationalizeNumDen on it. It keeps the steps only on a match and otherwise restores
        /// cTrigTxt. If sumDiff gives no step, nothing else runs.
        /// </summary>
        StepHolder sumDiffThenSimplifyorRationalize()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = new StepHolder();
            tempSh.merge(new TrigPolyOper(cTrigTxt.str, probInfo).sumDiff());
            if (tempSh.last != "")
            {
                string polyStart = cTrigTxt.str;
                cTrigTxt = new TrigPolyStr(tempSh.last);
                tempSh.merge(rationalizeNumDen());
                if (checkIfDone(tempSh.last))
                {
                    sh.merge(tempSh);
                }
                else
                {
                    cTrigTxt = new TrigPolyStr(polyStart);
                }
            }
            return sh;
        }

        /// <summary>
        /// For a single quotient whose numerator and denominator are each one non-compound
        /// parenthesized group, it tries each placeholder name from the substitution in turn. It
        /// divides every term above and below by that name, simplifies both halves, restores the
        /// values, converts to tan/cot and returns on the first match. Otherwise it returns an
        /// empty holder.
        /// </summary>
        StepHolder divideEachByOneTerm()
        {
            StepHolder sh = new StepHolder();
            TrigExprStr trigExpr = null;
            PolyStr Nexpr = null;
            PolyStr Dexpr = null;
            StepReplacer subVars = new StepReplacer(false, true);
            string newDiv = null;
            StepHolder tempSh = new StepHolder();
            string num = null;
            string denom = null;
            if (new PolyStr(cTrigTxt.str).numberOfTerms == 1)
            {
                trigExpr = new TrigExprStr(cTrigTxt.str);
                if (trigExpr.numerator.FactorCount == 1 & trigExpr.denominator.FactorCount == 1)
                {
                    string replacedExpr = subVars.replaceOutExpr(new CompoundExprStr(trigExpr.str));
                    Nexpr = new CompoundExprStr(replacedExpr).numerator.getFactor(0).insideParen;
                    Dexpr = new CompoundExprStr(replacedExpr).denominator.getFactor(0).insideParen;
                    if (!Nexpr.IsCompound & !Dexpr.IsCompound)
                    {
                        foreach (string curVar in subVars.used)
                        {
                            num = "";
                            denom = "";
                            newDiv = "(";
                            foreach (ExprStr expr in Nexpr.getExprAll())
                            {
                                // Terms are joined with nothing between them, so the sum is valid
                                // only if each term's text carries its own sign.
                                newDiv = newDiv + expr.str + "/" + curVar;
                                num = num + expr.str + "/" + curVar;
                            }
                            newDiv += ")/(";
                            foreach (ExprStr expr in Dexpr.getExprAll())
                            {
                                newDiv = newDiv + expr.str + "/" + curVar;
                                denom = denom + expr.str + "/" + curVar;
                            }
                            newDiv += ")";
                            // Records the divided form as a step before its numerator and
                            // denominator are simplified.
                            tempSh.add(newDiv, "Divide each term in the expression by #" + curVar + "#.");
                            CompoundExprStr exprC = new CompoundExprStr(newDiv);
                            tempSh.endPoly = ")/" + exprC.denominator.str;
                            tempSh.startPoly = "(";
                            StepHolder num2 = new SimplePolyOper(num, probInfo,false,false,true).simplify();
                            tempSh.merge(num2);
                            // The denominator steps are framed by the simplified numerator, so
                            // each step shows the whole quotient.
                            tempSh.startPoly = "(" + num2.last + ")/(";
                            tempSh.endPoly = ")";
                            StepHolder denom2 = new SimplePolyOper(denom, probInfo, false, false, true).simplify();
                            tempSh.merge(denom2);
                            foreach (string vars in subVars.used)
                            {
                                tempSh.replaceVarWithValue(vars, subVars.get_val(vars));
                            }
                            // convertToTanCot reads interTrigTxt, so the restored quotient is
                            // stored there first.
                            interTrigTxt = new TrigPolyStr(tempSh.last);
                            tempSh.startPoly = "";
                            tempSh.endPoly = "";
                            tempSh.merge(convertToTanCot());
                            if (checkIfDone(tempSh.last))
                            {
                                return tempSh;
                            }
                        }
                    }
                }
            }
            return sh;
        }

        /// <summary>
        /// factor reads interTrigTxt, so the first attempt works on whatever the previous strategy
        /// left there. If factoring changes the left side without matching, the result is
        /// simplified and handed to a non-recursive verifier as "result=right". A multi-term left
        /// side is then converted to sin/cos and tried again. Trace: the outer call converts to S,
        /// which differs from starting, and recurses with S as starting; the inner call converts
        /// the unchanged cTrigTxt to S again, S equals starting, and the recursion stops.
        /// </summary>
        StepHolder factorVerify(string starting)
        {
            StepHolder sh = new StepHolder();
            sh = factor();
            if (sh.last != "" & cTrigTxt.str != sh.last)  
            {
                if (checkIfDone(sh.last))
                {
                    return sh;
                }
                sh.merge(new PolyOper(sh.last, probInfo,false,false,false,false,false,false,false,false,true,true).simplify(false));
                if (!checkIfDone(sh.last))
                {
                    // The new verifier has noRecursive set to true, so it does not try the swapped
                    // sides.
                    sh.merge(new TrigVerifierNew(sh.last + "=" + cTrigEqTxt.RightSide.str, probInfo, true).verify());
                    if (checkIfDone(sh.last))
                    {
                        return sh;
                    }
                }
                else
                {
                    return sh;
                }
            }
            if (cTrigTxt.numberOfTerms > 1)
            {
                interTrigTxt = new TrigPolyStr(cTrigTxt.str);
                sh = convertToSinCos();
                if (sh.last != cTrigTxt.str & sh.last != "" & sh.last != starting)
                {
                    interTrigTxt = new TrigPolyStr(sh.last);
                    sh.merge(factorVerify(sh.last));
                    if (checkIfDone(sh.last))
                    {
                        return sh;
                    }
                }
            }
            // Failure discards every step that was gathered.
            return new StepHolder();
        }

        /// <summary>
        /// Factors the left side, converts to sin/cos, factors again and then simplifies the
        /// substituted text as a compound expression, restoring the values at the end.
        /// </summary>
        StepHolder factorSubFactor()
        {
            StepHolder sh = new StepHolder();
            StepReplacer subVars = new StepReplacer();
            StepHolder tempSh = new StepHolder();
            string eqText = null;
            interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            tempSh.merge(new PolyOper(interTrigTxt.str, probInfo).factor(false));
            if (tempSh.last != cTrigTxt.str & tempSh.last != "")
            {
                interTrigTxt = new TrigPolyStr(tempSh.last);
            }
            tempSh.merge(convertToSinCos());
            // This factors the converted text held in tempSh.last, not interTrigTxt.
            tempSh.merge(new PolyOper(tempSh.last, probInfo).factor(false));
            if (tempSh.last != cTrigTxt.str & tempSh.last != "")
            {
                interTrigTxt = new TrigPolyStr(tempSh.last);
            }
            eqText = subVars.replaceOutExpr(interTrigTxt);
            CompoundFactorStr comFac = new CompoundFactorStr(eqText);
            tempSh.merge(new CompoundExprOper(eqText, probInfo, false, false, true).simplify());
            foreach (string f in subVars.used)
            {
                tempSh.replaceVarWithValue(f, subVars.get_val(f));
            }
            return tempSh;
        }

        /// <summary>
        /// Decides whether inPoly equals the equation's right side. Both are normalized in the same
        /// way. polyLeft ends up holding the normalized right side and polyRight the normalized
        /// candidate. A match needs the same number of terms on each side, and then either equal
        /// normalized texts or equal simplified sides of the placeholder equation. The right side
        /// is read from cTrigEqTxt on each call, so a strategy that rewrites cTrigEqTxt changes
        /// what counts as done.
        /// </summary>
        bool checkIfDone(string inPoly)
        {
            TrigPolyStr polyLeft = null;
            TrigPolyStr polyRight = null;
            StepHolder sh = null;
            string newT = null;
            StepReplacer subVars = new StepReplacer(false, true);
            // Removes the display markers that simplification leaves in step text, so formatted
            // and plain forms compare alike.
            inPoly = inPoly.Replace("<X>", "").Replace("<x>", "").Replace("<E>", "^").Replace("<e>", "^");
            newT = subVars.replaceOutExpr(new CompoundPolyStr(cTrigEqTxt.RightSide.str));
            // Non-compound text goes to the simple polynomial simplifier, and compound text to the
            // compound simplifier's simplifyInside.
            if (!new PolyStr(newT).IsCompound)
            {
                sh = new SimplePolyOper(newT, probInfo, false, false, false, false, false, true).simplify();
            }
            else
            {
                sh = new CompoundExprOper(newT, probInfo, false, false, false, false, true).simplifyInside(true);
            }
            foreach (string f in subVars.used)
            {
                sh.replaceVarWithValue(f, subVars.get_val(f));
            }

            if (sh.last != "")
            {
                polyLeft = new TrigPolyStr(sh.last);
            }
            else
            {
                // When the right side did not simplify, a second PolyOper simplify is tried only
                // if the current left side has parentheses; otherwise the raw right side is used.
                if (cTrigTxt.parenDepth > 0)
                {
                    sh = new PolyOper(newT, probInfo, false, false, false, false, true, false, false, false, true).simplify(false);
                    if (sh.last != "")
                    {
                        polyLeft = new TrigPolyStr(sh.last);
                    }
                    else
                    {
                        polyLeft = new TrigPolyStr(cTrigEqTxt.RightSide.str);
                    }
                }
                else
                {
                    polyLeft = new TrigPolyStr(cTrigEqTxt.RightSide.str);
                }
            }

            newT = subVars.replaceOutExpr(new CompoundPolyStr(inPoly));
            if (!new PolyStr(newT).IsCompound)
            {
                sh = new SimplePolyOper(newT, probInfo, false, false, false, false, false, true).simplify();
            }
            else
            {
                sh = new CompoundExprOper(newT, probInfo, false, false, false, false, true).simplifyInside(true);
            }
            foreach (string f in subVars.used)
            {
                sh.replaceVarWithValue(f, subVars.get_val(f));
            }

            if (sh.last != "")
            {
                polyRight = new TrigPolyStr(sh.last);
            }
            else
            {
                polyRight = new TrigPolyStr(inPoly);
            }

            StepReplacer subVars2 = new StepReplacer();
            // Both normalized texts are substituted together as one equation before their term
            // counts are compared.
            newT = subVars2.replaceOutEq(new EquationStr(polyLeft.str + "=" + polyRight.str));

            EquationStr eq = new EquationStr(newT);
            newT = eq.LeftSide.str + eq.Equal + eq.RightSide.str;
            // Different term counts return false before any text is compared.
            if (eq.LeftSide.numberOfTerms == eq.RightSide.numberOfTerms)
            {
                StepHolder sh1 = new PolyOper(eq.LeftSide.str, probInfo).simplify(false);
                if (sh1.last != "")
                {
                    newT = sh1.last;
                }
                else
                {
                    newT = eq.LeftSide.str;
                }
                newT = newT + eq.Equal;
                StepHolder sh2 = new PolyOper(eq.RightSide.str, probInfo).simplify(false);
                if (sh2.last != "")
                {
                    newT += sh2.last;
                }
                else
                {
                    newT += eq.RightSide.str;
                }
                eq = new EquationStr(newT);

                // The direct comparison of the two normalized texts is tried before the simplified
                // placeholder sides are compared.
                if (polyLeft.replaceFrontPlus() == polyRight.replaceFrontPlus())
                {
                    return true;
                }
                else
                {
                    if (eq.LeftSide.str == eq.RightSide.str)
                    {
                        return true;
                    }

                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the Pythagorean check to interTrigTxt and adopts the result when it is non-empty
        /// and differs from the left side.
        /// </summary>
        StepHolder checkForPhythIden()
        {
            StepHolder sh = new StepHolder();
            string polyStart = interTrigTxt.str;
            sh.merge(new TrigPolyOper(interTrigTxt.str, probInfo).checkForPhythag());
            if (sh.last != cTrigTxt.str & sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }
            return sh;
        }

        /// <summary>
        /// Uses the same simplify-and-restore pattern as the first part of genericSubAndSimplify.
        /// The difference is the substitution: a default StepReplacer with noTrigSubVars set.
        /// </summary>
        StepHolder newSimplify(bool dontFactor, bool nosincos)
        {
            StepHolder sh = new StepHolder();
            StepReplacer subVars = new StepReplacer();
            StepHolder tempSh = new StepHolder();
            subVars.noTrigSubVars = true;
            string eqText = null;
            eqText = subVars.replaceOutExpr(interTrigTxt);
            tempSh.merge(new PolyOper(eqText, probInfo, false, false, false, false, false, false, dontFactor, false, false, false, false, nosincos).simplify(false));
            foreach (string f in subVars.used)
            {
                tempSh.replaceVarWithValue(f, subVars.get_val(f));
            }
            sh.merge(tempSh);
            if (sh.last != cTrigTxt.str & sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }
            return sh;
        }

        StepHolder newSimplify(bool dontFactor)
        {
            return newSimplify(dontFactor, false);
        }

        /// <summary>
        /// Starts from ins or, when ins is empty, from the left side. It tries a Pythagorean
        /// substitution at each term index in turn, simplifying and minimizing after each one, and
        /// returns as soon as the text matches. Example: a three-term left side tries "0", "1" and
        /// "2".
        /// </summary>
        StepHolder subInPyth(string ins)
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = new StepHolder();
            StepReplacer subVars = new StepReplacer(false,true);

            if (ins != "")
            {
                interTrigTxt = new TrigPolyStr(ins);
            }
            else
            {
                interTrigTxt = new TrigPolyStr(cTrigTxt.str);
            }
            // The loop bound comes from cTrigTxt even when ins is given, so it follows the left
            // side's term count.
            for (int num = 0; num <= cTrigTxt.numberOfTerms - 1; num++)
            {
                // Steps are reset on each pass, so a failed run returns only the last index's
                // steps. interTrigTxt still carries every earlier substitution into the next
                // index.
                sh = new StepHolder();
                tempSh = new TrigPolyOper(interTrigTxt.str, probInfo).subInPythag(Convert.ToString(num));
                if (tempSh.last != "")
                {
                    sh.merge(tempSh);
                    tempSh = new PolyOper(subVars.replaceOutExpr(new PolyStr(tempSh.last)), probInfo).simplify(false);
                    if (tempSh.last != "")
                    {
                        foreach (string f in subVars.used)
                        {
                            tempSh.replaceVarWithValue(f, subVars.get_val(f));
                        }
                        sh.merge(tempSh);
                        interTrigTxt = new TrigPolyStr(tempSh.last);
                    }
                    sh.merge(minimize());
                    if (checkIfDone(sh.last))
                    {
                        return sh;
                    }
                }
            }
            return sh;
        }

        /// <summary>
        /// The empty string makes subInPyth start from the left side.
        /// </summary>
        StepHolder subInPyth()
        {
            return subInPyth("");
        }

        /// <summary>
        /// Acts only on a single-term fraction. It first rationalizes the numerator, checks for a
        /// Pythagorean identity, divides and minimizes. If that fails, it discards those steps and
        /// starts again from the left side with the denominator rationalized. It then simplifies,
        /// divides, minimizes, factors, runs minimizeAll and factors again, stopping at the first
        /// match. Steps are returned even when nothing matches.
        /// </summary>
        StepHolder rationalizeNumDen()
        {
            StepHolder sh = new StepHolder();
            if (cTrigTxt.numberOfTerms == 1 & cTrigTxt.hasFraction)
            {
                sh.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeNumerator());
                interTrigTxt = new TrigPolyStr(sh.last);
                sh.merge(new TrigExprOper(interTrigTxt.str, probInfo).CheckForPhythag());
                if (!checkIfDone(sh.last))
                {
                    sh.merge(divideEach(sh.last));//divide and replace
                    sh.merge(minimize());
                    if (!checkIfDone(sh.last))
                    {
                        interTrigTxt = new TrigPolyStr(cTrigTxt.str);
                        // Starting a new holder here drops every step of the numerator attempt.
                        sh = new StepHolder();
                        sh.merge(new TrigExprOper(cTrigTxt.str, probInfo).RationalizeDenominator());
                        interTrigTxt = new TrigPolyStr(sh.last);
                        sh.merge(new TrigExprOper(interTrigTxt.str, probInfo).CheckForPhythag());
                        interTrigTxt = new TrigPolyStr(sh.last);
                        if (!checkIfDone(sh.last))
                        {
                            StepHolder tempSh = new PolyOper(sh.last, probInfo, false, false, false, false, true, false, false, false, true).simplify(false);
                            if (!checkIfDone(tempSh.last))
                            {
                                sh.merge(tempSh);
                                interTrigTxt = new TrigPolyStr(sh.last);
                                sh.merge(divideEach(tempSh.last));//divide and replace
                                interTrigTxt = new TrigPolyStr(sh.last);
                                sh.merge(minimize());
                                interTrigTxt = new TrigPolyStr(sh.last);
                                sh.merge(factor());
                                if (!checkIfDone(sh.last))
                                {
                                    interTrigTxt = new TrigPolyStr(sh.last);
                                    sh.merge(minimizeAll());
                                    if (!checkIfDone(sh.last))
                                    {
                                        sh.merge(factor());
                                    }
                                }
                            }
                            else
                            {
                                sh.merge(tempSh);
                            }
                        }
                    }
                }
            }
            return sh;
        }

        /// <summary>
        /// Applies Cleanup to each term of interTrigTxt. While a term is rewritten, startPoly holds
        /// the terms already processed and endPoly the terms after it, so each merged step shows
        /// the whole expression. Example: for terms A, B and C, while working on B, startPoly is
        /// A's cleaned text (or A itself) and endPoly holds what follows B.
        /// </summary>
        StepHolder minimize()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = null;
            string newP = "";
            foreach (TrigExprStr f in interTrigTxt.GetExprAll())
            {
                tempSh = new TrigExprOper(f.str, probInfo).Cleanup();
                sh.startPoly=newP;
                sh.endPoly=interTrigTxt.GetRemainingExpr(f);
                if (tempSh.last != "")
                {
                    sh.merge(tempSh);
                    newP = newP+ tempSh.last;
                }
                else
                {
                    // A term with no cleanup step keeps its original text, so later steps still
                    // show it.
                    newP += f.str;
                }
            }
            if (sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }
            return sh;
        }

        /// <summary>
        /// Uses the same term-by-term framing as minimize but applies CleanupAllNoDenom to each
        /// term.
        /// </summary>
        StepHolder minimizeAll()
        {
            StepHolder sh = new StepHolder();
            StepHolder tempSh = null;
            string newP = "";
            foreach (TrigExprStr f in interTrigTxt.GetExprAll())
            {
                tempSh = new TrigExprOper(f.str, probInfo).CleanupAllNoDenom();
                sh.startPoly = newP;
                sh.endPoly = interTrigTxt.GetRemainingExpr(f);
                if (tempSh.last != "")
                {
                    sh.merge(tempSh);
                    newP =newP+ tempSh.last;
                }
                else
                {
                    newP += f.str;
                }
            }
            if (sh.last != "")
            {
                interTrigTxt = new TrigPolyStr(sh.last);
            }
            return sh;
        }

        /// <summary>
        /// Substitutes placeholders in interTrigTxt. A non-compound result gets simple polynomial
        /// factoring; a compound single term gets FactorAndReduce. Then minimize, a compound factor
        /// and a Pythagorean check follow. The compound factor steps are merged but do not update
        /// interTrigTxt, so the Pythagorean check works on the minimized text.
        /// </summary>
        StepHolder factor()
        {
            StepHolder sh = new StepHolder();
            string numerDiv = null;
            StepReplacer subVars = new StepReplacer();
            numerDiv = subVars.replaceOutExpr(new CompoundPolyStr(interTrigTxt.str));
            if (!new PolyStr(numerDiv).IsCompound)
            {
                sh.merge(new SimplePolyOper(numerDiv, probInfo,false,false,true).factor());
                foreach (string f in subVars.used)
                {
                    sh.replaceVarWithValue(f, subVars.get_val(f));
                }
                if (sh.last != "")
                {
                    interTrigTxt = new TrigPolyStr(sh.last);
                }
            }
            else
            {
                if (interTrigTxt.numberOfTerms == 1)
                {
                    sh.merge(new TrigExprOper(numerDiv, probInfo).FactorAndReduce());
                    foreach (string f in subVars.used)
                    {
                        sh.replaceVarWithValue(f, subVars.get_val(f));
                    }
                    interTrigTxt = new TrigPolyStr(sh.last);
                }
            }
            sh.merge(minimize());
            sh.merge(new CompoundFactorOper(interTrigTxt.str, probInfo).factor());
            sh.merge(checkForPhythIden());
            // If sin and cos have gone from the working text but the right side uses either one,
            // it converts back to sin/cos. basicSimplify then restarts from cTrigTxt, not from
            // this text.
            if (!interTrigTxt.hasSin & !interTrigTxt.hasCos & (cTrigEqTxt.RightSide.hasSin | cTrigEqTxt.RightSide.hasCos))
            {
                sh.merge(convertToSinCos());
                sh.merge(basicSimplify());
            }
            return sh;
        }

    }
}
