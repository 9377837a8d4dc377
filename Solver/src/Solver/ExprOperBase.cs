/*
 * Builds step-by-step derivations for derivatives of products, quotients and nested functions. It
 * also runs the ratio and root convergence tests on series, recording each step in a StepHolder.
 * Expressions are passed around as strings in the solver's notation and are re-parsed with
 * PolyStr, ExprStr, CompoundExprStr and EquationStr whenever their structure is needed. The rules
 * write a formula step, hand sub-derivatives, simplification, factoring and limits to PolyOper,
 * CompoundPolyOper, TrigPolyOper and LimitOper, and merge the returned holders in order so the
 * explanation reads top to bottom. Placeholder function names are tracked in the caller's usedName
 * list, which the rules extend so that nested calls pick fresh letters. StepReplacer hides
 * sub-expressions behind placeholders before simplifying, and their values are written back into
 * every step afterwards.
 */
using System;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.Input;
using Solver.Equations;
using Solver.Calculus;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Solver
{
    /// <summary>
    /// Abstract base that adds calculus helpers on top of OperBase; the single field it declares is
    /// the problem context handed to the helper operators it creates.
    /// </summary>
    internal abstract class ExprOperBase : OperBase
    {
        #region Properties

        /// <summary>
        /// Problem context passed unchanged to each PolyOper, CompoundPolyOper, TrigPolyOper and
        /// LimitOper built in this class; it starts as null and is not assigned here.
        /// </summary>
        internal ProblemInfo probInfo = null;

        #endregion


        #region Calculus operations

        /// <summary>
        /// Expands the derivative of a product with the product rule. Each factor gets a
        /// placeholder name, and the rule is written as a sum of terms with one primed name each.
        /// Every named piece is differentiated on its own, the results are substituted back, and
        /// the whole is simplified. Names picked are appended to usedName, and the caller sees them
        /// because the same ArrayList is shared, so nested derivations skip them.
        /// </summary>
        public StepHolder productRule(CompoundFactorStr cFact, string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            StepHolder sh = new StepHolder();

            // Make a dictionary of the functions/terms
            Dictionary<string, string> functions = new Dictionary<string, string>();
            // Maps each placeholder name to the right-hand side of its computed derivative.
            Dictionary<string, string> derivs = new Dictionary<string, string>();
            // Collects the placeholder names in order, e.g. fg, for the (fg)' shown in the
            // explanation.
            string title = "";
            int index = 0;
            string fstName = "";
            // newFunc becomes the symbolic rule such as +f'g+fg'; noPrime holds the names already
            // passed, which are written in front of the next primed name.
            string newFunc = "";
            string noPrime = "";

            string[] names = null;
            // Candidate placeholder names, taken in this order with any name already in usedName
            // skipped; the array has fifteen entries, and reading past the last one throws
            // IndexOutOfRangeException.
            names = "f,g,h,a,b,c,d,j,k,l,q,r,s,e,f".Split(',');

            // Sorts the caller's list in place; the Contains checks below do not depend on the
            // order.
            usedName.Sort();

            index = 0;
            // frontTerm
            if (cFact.frontTerm.hasVariable(var))
            {
                do
                {
                    fstName = names[index];
                    index++;

                    // Because & binds tighter than |, this reads (name is g and the product has a
                    // log) or the product already uses this letter as a variable; in either case
                    // the next name in the array is taken instead. Skipping g avoids the g inside
                    // log, which the later plain-text replacements would otherwise touch.
                    if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                    {
                        index++;
                        fstName = names[index];
                    }
                } while (usedName.Contains(fstName));
                // Reserves the name at once so later picks in this call and in nested derivative
                // calls skip it.
                usedName.Add(fstName);

                // When the value part depends on var, the first name receives frontTerm.vars and a
                // second name receives the value text.
                if (cFact.frontTerm.valu.hasVarInExp(var))
                {
                    functions.Add(fstName, cFact.frontTerm.vars);
                    do
                    {
                        fstName = names[index];
                        index++;

                        if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                        {
                            index++;
                            fstName = names[index];
                        }
                    } while (usedName.Contains(fstName));
                    usedName.Add(fstName);

                    functions.Add(fstName, cFact.frontTerm.valu.str);
                }
                else if (cFact.frontTerm.constant.hasVarInExp(var))
                {
                    // If the rest of the term without its first constant is just one, no function
                    // is stored under the name reserved above; only the constant part below gets a
                    // function.
                    if (!new ExprStr(cFact.frontTerm.getExprExceptVar(cFact.frontTerm.constantList(0))).isOne())
                    {
                        functions.Add(fstName, cFact.frontTerm.getExprExceptVar(cFact.frontTerm.constantList(0)));
                    }
                    do
                    {
                        fstName = names[index];
                        index++;

                        if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                        {
                            index++;
                            fstName = names[index];
                        }
                    } while (usedName.Contains(fstName));
                    usedName.Add(fstName);
                    functions.Add(fstName, cFact.frontTerm.constant.str);
                }
                else if (implicitIdent.FunctionVar != "")
                {
                    functions.Add(fstName, cFact.frontTerm.getExprExceptVar(implicitIdent.FunctionVar));
                }
                else
                {
                    functions.Add(fstName, cFact.frontTerm.str);
                }

            }

            // constant term
            if (cFact.frontTerm.constant.hasVariable(var))
            {
                do
                {
                    fstName = names[index];
                    index++;

                    if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                    {
                        index++;
                        fstName = names[index];
                    }
                } while (usedName.Contains(fstName));
                usedName.Add(fstName);
                if (cFact.frontTerm.valu.hasVarInExp(var))
                {
                    functions.Add(fstName, cFact.frontTerm.vars);
                    do
                    {
                        fstName = names[index];
                        index++;

                        if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                        {
                            index++;
                            fstName = names[index];
                        }
                    } while (usedName.Contains(fstName));
                    usedName.Add(fstName);

                    functions.Add(fstName, cFact.frontTerm.constant.str);
                }
                else if (implicitIdent.FunctionVar != "")
                {
                    functions.Add(fstName, cFact.frontTerm.constant.getExprExceptVar(implicitIdent.FunctionVar));
                }
            }

            // function variable
            if (cFact.frontTerm.hasVariable(implicitIdent.FunctionVar))
            {
                do
                {
                    fstName = names[index];
                    index++;

                    if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                    {
                        index++;
                        fstName = names[index];
                    }
                } while (usedName.Contains(fstName));
                usedName.Add(fstName);

                if (cFact.frontTerm.valu.hasVarInExp(implicitIdent.FunctionVar))
                {
                    functions.Add(fstName, cFact.frontTerm.vars);
                    do
                    {
                        fstName = names[index];
                        index++;

                        if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                        {
                            index++;
                            fstName = names[index];
                        }
                    } while (usedName.Contains(fstName));
                    usedName.Add(fstName);

                    functions.Add(fstName, cFact.frontTerm.valu.str);
                }
                else
                {
                    functions.Add(fstName, implicitIdent.FunctionVar + cFact.frontTerm.getPowerWithCarets(implicitIdent.FunctionVar));
                }
            }

            // The factor loop increments before reading, whereas the loops above increment after
            // reading, so stepping back one keeps the next unread name in reach; with no earlier
            // names, index goes 0 to -1 and the first factor reads names[0].
            index--;
            foreach (FactorStr factor in cFact.getFactors())
            {
                do
                {
                    index++;
                    fstName = names[index];

                    if (fstName == "g" & cFact.hasLog | cFact.hasVariable(fstName))
                    {
                        index++;
                        fstName = names[index];
                    }
                } while (usedName.Contains(fstName));
                usedName.Add(fstName);
                // When nothing is named yet and the front term has no var, the front term is
                // joined to the first factor's function, e.g. a constant 3 travels with the first
                // factor instead of getting its own name.
                if (functions.Count == 0 & !cFact.frontTerm.hasVariable(var))
                {
                    functions.Add(fstName, cFact.frontTerm.str + factor.str);
                }
                else
                {
                    functions.Add(fstName, factor.str);
                }
            }

            // Builds the rule text one term per name. With keys f and g, pass one gives +f'g and
            // pass two appends +fg', giving +f'g+fg' and title fg; three names give
            // +f'gh+fg'h+fgh'.
            index = 0;
            foreach (string func in functions.Keys)
            {
                newFunc = newFunc + "+" + noPrime;
                newFunc = newFunc + func + "'";
                // Check if has any after it
                int i = 0;
                foreach (string nextFunc in functions.Keys)
                {
                    if (i > index)
                    {
                        newFunc += nextFunc;
                    }
                    i++;
                }
                noPrime = noPrime + func;
                title = title + func;
                index++;
            }

            // Primed names are replaced first with a [d/dvar expr] marker, then bare names with
            // (expr); the reverse order would consume the name of f' before the prime could be
            // matched.
            string newerFunc = newFunc;
            foreach (string func in functions.Keys) {
                newerFunc = newerFunc.Replace(func + "'", "[d/d" + var + " " +
                    Convert.ToString(functions[func]) + "]");
                newerFunc = newerFunc.Replace(func, "(" + Convert.ToString(functions[func]) + ")");
            }

            // The first step shows the formula with markers; its explanation carries the symbolic
            // (title)'=newFunc form.
            sh.add(newerFunc, "Use the product rule to find the derivative of #" + cFact.str + "#.  The product rule states that #(" + title + ")'=" + newFunc + "#.", "", "", false, false, false, false, "", 1, null);

            StepHolder derivTemp = new StepHolder();
            // Each function is differentiated on its own; the right side of that sub-derivation's
            // last equation replaces the function's marker, and a step showing the partly
            // substituted formula is added after each one.
            foreach (string func in functions.Keys) {
                derivTemp = new PolyOper(Convert.ToString(functions[func]),
                    probInfo).derivative(var, implicitIdent, usedName);
                derivTemp.CreateMoreSteps("The derivative of #" +
                    Convert.ToString(functions[func]) + "# is #" + derivTemp.last + "#.");
                // Clears the prefix so the merged sub-derivation shows its own equations
                // unprefixed.
                sh.startPoly = "";
                sh.merge(derivTemp);

                // derivTemp.last is an equation, so only its right side is kept as the derivative.
                derivs.Add(func, new EquationStr(derivTemp.last).RightSide.str);
                newerFunc = newerFunc.Replace("[d/d" + var + " " + Convert.ToString(functions[func]) + "]",
                    "(" + Convert.ToString(derivs[func]) + ")");
                
                // Sets the prefix so the substitution step reads as the derivative of the whole
                // product.
                sh.startPoly = "+d/d" + var + " " + cFact.str + "=";
                sh.add(newerFunc.TrimStart('+'), "Substitute the derivative back into the product rule formula.",
                    "", "", false, false, false, false, "", 1, null);
            }

            // Replace everything back 
            foreach (string func in functions.Keys)
            {
                // Turns the symbolic rule back into real expressions by replacing each name with
                // its parenthesized function text.
                newFunc = newFunc.Replace(func, "(" + Convert.ToString(functions[func]) + ")");
                if (func == "g")
                {
                    // Replacing the name g also hits the g in log, leaving lo(...) followed by the
                    // function text; this puts log back.
                    newFunc = newFunc.Replace("lo(" + Convert.ToString(functions[func]) + ")", "log");
                }
            }
            // Drops a multiplication sign left directly before a plus sign.
            newFunc = newFunc.Replace("*+", "+");
            newerFunc = newerFunc.Replace("*+", "+");

            // Get rid of variables in the "used dictionary, like for $ on the AST"
            StepReplacer stepRep = new StepReplacer(true, false, "", false, false);
            // Simplifies the fully substituted derivative with sub-expressions hidden behind
            // placeholders; the loop below writes their values back into every step.
            StepHolder simp = new CompoundPolyOper(stepRep.replaceOutExpr(new PolyStr(newerFunc)), probInfo).simplifyExpressions(false, false);

            // If simplification produced a result, one more pass removes parentheses from it,
            // without the surrounding prefix or suffix.
            if (simp.last != "")
            {
                simp.startPoly = "";
                simp.endPoly = "";
                simp.merge(new CompoundPolyOper(simp.last, probInfo).removeParen());
            }
            foreach (string str in stepRep.used)
            {
                simp.replaceVarWithValue(str, stepRep.get_val(str));
            }

            // Minimize trig stuff?
            if (simp.toPolyStr().hasTrig && !simp.toPolyStr().hasConstant)
            {
                // Trig minimizing runs only when the simplified result has trig functions and no
                // constant.
                simp.merge(new TrigPolyOper(simp.last, probInfo, true, false, true, false, false, false).simpThenMinimize());
            }
            simp.CreateMoreSteps("Simplify the derivative");
            sh.merge(simp);

            // Clears the prefix set during substitution so the returned holder carries none.
            sh.startPoly = "";
            return sh;
        }

        /// <summary>
        /// Differentiates num/den as (f'g-fg')/g^2. It writes the formula with markers for the two
        /// derivatives, differentiates numerator and denominator, and builds both numerator terms.
        /// The quotient is then factored; if the factored form still has a fraction, the numerator
        /// is split over the simplified squared denominator and simplified again. didQuotientRule
        /// is set on the returned holder on every path.
        /// </summary>
        public StepHolder quotientRule(CompoundExprStr cExprTxt, string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            // Quotient rule
            StepHolder sh = new StepHolder();

            string equation = "";
            string title = null;
            string num = "";
            string den = "";
            string fPrimeNum = "";
            string gPrimeNum = "";
            string denPower = null;

            num = cExprTxt.numerator.str;
            den = cExprTxt.denominator.str;

            title = "Use the quotient rule to find the derivative of #" + cExprTxt.str + "#.  The quotient rule states that #(f/g)'" +
                "=(f'g-fg')/(g^2^)'#.";
            // d/dvar [..] marks a derivative not yet taken and ^...^ encloses an exponent, so the
            // denominator reads (den)^2^.
            equation = "(d/d" + var + " [" + num + "](" + den + ")-(" + num + ")(d/d" + var + " [" + den + "])" +
                ")/(" + den + ")^2^";
            sh.add(equation, title, "", "", false, false, false, false, "", 1, null);


            // Find derivative of numerator
            StepHolder numDer = new PolyOper(num, probInfo, false, false, false, false, false, false, false, true, true, false, false, false, false).derivative(var, implicitIdent, usedName);

            numDer.CreateMoreSteps("Find the derivative of #" + num + "#.");

            sh.merge(numDer);
            // Find derivative of denominator
            StepHolder denDer = new PolyOper(den, probInfo, false, false, false, false, false, false, false, true, true, false, false, false, false).derivative(var, implicitIdent, usedName);
            denDer.CreateMoreSteps("Find the derivative of #" + den + "#.");
            sh.merge(denDer);

            sh.startPoly = "";

            string final = "";
            string newEquation = "";
            // A sub-derivation with no steps yields no last equation; +0 is used in its place so
            // the formula still builds.
            if (numDer.last != "") {
                fPrimeNum = new EquationStr(numDer.last).RightSide.str;
            } else {
                fPrimeNum = "+0";
            }
            if (denDer.last != "") {
                gPrimeNum = new EquationStr(denDer.last).RightSide.str;
            } else {
                gPrimeNum = "+0";
            }
            // True when the denominator is a single factor; in that case den is written bare after
            // (f') and may be squared without parentheses.
            bool needParenForDenomSingleVarFact = new CompoundExprStr("+1/" + den).denSingleFactOnly();
            if (needParenForDenomSingleVarFact)
            {
                // Squares without parentheses only for a single factor with power one and no
                // radical, so x gives x^+2^. A factor such as x^2^ or a square root gives
                // (den)^+2^, so the exponent applies to the whole factor.
                if (!cExprTxt.denominator.getFactor(0).power.isNotOne && !cExprTxt.denominator.hasRadicalFactor())  // 2nd part tests for 1/sqrt(x)^2
                {
                    denPower = "" + den + "^" + "+2" + "^";
                }
                else
                {
                    denPower = "(" + den + ")^" + "+2" + "^";
                }
            }
            else
            {
                denPower = "(" + den + ")^" + "+2" + "^";
            }

            newEquation = "(" + fPrimeNum + ")";

            if (needParenForDenomSingleVarFact)
            {
                newEquation += den;
            }
            else
            {
                newEquation = newEquation + "(" + den + ")";
            }
            // The minus sign must cover the whole fg' term, so f is parenthesized when it has
            // several terms or the expression is negative; otherwise its leading plus is dropped,
            // e.g. +3x gives -3x.
            if (new PolyStr(num).numberOfTerms > 1)
            {
                final = "-(" + num + ")";
            }
            else if (cExprTxt.isNegative)
            {
                final = "-(" + num + ")";
            }
            else
            {
                final = "-" + new ExprStr(num).replaceFrontPlus();
            }

            // g' is appended bare when it is one factor and in parentheses otherwise.
            if (new CompoundExprStr(gPrimeNum).denSingleFactOnly())
            {
                final = final + gPrimeNum;
            }
            else
            {
                final = final + "(" + gPrimeNum + ")";
            }

            // Both numerator terms are simplified on their own, and lastOrOriginal falls back to
            // the unsimplified text when simplify produced no step; these simplification steps are
            // not merged into sh.
            StepHolder firstTermSimp = new PolyOper(newEquation, probInfo).simplify(false);
            string secondTerm = new PolyOper(final, probInfo).simplify(false).lastOrOriginal(final);
            string firstTerm = firstTermSimp.lastOrOriginal(newEquation);

            // Stays null; string concatenation treats null as empty, so the prefix built below
            // begins with the numerator.
            string factoredVersion = null;

            equation = "(" + firstTerm + secondTerm + ")";

            equation = equation + "/" + denPower;
            sh.add(equation, "Substitute each function and derivative into the quotient rule formula.", "", "", false, false,
                false, false, "", 1, null);

            // Tries to factor the whole quotient; the branch below runs when the result on the
            // right side still contains a fraction.
            sh.merge(new PolyOper(equation, probInfo).factor(false));

            if (new CompoundPolyStr(sh.rightSide()).hasFraction)
            {
                equation = firstTerm + "/" + denPower +
                   secondTerm + "/" + denPower;
                // While the squared denominator is simplified, each of its steps is shown under
                // the numerator in the form (firstTerm secondTerm)/denominator.
                sh.startPoly = factoredVersion + "(" + firstTerm + secondTerm + ")/";

                bool needParen = false;
                // Tells the denominator's simplifier to keep parentheses when den has more than
                // one term inside.
                if (new FactorStr(den).insideParen.numberOfTerms > 1)
                {
                    needParen = true;
                }
                else
                {
                    needParen = false;
                }
                StepHolder denSimp = new PolyOper(denPower, probInfo, false, false, false, false, false, false, false, needParen, true, true, false, false, false).simplify(false);
                denSimp.replaceFrontPlus();
                // If a denominator step needs parentheses, an opening one is added to the prefix
                // and a closing one in front of the suffix; after the merge, Substring(1) removes
                // that added closing parenthesis again.
                if (denSimp.hasStepThatNeedsParen())
                {
                    sh.startPoly += "(";
                    sh.endPoly = ")" + sh.endPoly;
                    // The split form is written with the simplified denominator in parentheses,
                    // bare, or, when simplification produced nothing, with the original squared
                    // denominator.
                    equation = firstTerm + "/(" + denSimp.last + ")" + secondTerm + "/(" + denSimp.last + ")";
                }
                else if (denSimp.last != "")
                {
                    equation = "+(" + firstTerm + ")/" + denSimp.last + "+(" + secondTerm + ")/" + denSimp.last;
                }
                else
                {
                    equation = firstTerm + "/" + denPower + secondTerm + "/" + denPower;
                }
                
                sh.merge(denSimp);

                sh.startPoly = factoredVersion;
                if (denSimp.hasStepThatNeedsParen())
                {
                    sh.endPoly = sh.endPoly.Substring(1);
                }

                // Hides sub-expressions during simplification of the split form; the loop restores
                // them into every step.
                StepReplacer stepRep = new StepReplacer();
                StepHolder simp = new CompoundPolyOper(stepRep.replaceOutExpr(new PolyStr(equation)), probInfo,
                    true, false, false, false, false, true, false, false, false, false, false).simplifyExpressions(false, false);

                foreach (string str in stepRep.used)
                {
                    simp.replaceVarWithValue(str, stepRep.get_val(str));
                }
                simp.CreateMoreSteps("Simplify the derivative.");

                sh.merge(simp);
            }
            
            sh.didQuotientRule = true;
            
            return sh;
        }

        /// <summary>
        /// Builds the chain rule steps for two or three nested functions; outerVar and innerVar are the
        /// substitution variables chosen so they do not collide with var or with variables already
        /// in full.
        /// </summary>
        public StepHolder chainRule(CompoundExprStr full, string type, string var, ImplicitInfo implicitIdent,
            CompoundPolyStr inside, PowStr power, ArrayList usedName)
        {
            // Stays empty and is returned as is when no title gets built, which happens when the
            // inside is var itself with no power or power -1, since newFuncEquation then stays
            // empty.
            StepHolder simp = new StepHolder();
            string title = "";
            string chainRuleExplanation = "";
            string outside = "";
            string f = "";
            string g = "";
            string h = "";
            string outerVar = "";
            string innerVar = "";

            string[] names = null;
            // Uses a different name order from productRule. The three names are picked from a
            // sorted copy of usedName, so picking leaves the caller's list unchanged and only the
            // names actually used are added later.
            names = "f,g,h,j,k,l,q,r,s,a,b,c,d,e,f".Split(',');

            ArrayList tempUsed = null;
            tempUsed = (ArrayList)usedName.Clone();
            tempUsed.Sort();
            
            string otherVar = null;
            // The substitution variable is u unless var is u or full already contains u, in which
            // case it is v.
            if (var == "u" | full.hasVariable("u"))
            {
                otherVar = "v";
            }
            else
            {
                otherVar = "u";
            }

            // Get names to be used for f, g, h
            int index = -1;
            int currNameIndex = 0;
            // index carries on from the previous pick and the copy is never updated, so the three
            // names differ. With f and g taken: f becomes h, g becomes j, h becomes k.
            for (int i = 1; i <= 3; i++)
            {
                do
                {
                    index++;
                } while (tempUsed.Contains(names[index]));

                switch (currNameIndex)
                {
                    case 0:
                        f = names[index];
                        currNameIndex++;
                        break;
                    case 1:
                        g = names[index];
                        currNameIndex++;
                        break;
                    case 2:
                        h = names[index];
                        currNameIndex++;
                        break;
                }
            }

            // function without var ("v" already replaced with "v")
            string newFunc = "";
            string newFuncEquation = "";

            // The inside is more than the bare var, so it needs its own substitution variable.
            if (inside.replaceFrontPlus() != var)
            {
                if (power.isNotOne && power.str != "-1") // something^2 or e^5 i.e. has power
                {
                    // Three layers: the power is outermost, the named function type sits in the
                    // middle, and inside is the innermost part. outerVar and innerVar are chosen
                    // from u, v and w to avoid var and letters already in full, e.g. var u gives v
                    // and w.
                    if (type != "") // Has an exp inside
                    {
                        if (var == "u" | full.hasVariable("u"))
                        {
                            outerVar = "v";
                            innerVar = "w";
                        }
                        else if (var == "v" | full.hasVariable("v"))
                        {
                            outerVar = "u";
                            innerVar = "w";
                        }
                        else
                        {
                            outerVar = "u";
                            innerVar = "v";
                        }
                        // The outer layer is outerVar raised to the power, the middle is type
                        // applied to innerVar, and outside keeps the innermost expression.
                        newFunc = outerVar + "^" + power.str + "^";
                        newFuncEquation = "@" + type + "(" + innerVar + ")&";
                        outside = "" + inside.str;
                    }
                    else
                    {
                        // Two layers: the inside is replaced by otherVar in full, and parentheses
                        // left around otherVar are dropped so it stands bare.
                        newFunc = full.str.Replace(inside.str, otherVar);

                        newFunc = newFunc.Replace("(" + otherVar + ")", otherVar);

                        newFuncEquation = "" + inside.str + "";
                    }
                    // Reserves the names in the caller's list.
                    usedName.Add(f);
                    usedName.Add(g);
                    usedName.Add(h);
                }
                else // just something like sin or e
                {
                    if (type != "") // Has an exp inside
                    {
                        // Power -1 is written as the inverse type^-1^ applied to otherVar. The
                        // numerator's front term is kept in front, and a fraction's denominator is
                        // appended after it.
                        if (power.str == "-1")
                        {
                            newFunc = full.numerator.frontTerm.str + "@" + type + "^-1^(" + otherVar + ")&";
                            if (full.IsFraction)
                            {
                                newFunc = newFunc + "/" + full.denominator.str;
                            }
                        }
                        else
                        {
                            newFunc = full.numerator.frontTerm.str + "@" + type + "(" + otherVar + ")&";
                            if (full.IsFraction)
                            {
                                newFunc = newFunc + "/" + full.denominator.str;
                            }
                        }
                    }
                    else
                    {
                        if (inside.str != "")
                        {
                            newFunc = full.str.Replace(inside.str, otherVar);
                        }
                        else
                        {
                            newFunc = full.str;
                        }
                        newFunc = newFunc.Replace("(" + otherVar + ")", otherVar);
                    }

                    newFuncEquation = "" + inside.str + "";

                    usedName.Add(f);
                    usedName.Add(g);
                }

            }
            else
            {
                // The inside is var itself, so only a power makes this a composition.
                StepReplacer stepRep = new StepReplacer();


                string outFull = null;
                if (power.isNotOne && power.str != "-1")    // something^2 or e^5 i.e. has power
                {
                    if (type != "")  // Has an exp inside
                    {
                        outFull = stepRep.replaceOutExpr(full);
                        // When hiding sub-expressions yields exactly one placeholder, that
                        // placeholder is swapped for otherVar; otherwise the outer function is
                        // written directly as otherVar to the power.
                        if (stepRep.used.Count == 1)
                        {
                            newFunc = outFull.Replace(System.Convert.ToString(stepRep.used[0]), otherVar);
                        }
                        else
                        {
                            newFunc = otherVar + "^" + power.str + "^";
                        }
                        newFuncEquation = "@" + type + "(" + var + ")&";
                        
                        usedName.Add(f);
                        usedName.Add(g);
                    }
                    else
                    {
                        newFunc = otherVar + "^" + power.str + "^";
                        newFuncEquation = "" + inside.str + "";
                        usedName.Add(f);
                        usedName.Add(g);
                    }
                }
                else
                {
                    if (power.str == "-1")
                    {
                        newFunc = "@" + type + "^-1^(" + var + ")&";
                    }
                    else
                    {
                        newFunc = "@" + type + "(" + var + ")&";
                    }
                    usedName.Add(f);
                }

            }
            string outerFunc = newFunc;
            string innerFunc = newFuncEquation;
            
            if (outside != "") // Has three puts
            {
                // replaceVarInTrig replaces each layer's inner expression by its variable while
                // keeping function names intact.
                outerFunc = replaceVarInTrig(newFunc, newFuncEquation, outerVar);
                innerFunc = replaceVarInTrig(newFuncEquation, outside, innerVar);

                // The three-layer chain rule formula becomes the first step's equation.
                title = "(" + f + " o " + g + " o " + h + ")'(" + var + ")=(" + f + "' o " + g + " o " + h + ")*" + g + "'(" + h + ")*" +
                    h + "'";

                title = title + " where";
                chainRuleExplanation = "The chain rule states that the derivative of a composite function #(" + f + " o " + g + " o " + h + ")# is equal to " +
                    "#(" + f + "' o " + g + " o " + h + ")*" + g + "(" + h + ")*" + h + "#.   To find the derivative of #" + full.str + "#, find the derivatives of " +
                    "each portion of the function and use the chain rule formula.";
            }
            else if (newFuncEquation != "")
            {
                // Two layers: the outer derivative is taken in u, or in v when u is taken, and the
                // inner derivative in var.
                if (var == "u" | full.hasVariable("u"))
                {
                    outerVar = "v";
                    innerVar = var;
                }
                else
                {
                    outerVar = "u";
                    innerVar = var;
                }

                outerFunc = replaceVarInTrig(newFunc, newFuncEquation, outerVar);

                title = "d/d" + outerVar + " " + outerFunc + "*d/d" + var + " " + newFuncEquation;

                chainRuleExplanation = "The chain rule states that the derivative of a composite function #(" + f + " o " + g + ")'# is equal to " +
                    "#(" + f + "' o " + g + ")*" + g + "'#.  To find the derivative of #" + full.str + "#, find the derivatives of " +
                    "each portion of the function and use the chain rule formula.";
            }

            if (title != "")
            {
                simp.add(title, chainRuleExplanation, "", "", false, false, false, false, "", 1, null);

                StepHolder newFuncSimp = new StepHolder();
                StepHolder newFuncEquationSimp = new StepHolder();
                StepHolder outsideSimp = new StepHolder();

                ImplicitInfo implicitChainInfo = new ImplicitInfo();
                implicitChainInfo = implicitIdent.Clone();
                implicitChainInfo.IsImplicitProb = false; // this was setup so that v and y are the funciton var and y wouldn't be found
                implicitChainInfo.RespectToVar = outerVar;
                // The outer derivative is taken with respect to outerVar with implicit handling
                // off; the inner derivative then uses innerVar with the caller's implicit setting
                // restored.
                newFuncSimp.merge(new PolyOper(outerFunc, probInfo).derivative(outerVar, usedName, implicitChainInfo, true));
                simp.merge(newFuncSimp, "Find the derivative of #" + newFunc + "#.");

                implicitChainInfo.RespectToVar = innerVar;
                implicitChainInfo.IsImplicitProb = implicitIdent.IsImplicitProb;
                newFuncEquationSimp.merge(new PolyOper(innerFunc, probInfo).derivative(innerVar, usedName, implicitChainInfo, true));
                simp.merge(newFuncEquationSimp, "Find the derivative of #" + newFuncEquation + "#.");

                if (outside != "")
                {
                    // The innermost part of a three-layer function is differentiated in var.
                    outsideSimp.merge(new PolyOper(outside, probInfo).derivative(var, usedName, implicitChainInfo, true));
                    simp.merge(outsideSimp);
                }

                string newFuncEquationString;
                // Falls back to the undifferentiated outer function when its derivative produced
                // no steps.
                if (newFuncSimp.last != "")
                {
                    newFuncEquationString = newFuncSimp.last;
                }
                else
                {
                    newFuncEquationString = newFunc;
                }
                // Removes primes and rewrites f(var) as var in the outer derivative's equation.
                string firstPart = newFuncEquationString.Replace("'", "").Replace(f + "(" + var + ")", "" + var + "");

                StepHolder newFuncEquationPart = new StepHolder();
                StepHolder firstPartDer = new StepHolder();

                string remainingString = "";
                string firstPartEquation = null;

                // Three layers: in the middle derivative innerVar is replaced by outside. In the
                // outer derivative outerVar is replaced by the middle layer and then innerVar by
                // outside, so both end up in terms of var.
                if (outside != "")
                {
                    EquationStr remainingEquation = new EquationStr(newFuncEquationSimp.last.Replace("'", "").Replace(
                       g + "(" + var + ")", g + "(" + var + ")"));

                    newFuncEquationPart.startPoly = remainingEquation.LeftSide.str + "=";
                    newFuncEquationPart.merge(new PolyOper(remainingEquation.RightSide.str, probInfo).evaluate(
                        remainingEquation.RightSide.str, innerVar, outside));
                    remainingEquation = new EquationStr(newFuncEquationPart.last);

                    EquationStr firstPartEq = new EquationStr(firstPart);
                    firstPartDer.startPoly = firstPartEq.LeftSide.str + "=";
                    firstPartDer.merge(new PolyOper(firstPart, probInfo).evaluate(firstPartEq.RightSide.str, outerVar, newFuncEquation));
                    
                    if (firstPartDer.last != "")
                    {
                        firstPartDer.merge(new PolyOper(firstPartDer.last, probInfo).evaluate(new EquationStr(firstPartDer.last).RightSide.str,
                            innerVar, outside));
                    }

                    firstPartEquation = new EquationStr(firstPartDer.last).RightSide.str;

                    simp.merge(newFuncEquationPart);

                    remainingString = new EquationStr(newFuncEquationPart.last).RightSide.str;
                }
                else
                {
                    // Two layers: in both derivatives outerVar is replaced by the inner
                    // expression; if that yields nothing for the inner derivative, its
                    // unsubstituted right side is used.
                    EquationStr firstPartEq = new EquationStr(firstPart);
                    firstPartDer.startPoly = firstPartEq.LeftSide.str + "=";
                    firstPartDer.merge(new PolyOper(firstPart, probInfo).evaluate(firstPartEq.RightSide.str, outerVar, newFuncEquation));
                    newFuncEquationPart.merge(new PolyOper(newFuncEquationSimp.last, probInfo).evaluate(
                        new EquationStr(newFuncEquationSimp.last).RightSide.str, outerVar, newFuncEquation));

                    simp.merge(firstPartDer);
                    simp.merge(newFuncEquationPart);

                    firstPartEquation = new EquationStr(firstPartDer.last).RightSide.str;
                    if (newFuncEquationPart.last != "")
                    {
                        remainingString = new EquationStr(newFuncEquationPart.last).RightSide.str;
                    }
                    else
                    {
                        remainingString = new EquationStr(newFuncEquationSimp.last).RightSide.str;
                    }
                }

                // A multi-term inner derivative is parenthesized, a single term is joined with *
                // after its leading plus is dropped, and an empty one leaves the title as the
                // equation.
                string equation = title;
                if (new PolyStr(remainingString).numberOfTerms > 1)
                {
                    equation = firstPartEquation + "(" + remainingString + ")";
                }
                else if (remainingString != "")
                {
                    equation = firstPartEquation + "*" + remainingString.TrimStart('+');
                }

                // In the three-layer case, the innermost derivative is appended in parentheses.
                if (outside != "")
                {
                    equation = equation + "(" + new EquationStr(outsideSimp.last).RightSide.str + ")";
                }


                // Doesn't need to go through replaceOutExpr because variables don't need to be replaced
                simp.add(equation, "Form the derivative by substituting the values for each portion into the chain rule formula to get #" + equation + "#.", "", "", false, false, false, false, "", 1, null);

                // Without a named function the product is factored. A multi-term compound fraction
                // in the inner derivative is hidden as N so factoring keeps it whole, and N is
                // then replaced back in every step.
                if (type == "")
                {
                    CompoundPolyStr cRemainingStr = new CompoundPolyStr(remainingString);
                    if (cRemainingStr.hasFraction && (cRemainingStr.numberOfTerms > 1) && (cRemainingStr.isCompound))
                    {
                        equation = equation.Replace("(" + remainingString + ")", "N");
                        simp.merge(new PolyOper(equation, probInfo, false, false, true, false, true, false, false, true, true, false, false, false, false).factor(false));
                        simp.replaceVarWithValue("N", "(" + remainingString + ")");
                    }
                    else
                    {
                        StepReplacer stepRep = new StepReplacer();
                        string outEquation = stepRep.replaceOutExpr(new CompoundPolyStr(equation));
                        StepHolder factored = new StepHolder();
                        factored.merge(new PolyOper(outEquation, probInfo, false, false, true, false, true, false, false, true, true, false, false, false, false).factor(false));
                        foreach (string str in stepRep.used)
                        {
                            factored.replaceVarWithValue(str, stepRep.get_val(str));
                        }
                        simp.merge(factored);
                    }
                }
                else
                {
                    // With a named function the result is simplified instead of factored, again
                    // with sub-expressions hidden and then restored in every step.
                    StepReplacer stepRep = new StepReplacer();
                    string outEquation = stepRep.replaceOutExpr(new CompoundPolyStr(equation));
                    StepHolder simplified = new PolyOper(outEquation, probInfo, false, false, false, false, false, false, false, true, true, false, false, false, false).simplify(false);
                    simplified.CreateMoreSteps("Simplify the derivative.");
                    foreach (string str in stepRep.used)
                    {
                        simplified.replaceVarWithValue(str, stepRep.get_val(str));
                    }
                    simp.merge(simplified);
                }
            }
            return simp;
        }

        /// <summary>
        /// Replaces every occurrence of var in func with replace, then repairs any of cos, sin,
        /// sec, tan, cot, csc and log that the plain replacement altered. Example: func cos(s), var
        /// s, replace u first gives cou(u); since cos contains s, cou is turned back into cos,
        /// giving cos(u). An empty func gives an empty result.
        /// </summary>
        private string replaceVarInTrig(string func, string var, string replace)
        {
            ArrayList funcs = new ArrayList();
            string funcNow = "";

            if (func != "")
            {
                funcs.Add("cos");
                funcs.Add("sin");
                funcs.Add("sec");
                funcs.Add("tan");
                funcs.Add("cot");
                funcs.Add("csc");
                funcs.Add("log");

                funcNow = func.Replace(var, replace);
                foreach (string full in funcs)
                {
                    string part = null;
                    if (full.IndexOf(var) >= 0)
                    {
                        part = full.Replace(var, replace);
                        funcNow = funcNow.Replace(part, full);
                    }
                }
            }
            return funcNow;
        }


        /// <summary>
        /// Reduces an expression to its shape: function names become T or L, runs of lowercase
        /// letters become x, digit runs become a, minus signs become plus, and common variants are
        /// normalized. Example: +3x^2^ becomes +ax^a^, then ax becomes x and the leading plus is
        /// trimmed, leaving x^a^.
        /// </summary>
        public string createTemplate(string ins)
        {
            string expr = ins;

            // change all trig, "ln", and "log" functions to "T"
            expr = expr.Replace("tan", "T").Replace("sin", "T").Replace("cos", "T").Replace("cot", "T").Replace("sec", "T").Replace("csc", "T").Replace(
                "log", "L").Replace("ln", "L");

            // change "e" to "E"
            expr = expr.Replace("e", "E");

            // The letter pattern matches lowercase only, so the uppercase T, L and E from the
            // earlier steps survive the replacement with x.
            Regex number = new Regex(@"[0-9]+");
            Regex chars = new Regex(@"[a-z]+");

            // change letters to x
            string lettersAsX = chars.Replace(expr, "x");

            // change numbers to a
            expr = number.Replace(lettersAsX, "a");


            // Gives a leading operand inside parentheses an explicit plus.
            expr = expr.Replace("(x", "(+x");
            expr = expr.Replace("(a", "(+a");

            // replace "X" to "x"
            expr = expr.Replace("X", "x");

            // replace "E" to "e"
            expr = expr.Replace("E", "e");
            
            // replace "-" with "+"
            expr = expr.Replace("-", "+");

            // replace "`" with "a"
            expr = expr.Replace("`", "a");

            // Drops a coefficient in front of a letter and wraps a letter after T or L as that
            // function's argument.
            expr = expr.Replace("ax", "x");
            expr = expr.Replace("Tx", "T(x)");
            expr = expr.Replace("Lx", "L(x)");

            // Removes the parentheses from a constant exponent.
            expr = expr.Replace("x^(+a)^", "x^+a^");
            expr = expr.Replace("x^(-a)^", "x^+a^");
            expr = expr.Replace("x^+a^", "x^+a^");

            // Removes the parentheses from a variable exponent.
            expr = expr.Replace("x^(+x)^", "x^+x^");
            expr = expr.Replace("x^(-x)^", "x^+x^");
            expr = expr.Replace("x^+x^", "x^+x^");

            // Reorders a constant-first sum into the variable-first form.
            expr = expr.Replace("(+a+x)", "(x+a)");
            expr = expr.Replace("(+a+x^+a^)", "(+x^+a^+a)");

            // Removes leading plus signs from the finished template.
            expr = expr.TrimStart("+".ToCharArray());

            return expr;
        }

        /// <summary>
        /// Applies the ratio test. L is written as the limit of a(n+1)/a(n), and the ratio is built
        /// by putting var+1 in place of var in full. The ratio is simplified inside a
        /// LIMIT...ENDLIMIT wrapper, the limit is evaluated, and the outcome is decided from its
        /// numeric value.
        /// </summary>
        public StepHolder ratioTest(CompoundExprStr full, string var, string start, string lim)
        {
            StepHolder simp = new StepHolder();
            string nextTerm = "";

            string equation = "L=LIMIT" + var + ":" + lim + ",a「n+1」/a「n」ENDLIMIT";
            simp.add(equation, "Use the ratio test, for convergence of the series.  If #L<1#, the series absolutely converges.  If #L>1#," +
                " the series diverges.", "", "", false, false, false, false, "", 1, null);

            nextTerm = new CompoundExprStr(full.str).Substitute(var, var + "+1", false);
            string ratio = "(" + nextTerm + ")/(" + full.str + ")";
            // Steps merged while these are set are shown inside the limit; both are cleared before
            // the limit is evaluated.
            simp.startPoly = "LIMIT" + var + ":" + lim + ",";
            simp.endPoly = "ENDLIMIT";
            simp.add(ratio, "Setup the ratio test for the series.", "", "", false, false, false, false, "", 1, null);
            StepHolder limitSimp = new PolyOper(ratio, probInfo).simplifyForLimit(var);

            limitSimp.CreateMoreSteps("Simplify the argument of the limit.");
            simp.merge(limitSimp);

            simp.startPoly = "";
            simp.endPoly = "";
            simp.merge(new LimitOper(simp.last, probInfo).EvaluateLimit(false));

            // L below 1 means convergent and above 1 divergent, and the problem is marked
            // complete. Exactly 1 gives an empty holder, dropping all steps. If variables remain,
            // the steps are replaced by a single cannot-be-evaluated step.
            ExprStr temp = new ExprStr(simp.last);
            if (!temp.hasVariableNoConst)
            {
                // toDecimalStr gives decimal text, which is parsed into a float for the
                // comparison.
                float value1 = float.Parse(temp.toDecimalStr());
                if (value1 < 1.0)
                {
                    simp.add("Convergent", "Since #L=" + temp.str + "<1# the series is convergent by the ratio test.", "", "", false, false, false, false, "", 1, null);
                    simp.problemComplete = true;
                }
                else if (value1 > 1.0)
                {
                    simp.add("Divergent", "Since #L=" + temp.str + ">=1# the series is divergent by the ratio test.", "", "", false, false, false, false, "", 1, null);
                    simp.problemComplete = true;
                }
                else
                {
                    simp = new StepHolder();
                }
            }
            else
            {
                simp = new StepHolder();
                simp.add("Limit can't be evaluated.", "Since there are variables remaining in the evaluated limit, it cannot be evaluated.", "", "",
                    false, false, false, false, "", 1, null);
                simp.problemComplete = true;
            }
            return simp;
        }

        /// <summary>
        /// Applies the root test when some factor has var in both its base and its exponent. full
        /// is raised to 1/n, where n is that exponent, simplified, and the limit is decided as in
        /// ratioTest. With no such factor, an empty holder is returned.
        /// </summary>
        public StepHolder rootTest(CompoundExprStr full, string var, string start, string lim)
        {
            StepHolder simp = new StepHolder();

            string n = "";

            // The last matching factor wins, so a match in the denominator overrides one in the
            // numerator.
            foreach (FactorStr factor in full.numerator.getFactors())
            {
                if (factor.power.hasVariable(var) & factor.insideParen.hasVariable(var))
                {
                    n = factor.power.str;
                }
            }
            foreach (FactorStr factor in full.denominator.getFactors())
            {
                if (factor.power.hasVariable(var) & factor.insideParen.hasVariable(var))
                {
                    n = factor.power.str;
                }
            }

            if (n != "")
            {
                // Simplifies the reciprocal exponent first, e.g. an exponent n gives 1/n.
                string toPower = new PolyOper("+(1)/(" + n + ")", probInfo).simplify(false).last;
                string equation = null;

                // full is parenthesized so the reciprocal power applies to the whole term.
                equation = "+(" + full.str + ")^" + toPower + "^";
                simp.merge(new PolyOper(equation, probInfo).simplify(false));

                // Wraps the simplified term in LIMIT var:lim,...ENDLIMIT and evaluates it.
                simp.merge(new LimitOper("LIMIT" + var + ":" + lim + "," + simp.last + "ENDLIMIT", probInfo).EvaluateLimit(false));

                // Uses the same decision as ratioTest: below 1 convergent, above 1 divergent,
                // exactly 1 gives an empty holder, and remaining variables give a single
                // cannot-be-evaluated step.
                ExprStr temp = new ExprStr(simp.last);
                if (!temp.hasVariableNoConst)
                {
                    float value1 = float.Parse(temp.toDecimalStr());
                    if (value1 < 1.0)
                    {
                        simp.add("Convergent", "Since #L=" + temp.str + "<1# the series is convergent by the ratio test.", "", "", false, false, false, false, "", 1, null);
                        simp.problemComplete = true;
                    }
                    else if (value1 > 1.0)
                    {
                        simp.add("Divergent", "Since #L=" + temp.str + ">=1# the series is divergent by the ratio test.", "", "", false, false, false, false, "", 1, null);
                        simp.problemComplete = true;
                    }
                    else
                    {
                        simp = new StepHolder();
                    }
                }
                else
                {
                    simp = new StepHolder();
                    simp.add("Limit can't be evaluated.", "Since there are variables remaining in the evaluated limit, it cannot be evaluated.", "", "",
                        false, false, false, false, "", 1, null);
                    simp.problemComplete = true;
                }
            }
            return simp;
        }

        #endregion
    }
}
