/*
 * Works on a single trigonometric term, such as a coefficient times a trig function raised to a
 * power, parsed into the TrigTermStr held in cTrigTxt. It produces StepHolder step lists for
 * limits, simplification, derivatives, conversion to sin/cos, double/triple/half angle rewriting,
 * inverse values, graph properties, nested trig functions, DeMoivre expansion and the six trig
 * values of a right triangle. Most of the math is handed to per-function operators (SinOper,
 * CosOper and the rest) and to PolyOper, picked by the function type of the term. simplifyInside,
 * doubleTripleAngleFormulas, nestedTrigFunction and findPeriodPhaseAmplitude replace cTrigTxt with
 * their latest result, so a later call on the same instance sees the rewritten term. simplify
 * depends on this by running nestedTrigFunction, simplifyInside, the angle formulas, conversion
 * and then the per-function simplifier, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Solver.Calculus;
using Solver.Core;
using Solver.Input;
using Solver.BasicMath;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2.Parser;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;
using Fraction = Solver2.Operators.BinaryOperators.Fraction;
using Variable = Solver2.Factors.Variable;
using Node = Solver2.Node;

namespace Solver
{
    /// <summary>
    /// Operator for one trig term. probInfo is not declared in this class; it comes from
    /// ExprOperBase and is shared with every PolyOper, LimitOper and per-function operator created
    /// here, so flags set on it (replacedDoubleAngle) are visible to them and to the caller.
    /// </summary>
    internal class TrigTermOper : ExprOperBase
    {
        /// <summary>
        /// The term being worked on. It is not readonly because several methods swap in their last
        /// result so that the steps that follow act on the rewritten term.
        /// </summary>
        private TrigTermStr cTrigTxt;

        //if no sin & cos functions
        private readonly bool _noSinCos;
        //if no double or triple angle formulas
        private readonly bool _noDoubleTriple;
        #region constructors

        /// <summary>
        /// Leaves _noSinCos and _noDoubleTriple false, so simplify will try the angle formulas,
        /// conversion to sin/cos and sum/difference expansion.
        /// </summary>
        public TrigTermOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
        }

        /// <summary>
        /// The two flags switch off conversion to sin/cos, and the double/triple angle step
        /// together with sum/difference expansion, for callers that want the term left closer to
        /// its written form.
        /// </summary>
        public TrigTermOper(string inStr, ProblemInfo pInfo, bool noSinCos, bool noDoubleTriple)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
            _noSinCos = noSinCos;
            _noDoubleTriple = noDoubleTriple;
        }

        #endregion constructors

        #region limits

        /// <summary>
        /// When the term contains var, the limit is pushed inside the function and the recursive
        /// result is wrapped in the function and power. When it does not, the term is simplified as
        /// a value, and only an undefined tan or cot gets a one-sided infinite answer. Any other
        /// undefined function returns an empty holder.
        /// </summary>
        public StepHolder evaluateLimit(string lim, string var)
        {
            var inLim = new StepHolder();

            if (cTrigTxt.hasVariable(var))
            {
                // startPoly/endPoly wrap every step of the inner limit, so each one renders as
                // type^power^( inner step )&, with the function kept around the changing argument.
                inLim.startPoly = "@" + cTrigTxt.type + "^" + cTrigTxt.power.str + "^(";
                inLim.endPoly = ")&";
                // LimitOper reads the limit from the marker string "LIMIT" + var + ":" + lim + ","
                // + inside + "ENDLIMIT". The inside is passed without the function, so only the
                // argument's limit is computed there.
                StepHolder recurLim = new LimitOper("LIMIT" + var + ":" + lim + "," + cTrigTxt.inside.str + "ENDLIMIT", probInfo).EvaluateLimit();
                inLim.merge(recurLim);
            }
            else
            {
                // With no var in the term, the limit is the term's own value, so a plain simplify
                // gives it. StepHolder.undefined then marks a value such as tan at an asymptote.
                inLim.merge(new PolyOper(cTrigTxt.str, probInfo).simplify());
                if (inLim.undefined)
                {
                    //tangent limits
                    string result = null;
                    string explain = null;
                    // The undefined simplify steps are thrown away before the infinite result is
                    // added. For functions other than tan and cot nothing is added afterward, so
                    // the result is empty.
                    inLim = new StepHolder();
                    if (cTrigTxt.isTan())
                    {
                        // For tan, approaching from the left ("^-") goes to +infinity, and every
                        // other limit string, including a two-sided one, is treated as from the
                        // right, which goes to -infinity.
                        if (lim.IndexOf("^-") >= 0)
                        {
                            result = "INFINITY";
                            explain = "The limit of #" + cTrigTxt.str + "# as #" + var + "# approaches #" + lim + "# from the negative side is #" + result + "#.";
                        }
                        else
                        {
                            result = "-INFINITY";
                            explain = "The limit of #" + cTrigTxt.str + "# as #" + var + "# approaches #" + lim + "# from the positive side is #" + result + "#.";
                        }
                        inLim.add(result, explain, "", "", false, false, false, false, "", 1);
                    }
                        //cotangent limits
                    else if (cTrigTxt.isCot())
                    {
                        // Cot is the mirror case: approaching from the right ("^+") goes to
                        // +infinity and everything else is treated as from the left, which goes
                        // to -infinity.
                        if (lim.IndexOf("^+") >= 0)
                        {
                            result = "INFINITY";
                            explain = "The limit of #" + cTrigTxt.str + "# as #" + var + "# approaches #" + lim + "# from the positive side is #" + result + "#.";
                        }
                        else
                        {
                            result = "-INFINITY";
                            explain = "The limit of #" + cTrigTxt.str + "# as #" + var + "# approaches #" + lim + "# from the negative side is #" + result + "#.";
                        }
                        inLim.add(result, explain, "", "", false, false, false, false, "", 1);
                    }
                }
            }

            return inLim;
        }

        #endregion limits

        #region simplify

        /// <summary>
        /// Builds a wrapper from the coefficient (without a bare 1), "@" + type, an optional
        /// "^power^" and the original parenthesis. Each simplification step of the argument then
        /// displays inside the unchanged function, and the whole result is reparsed into cTrigTxt.
        /// </summary>
        public StepHolder simplifyInside()
        {
            StepHolder inSteps = new StepHolder();

            //simplify inside
            inSteps.startPoly = cTrigTxt.frontTermNoOneStr().str + "@" + cTrigTxt.type;
            if (cTrigTxt.power.isNotOne)
            {
                inSteps.startPoly = inSteps.startPoly + "^" + cTrigTxt.power.str + "^";
            }
            if (cTrigTxt.hasParen)
            {
                inSteps.startPoly += cTrigTxt.getOpenParen;
                inSteps.endPoly = cTrigTxt.getCloseParen + "&";
            }
            else
            {
                inSteps.endPoly = "&";
            }
            StepHolder simplifiedInsideStep = new StepHolder();
            // Arguments that are one character long once the front operator is removed (for
            // example "x" or "2") are not simplified, and simplifiedInsideStep stays empty.
            if (cTrigTxt.inside.removeFrontOper().Length > 1)
                simplifiedInsideStep = new PolyOper(cTrigTxt.inside.str, probInfo).simplify();
            // For a single non-negative argument whose simplified first term is also non-negative,
            // the leading sign is stripped from the steps so the function shows "(x)" rather than
            // "(+x)". Because & does not short-circuit, the PolyStr on the last step is built even
            // when the first tests fail.
            if (cTrigTxt.inside.numberOfTerms == 1 && !cTrigTxt.inside.getExpr(0).isNegative &
                !new PolyStr(simplifiedInsideStep.last).getExpr(0).isNegative) simplifiedInsideStep.removeFrontOper();
            inSteps.merge(simplifiedInsideStep);
            // cTrigTxt is replaced only when a step was produced. Otherwise the term stays as it
            // was.
            if (inSteps.last != "")
            {
                cTrigTxt = new TrigTermStr(inSteps.last);
            }
            return inSteps;
        }

        /// <summary>
        /// The order matters. Nested functions are resolved first and may turn the term into
        /// something with no trig in it. The argument is simplified next, then the angle formulas
        /// get a chance, then conversion to sin/cos and the per-function simplifier, and finally
        /// sum/difference expansion.
        /// </summary>
        public StepHolder simplify()
        {
            StepHolder returnSteps = new StepHolder();
            //check if in the form trigFunction(trigFunction(function))
            returnSteps.merge(nestedTrigFunction());
            // nestedTrigFunction can reduce, say, sin(arcsin(x)) to x. Once the term has no trig
            // function left, none of the later steps apply.
            if (!cTrigTxt.hasTrig)
            {
                return returnSteps;
            }
            returnSteps.merge(simplifyInside());
            if (returnSteps.problemComplete) return returnSteps;
            if (returnSteps.indeterminateForm) return returnSteps;
            //check for double and triple angle formulas
            if (!_noDoubleTriple & !probInfo.insertedDoubleAngle)
            {
                StepHolder tempRtrn = doubleTripleAngleFormulas();
                if (tempRtrn.last != "")
                {
                    returnSteps.merge(tempRtrn);
                    return returnSteps;
                }
            }

            // convertToSinCos adds a display step but does not change cTrigTxt, so the dispatch
            // below still uses the original function type and string. For example, tan(x) gets a
            // sin/cos step and then TanOper.simplify.
            if (!_noSinCos)
            {
                //change trig functions into sin and cos functions
                returnSteps.merge(convertToSinCos());
            }
            // Each function shares an operator with its inverse, and the first matching test wins.
            // A type accepted by none of these tests, such as a hyperbolic function, adds nothing
            // here.
            if (cTrigTxt.isSin() | cTrigTxt.isArcSin())
            {
                returnSteps.merge(new SinOper(cTrigTxt.str, probInfo).simplify());
            }
            else if (cTrigTxt.isCos() | cTrigTxt.isArcCos())
            {
                returnSteps.merge(new CosOper(cTrigTxt.str, probInfo).simplify());
            }
            else if (cTrigTxt.isTan() | cTrigTxt.isArcTan())
            {
                returnSteps.merge(new TanOper(cTrigTxt.str, probInfo).simplify());
            }
            else if (cTrigTxt.isCsc() | cTrigTxt.isArcCsc())
            {
                returnSteps.merge(new CscOper(cTrigTxt.str, probInfo).simplify());
            }
            else if (cTrigTxt.isSec() | cTrigTxt.isArcSec())
            {
                returnSteps.merge(new SecOper(cTrigTxt.str, probInfo).simplify());
            }
            else if (cTrigTxt.isCot() | cTrigTxt.isArcCot())
            {
                returnSteps.merge(new CotOper(cTrigTxt.str, probInfo).simplify());
            }
            else if (cTrigTxt.isCis())
            {
                returnSteps.merge(new CisOper(cTrigTxt.str, probInfo).simplify());
            }

            // Sum/difference expansion runs last and is governed by the same flag as the
            // double/triple angle step.
            if (returnSteps.problemComplete) return returnSteps;
            if (!_noDoubleTriple)
            {
                returnSteps.merge(sumDifference());
            }
            return returnSteps;
        } //simplify()

        /// <summary>
        /// Expands a function of a sum, such as sin(a+b), through the operator's sumDiff. It needs
        /// at least two terms in the argument, no infinity, and probInfo.noExpandTrig off. Only
        /// sin, cos, tan, sec and cot are dispatched; any other type returns an empty holder.
        /// </summary>
        public StepHolder sumDifference()
        {
            StepHolder sumDiff = new StepHolder();
            if (cTrigTxt.inside.numberOfTerms >= 2 & !cTrigTxt.hasInfinity &
                !probInfo.noExpandTrig)
            {
                //sin((b+a))
                if (cTrigTxt.isSin())
                {
                    sumDiff.merge(new SinOper(cTrigTxt.str, probInfo).sumDiff());
                }
                else if (cTrigTxt.isCos())
                {
                    sumDiff.merge(new CosOper(cTrigTxt.str, probInfo).sumDiff());
                }
                else if (cTrigTxt.isTan())
                {
                    sumDiff.merge(new TanOper(cTrigTxt.str, probInfo).sumDiff());
                }
                else if (cTrigTxt.isSec())
                {
                    sumDiff.merge(new SecOper(cTrigTxt.str, probInfo).sumDiff());
                }
                else if (cTrigTxt.isCot())
                {
                    sumDiff.merge(new CotOper(cTrigTxt.str, probInfo).sumDiff());
                }
            }
            return sumDiff;
        } //sumDifference

        /// <summary>
        /// Applies the half angle rewrite to sin, cos or tan through each operator's halfAngle().
        /// Unlike doubleTripleAngleFormulas, it does not replace cTrigTxt or set any flag on
        /// probInfo.
        /// </summary>
        public StepHolder HalfAngle()
        {
            StepHolder half = new StepHolder();
            if (!cTrigTxt.hasInfinity & !probInfo.noExpandTrig)
            {
                if (cTrigTxt.isSin())
                {
                    half.merge(new SinOper(cTrigTxt.str, probInfo).halfAngle());
                }
                else if (cTrigTxt.isCos())
                {
                    half.merge(new CosOper(cTrigTxt.str, probInfo).halfAngle());
                }
                else if (cTrigTxt.isTan())
                {
                    half.merge(new TanOper(cTrigTxt.str, probInfo).halfAngle());
                }
            }
            return half;
        } //HalfAngle

        #endregion simplify

        #region derivatives

        /// <summary>
        /// If the argument is not exactly var, or the power is not one, chainRule from the base
        /// class builds the steps and they are returned unchanged. Otherwise a table of derivatives
        /// applies, and a constant coefficient is multiplied back in afterward.
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName,
            string firstStepStartStr)
        {
            StepHolder dStep = new StepHolder();
            var derived = "";
            string expl = "";
            //chain rule if needed
            if (cTrigTxt.inside.replaceFrontPlus() != var | cTrigTxt.power.isNotOne)
            {
                dStep.merge(this.chainRule(new CompoundExprStr(cTrigTxt.str), cTrigTxt.type, var, implicitIdent,
                    cTrigTxt.inside, cTrigTxt.power, usedName));
            }
            // This branch is taken when chainRule produced nothing, normally because the argument
            // is var and the power is one. So the inverse-function formulas below can use var
            // directly in place of the argument.
            if (dStep.last == "")
            {
                if (cTrigTxt.isSin())
                {
                    derived = "+@cos" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isArcSin())
                {
                    // "~;2;(...)~" is the square-root form, as the formulas in findTriangle show.
                    // This is d/dx arcsin(x) = 1/sqrt(1-x^2). The other inverse rows follow the
                    // usual table, with signs such as the minus on arccos and arccot.
                    derived = "+1/~;2;(1-" + var + "^+2^)~";
                }
                else if (cTrigTxt.isCos())
                {
                    derived = "-@sin" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isArcCos())
                {
                    derived = "-1/~;2;(1-" + var + "^+2^)~";
                }
                else if (cTrigTxt.isTan())
                {
                    derived = "+@sec^+2^" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isArcTan())
                {
                    derived = "+1/(" + var + "^+2^+1)";
                }
                else if (cTrigTxt.isCsc())
                {
                    derived = "-@csc" + cTrigTxt.insideWithParen() + "&@cot" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isArcCsc())
                {
                    derived = "-1/" + var + "~;2;(" + var + "^+2^-1)~";
                }
                else if (cTrigTxt.isSec())
                {
                    derived = "+@sec" + cTrigTxt.insideWithParen() + "&@tan" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isArcSec())
                {
                    derived = "+1/" + var + "~;2;(" + var + "^+2^-1)~";
                }
                else if (cTrigTxt.isCot())
                {
                    derived = "-@csc^+2^" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isArcCot())
                {
                    derived = "-1/(" + var + "^+2^+1)";
                }
                else if (cTrigTxt.isSinh())
                {
                    // For hyperbolic functions a power of exactly "-1" is read as the inverse
                    // function. So sinh^-1 gets 1/sqrt(x^2+1), while any other power (only one can
                    // reach here) gets the ordinary derivative, written with the markup names as
                    // they stand.
                    if (cTrigTxt.power.str == "-1")
                        derived = "+1/~;2;(" + var + "^+2^+1)~";
                    else
                        derived = "+@coh" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isCosh())
                {
                    if (cTrigTxt.power.str == "-1")
                        derived = "+1/~;2;(" + var + "^+2^-1)~";
                    else
                        derived = "+@sih" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isTanh())
                {
                    if (cTrigTxt.power.str == "-1")
                        derived = "+1/(1-" + var + "^+2^)";
                    else
                        derived = "+@seh^+2^" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isCsch())
                {
                    if (cTrigTxt.power.str == "-1")
                        derived = "-1/" + var + "~;2;(" + var + "^+2^+1)~";
                    else
                        derived = "-@csh" + cTrigTxt.insideWithParen() + "&@cth" + cTrigTxt.insideWithParen() +
                                  "&";
                }
                else if (cTrigTxt.isSech())
                {
                    if (cTrigTxt.power.str == "-1")
                        derived = "-1/" + var + "~;2;(1-" + var + "^+2^)~";
                    else
                        derived = "-@seh" + cTrigTxt.insideWithParen() + "&@tah" + cTrigTxt.insideWithParen() + "&";
                }
                else if (cTrigTxt.isCoth())
                {
                    if (cTrigTxt.power.str == "-1")
                        derived = "+1/(1-" + var + "^+2^)";
                    else
                        derived = "-@csh^+2^" + cTrigTxt.insideWithParen() + "&";
                }
                // A coefficient containing var is not handled here. A constant coefficient is put
                // back in: if the term or its derivative is negative, the derivative's sign
                // operator goes first and the numerator coefficient is placed inside the
                // parentheses with the rest. For example, 3cos(x) gives "-@sin(x)&" and then "-("
                // + coefficient + "@sin(x)&)".
                if (!cTrigTxt.frontExpr.isOne() & !cTrigTxt.frontExpr.hasVariable(var))
                {
                    CompoundExprStr derivCompoundExpr = new CompoundExprStr(derived);
                    if (cTrigTxt.isNegative | derivCompoundExpr.isNegative)
                    {
                        derived = derivCompoundExpr.oper + "(" + cTrigTxt.numerator.frontTerm.str +
                                  derivCompoundExpr.removeFrontOper() + ")";
                    }
                    else
                    {
                        derived = cTrigTxt.numerator.frontTerm.str + "(" + derivCompoundExpr.str + ")";
                    }
                    // For a fractional coefficient such as 3/4, the denominator's front term is
                    // divided back in after the numerator was multiplied in above.
                    if (cTrigTxt.IsFraction)
                    {
                        derived = derived + "/" + cTrigTxt.denominator.frontTerm.str;
                    }
                }
                expl = "The derivative of " + "#" + cTrigTxt.str + "#" + " is " + "#" + derived + "#.";
                // The startPoly prefix makes the single result step read as "d/dx
                // term=derivative".
                dStep.startPoly = "d/d" + var + " " + cTrigTxt.str + "=";
                dStep.add(derived, expl, "", "", false, false, false, false, "", 1);
            } //else It was a chain rule
            return dStep;
        } //derivative

        #endregion derivatives

        #region convert to sin cos
        /// <summary>
        /// csc and sec are flipped with invert(). tan and cot are written as a quotient of sin and
        /// cos, with the coefficient kept in front and the power applied to both factors, so
        /// tan^2(x) becomes sin^2(x)/cos^2(x). Any other type adds no step, and cTrigTxt is never
        /// changed.
        /// </summary>
        public StepHolder convertToSinCos()
        {
            StepHolder cnvrt = new StepHolder();
            string answer = "";
            if (cTrigTxt.isCsc() | cTrigTxt.isSec())
            {
                answer = cTrigTxt.invert(); //flip the trig function
            } //sec(x)=(1|cos(x))
            else if (cTrigTxt.isTan())
            {
                answer = cTrigTxt.frontTerm().str + "@sin^" + cTrigTxt.power.str + "^" + cTrigTxt.insideWithParen() +
                         "&/@cos^" + cTrigTxt.power.str + "^" + cTrigTxt.insideWithParen() + "&";
            }
            else if (cTrigTxt.isCot())
            {
                answer = cTrigTxt.frontTerm().str + "@cos^" + cTrigTxt.power.str + "^" + cTrigTxt.insideWithParen() +
                         "&/@sin^" + cTrigTxt.power.str + "^" + cTrigTxt.insideWithParen() + "&";
            }
            if (answer != "")
            {
                cnvrt.add(answer, "Convert the " + "#" + cTrigTxt.str + "#" +
                                  " to its #sin/cos# equivalent.", "", "", false, false, false, false, "", 1);
            }
            return cnvrt;
        } //to_sinCos
        #endregion convert to sin cos

        #region double and triple angle
        /// <summary>
        /// Looks at the single term inside the function, which must contain a variable. A whole
        /// coefficient divisible by 3 uses the triple angle formula, one divisible by 2 uses the
        /// double angle formula, and an even denominator (or forceHalfAngle) uses the half angle
        /// formula. Because divisibility by 3 is tested first, sin(6x) is treated as a triple angle
        /// of 2x, not a double angle of 3x.
        /// </summary>
        public StepHolder doubleTripleAngleFormulas(bool forceHalfAngle)
        {
            StepHolder dtaf = new StepHolder();

            string replacedInside = null;

            if (cTrigTxt.hasSingleInside & cTrigTxt.inside.hasVariableNoConst)
            {
                //look if from a double angle formula
                CompoundExprStr insSingle = cTrigTxt.singleInsideExpr;
                StepHolder dblTpl = new StepHolder();
                // & binds tighter than &&, so this is (coefficient non-zero and divisible by 3)
                // and denominator one. A zero coefficient never matches, and neither does a
                // fraction such as 3x/2, which instead reaches the half angle test.
                if (!insSingle.numerator.frontTerm.isZero &
                    insSingle.numerator.frontTerm.valu.ToDouble() % 3 == 0 && insSingle.denominator.frontTerm.isOne)
                {
                    //triple angle formula
                    if (insSingle.numerator.frontTerm.vars != "")
                    {
                        // The new argument is the coefficient divided by 3 in front of the
                        // variables. Exactly 3x gives just "x", 9x gives "3x", and a constant 6
                        // with no variables gives "2".
                        if (insSingle.numerator.frontTerm.valu.ToDouble() != 3)
                        {
                            replacedInside = Convert.ToString(insSingle.numerator.frontTerm.valu.ToDouble() / 3) +
                                             insSingle.numerator.frontTerm.vars;
                        }
                        else
                        {
                            replacedInside = insSingle.numerator.frontTerm.vars;
                        }
                    }
                    else
                    {
                        replacedInside = Convert.ToString(insSingle.numerator.frontTerm.valu.ToDouble() / 3);
                    }
                    // When the original argument had parentheses, they are kept around the reduced
                    // argument with a leading "+" added. Otherwise the leading plus is replaced,
                    // so the argument is in the form the operators' tripleAngle/doubleAngle
                    // expect.
                    if (new ExprStr(cTrigTxt.insideWithParen()).hasParen)
                    {
                        replacedInside = cTrigTxt.getOpenParen + new ExprStr(replacedInside).addplus() +
                                         cTrigTxt.getCloseParen;
                    }
                    else
                    {
                        replacedInside = new ExprStr(replacedInside).replaceFrontPlus();
                    }
                    // Only sin, cos and tan have triple angle formulas here. Any other type leaves
                    // dblTpl empty, so no rewrite happens.
                    if (cTrigTxt.isSin())
                    {
                        dblTpl = new SinOper(probInfo).tripleAngle(replacedInside);
                    }
                    else if (cTrigTxt.isCos())
                    {
                        dblTpl = new CosOper(probInfo).tripleAngle(replacedInside);
                    }
                    else if (cTrigTxt.isTan())
                    {
                        dblTpl = new TanOper(probInfo).tripleAngle(replacedInside);
                    }
                }
                else if (!insSingle.numerator.frontTerm.isZero &
                         insSingle.numerator.frontTerm.valu.ToDouble() % 2 == 0 && insSingle.denominator.frontTerm.isOne)
                {
                    //double angle formula
                    if (insSingle.numerator.frontTerm.vars != "")
                    {
                        if (insSingle.numerator.frontTerm.valu.ToDouble() != 2)
                        {
                            replacedInside = Convert.ToString(insSingle.numerator.frontTerm.valu.ToDouble() / 2) +
                                             insSingle.numerator.frontTerm.vars;
                        }
                        else
                        {
                            replacedInside = insSingle.numerator.frontTerm.vars;
                        }
                    }
                    else
                    {
                        replacedInside = Convert.ToString(insSingle.numerator.frontTerm.valu.ToDouble() / 2);
                    }
                    if (new ExprStr(cTrigTxt.insideWithParen()).hasParen)
                    {
                        replacedInside = cTrigTxt.getOpenParen + new ExprStr(replacedInside).addplus() +
                                         cTrigTxt.getCloseParen;
                    }
                    else
                    {
                        replacedInside = new ExprStr(replacedInside).replaceFrontPlus();
                    }
                    // The double angle is dispatched for sin, cos, tan, cot (through
                    // cotDoubleAngle) and csc. CscOper.doubleAngle receives the whole term string
                    // rather than the halved argument.
                    if (cTrigTxt.isSin())
                    {
                        dblTpl = new SinOper(probInfo).doubleAngle(replacedInside);
                    }
                    else if (cTrigTxt.isCos())
                    {
                        dblTpl = new CosOper(probInfo).doubleAngle(replacedInside);
                    }
                    else if (cTrigTxt.isTan())
                    {
                        dblTpl = new TanOper(probInfo).doubleAngle(replacedInside);
                    }
                    else if (cTrigTxt.isCot())
                    {
                        dblTpl = cotDoubleAngle(replacedInside);
                    }
                    else if (cTrigTxt.isCsc()) {
                        dblTpl = new CscOper(cTrigTxt.str, probInfo).doubleAngle();
                    }
                }
                else if (forceHalfAngle | !insSingle.numerator.frontTerm.isZero &
                         insSingle.denominator.frontTerm.valu.ToDouble() % 2 == 0)
                {
                    //half angle formula
                    replacedInside = new PolyOper("2*" + insSingle.str, probInfo).simplify().last;
                    if (cTrigTxt.isSin())
                    {
                        dblTpl = new SinOper(probInfo).halfAngle(replacedInside);
                    }
                    else if (cTrigTxt.isCos())
                    {
                        dblTpl = new CosOper(probInfo).halfAngle(replacedInside);
                    }
                    else if (cTrigTxt.isTan())
                    {
                        dblTpl = new TanOper(probInfo).halfAngle(replacedInside);
                    }
                    else if (cTrigTxt.isCot())
                    {
                        // cot(θ/2)=(1+cos(θ))/sin(θ), with θ the doubled argument.
                        dblTpl.add("(1+@cos(" + replacedInside + ")&)/@sin(" + replacedInside + ")&", "Simplify the expression using the half angle formula.");
                    }
                }
                // Wraps the rewritten function so the coefficient and power of the original term
                // stay around it. 3sin^2(2x) becomes 3( … )^2^. With only a power, the front term
                // and parenthesis come before it. When both coefficient and power are one, no
                // wrapper is added.
                if (!cTrigTxt.frontTerm().isOne)
                {
                    dtaf.startPoly = cTrigTxt.frontTerm().str + "(";
                    dtaf.endPoly = ")";
                    if (cTrigTxt.power.isNotOne)
                    {
                        dtaf.endPoly = dtaf.endPoly + "^" + cTrigTxt.power.str + "^";
                    }
                }
                else if (cTrigTxt.power.isNotOne)
                {
                    dtaf.startPoly = cTrigTxt.frontTerm().str + "(";
                    dtaf.endPoly = ")^" + cTrigTxt.power.str + "^";
                }
                dtaf.merge(dblTpl);
            }
            // A non-empty result marks probInfo.replacedDoubleAngle and becomes the new cTrigTxt,
            // so the caller's next steps act on the expanded form.
            if (dtaf.last != "")
            {
                probInfo.replacedDoubleAngle = true;
                cTrigTxt = new TrigTermStr(dtaf.last);
            }
            return dtaf;
        }

        public StepHolder doubleTripleAngleFormulas()
        {
            return doubleTripleAngleFormulas(false);
        }

        /// <summary>
        /// Uses cot(2θ) = (cot θ − tan θ)/2. Check with θ = π/8: cot(π/8) ≈ 2.414 and tan(π/8) ≈
        /// 0.414, so (2.414 − 0.414)/2 = 1 = cot(π/4).
        /// </summary>
        public StepHolder cotDoubleAngle(string inside)
        {
            string ans = null;
            StepHolder cotS = new StepHolder();
            ans = "(@cot(" + inside + ")&-@tan(" + inside + ")&)/2";
            cotS.add(ans, "Simplify the expression using the double-angle formula.", "", "", false, false, false, false,
                "", 1);
            return cotS;
        }

        #endregion double and triple angle

        /// <summary>
        /// A function and its inverse go to the same operator's inverse(), which works on the whole
        /// term string. The first matching pair wins, and any other type returns an empty holder.
        /// </summary>
        public StepHolder inverseTrigVal(CompoundExprStr inVal)
        {
            StepHolder ivtAns = new StepHolder();
            if (cTrigTxt.isArcSin() | cTrigTxt.isSin())
            {
                ivtAns.merge(new SinOper(cTrigTxt.str, probInfo).inverse());
            }
            else if (cTrigTxt.isArcCos() | cTrigTxt.isCos())
            {
                ivtAns.merge(new CosOper(cTrigTxt.str, probInfo).inverse());
            }
            else if (cTrigTxt.isArcTan() | cTrigTxt.isTan())
            {
                ivtAns.merge(new TanOper(cTrigTxt.str, probInfo).inverse());
            }
            else if (cTrigTxt.isArcCsc() | cTrigTxt.isCsc())
            {
                ivtAns.merge(new CscOper(cTrigTxt.str, probInfo).inverse());
            }
            else if (cTrigTxt.isSec() | cTrigTxt.isArcSec())
            {
                ivtAns.merge(new SecOper(cTrigTxt.str, probInfo).inverse());
            }
            else if (cTrigTxt.isCot() | cTrigTxt.isArcCot())
            {
                ivtAns.merge(new CotOper(cTrigTxt.str, probInfo).inverse());
            }
            return ivtAns;
        }

        #region Graphing Trig Functions

        /// <summary>
        /// Reads the term as a·f(b·x − c) + d and builds steps for amplitude, period, phase shift
        /// and vertical shift, followed by a summary. A two-term input takes its trig term as the
        /// function and the other term as d. More than two terms returns nothing, and a single term
        /// has d = +0. The trig term found here replaces cTrigTxt.
        /// </summary>
        public StepHolder findPeriodPhaseAmplitude(bool periodOnly)
        {
            StepHolder periodSteps = new StepHolder();

            string periodS = null;
            string shiftS = null;
            string ampS;
            string perShiftS;
            string shiftPeriodS;
            string vertSShift = "";
            string b;
            //determine the variable too
            PolyStr tempVal = new PolyStr(cTrigTxt.str);
            // If neither of the two terms contains trig, cTrigTxt is left as the whole input and
            // vertSShift stays "".
            if (tempVal.numberOfTerms == 2)
            {
                if (tempVal.getExpr(0).hasTrig)
                {
                    cTrigTxt = new TrigTermStr(tempVal.getExpr(0).str);
                    vertSShift = tempVal.getExpr(1).str;
                }
                else if (tempVal.getExpr(1).hasTrig)
                {
                    cTrigTxt = new TrigTermStr(tempVal.getExpr(1).str);
                    vertSShift = tempVal.getExpr(0).str;
                }
            }
            else if (tempVal.numberOfTerms > 2)
            {
                return periodSteps;
            }
            else
            {
                vertSShift = "+0";
            }
            // Only an argument that FindDegreeLagrange reports as degree 1 or -1 in its first
            // non-constant variable, and a term with exactly one such variable, gets any steps.
            // Otherwise the holder stays empty.
            int degreePervariable = cTrigTxt.inside.FindDegreeLagrange(cTrigTxt.inside.getVarNoConstants(0), 1);
            if (degreePervariable == 1 || degreePervariable == -1)
            {
                if (cTrigTxt.inside.hasVariable() & cTrigTxt.VarListNoConstantsA().Count == 1)
                {
                    //get the values for b, c, and d
                    string var = cTrigTxt.varListNoConstants(0);
                    if (cTrigTxt.inside.numberOfTerms == 2)
                    {
                        // Because the form is b·x − c, c is the second argument term with its sign
                        // changed: 2x − π gives c = +π. An argument of one term has c = +0.
                        shiftS = cTrigTxt.inside.getExpr(1).changeSign().str;
                    }
                    else
                    {
                        shiftS = "+0";
                    }
                    // b is the first argument term with the variable removed. A bare x leaves ""
                    // or "+", which is read as +1.
                    perShiftS = cTrigTxt.inside.getExpr(0).getExprExceptVar(var).str;
                    if (perShiftS == "" | perShiftS == "+")
                    {
                        perShiftS = "+1";
                    }
                    if (cTrigTxt.frontExpr.isOne())
                    {
                        ampS = "+1";
                    }
                    else if (cTrigTxt.frontExpr.isNegOne())
                    {
                        ampS = "-1";
                    }
                    else
                    {
                        ampS = new ExprStr(cTrigTxt.frontExpr.str).cleanFraction();
                    }
                    ProbStep formStep = new ProbStep();
                    formStep.Add(new Explanation("Use the form {0} to find the variables used to find the amplitude, period, phase shift, and vertical shift.",
                        "a@" + cTrigTxt.type + "(b" + var + "-c)&+d"));
                    formStep.Add(new Explanation("{0}", "a=" + ampS));
                    formStep.Add(new Explanation("{0}", "b=" + perShiftS));
                    formStep.Add(new Explanation("{0}", "c=" + shiftS));
                    formStep.Add(new Explanation("{0}", "d=" + vertSShift));
                    periodSteps.Add(formStep);
                    StepHolder periodStep = new StepHolder();
                    StepHolder ampStep = new StepHolder();
                    StepHolder shiftStep = new StepHolder();
                    StepHolder verticalStep = new StepHolder();
                    string periodFound;
                    // tan and cot have half the period of the other four functions, and
                    // probInfo.forceDegrees switches the numerator between degrees and the radian
                    // form.
                    periodFound = probInfo.forceDegrees
                                  ? cTrigTxt.type == "tan" || cTrigTxt.type == "cot" ? "180" : "360"
                                  : cTrigTxt.type == "tan" || cTrigTxt.type == "cot" ? "`" : "2`"; //pi or 2pi
                    periodStep.add(periodFound + "/|b|",
                        "The period of the function can be calculated using #" + periodFound + "/|b|#.", "", "");
                    periodS = periodFound + "/|b|";
                    b = periodFound + "/|" + perShiftS + "|";
                    periodStep.add(b, "Replace #b# with #" + perShiftS + "# in the formula for period.", "", "");
                    // Worked through for 3sin(2x − π) + 1: a = 3, b = 2, c = π, d = 1. The period
                    // 2π/|2| simplifies to π, and the phase shift π/2 is computed below.
                    periodStep.merge(new PolyOper(b, probInfo).simplify(), "Solve the equation.");
                    var test = new ExprStr(ampS);
                    // Amplitude is |a|. A negative number or a fraction of numbers is multiplied
                    // by -1, so a = −3 gives 3. A symbolic a keeps its sign.
                    if (test.IsNumeric() || (test.IsFraction && test.numerator.IsNumeric() && test.denominator.IsNumeric())) {
                        if (test.isNegative) {
                            ampS = new PolyOper("-1*" + ampS, probInfo).simplify().last;
                        }
                    }


                    // tan, cot, sec and csc have no maximum or minimum, so their amplitude is
                    // reported as "None" whatever a is.
                    if (cTrigTxt.type == "tan" || cTrigTxt.type == "cot" || cTrigTxt.type == "sec" ||
                        cTrigTxt.type == "csc")
                    {
                        ampS = "None";
                    }
                    if (ampS == "None")
                    {
                        b = "Since the graph of the function #" + cTrigTxt.type +
                            "# does not have a maximum or minimum value, there can be no value for the amplitude.";
                    }
                    else
                    {
                        b = "Find the amplitude (#|a|#).";
                    }
                    ampStep.add(ampS, b, "", "");

                    shiftPeriodS = "c/b";
                    shiftStep.add(shiftPeriodS, "The phase shift of the function can be calculated from #" + shiftPeriodS + "#.", "", "");
                    b = "(" + shiftS + ")/(" + perShiftS + ")";
                    shiftStep.add(b, "Replace the values of #c# and #b# in the equation for phase shift.", "", "");
                    shiftStep.merge(new PolyOper(b, probInfo).simplify());
                    verticalStep.add(vertSShift, "Find the vertical shift (#d#).", "", "");
                    verticalStep.merge(new PolyOper(vertSShift, probInfo).simplify());
                    // With periodOnly the caller receives only the period steps, built before the
                    // labelled sections and the summary are added.
                    if (periodOnly) return periodStep;

                    // startPoly is set before each merge so that section's steps carry the label,
                    // and it is reset to "" afterward so the summary step is not prefixed.
                    periodSteps.startPoly = "Amplitude: ";
                    periodSteps.merge(ampStep);

                    periodSteps.startPoly = "Period: ";
                    periodSteps.merge(periodStep, "Find the period using the formula #" + periodS + "#.");

                    periodSteps.startPoly = "Phase Shift: ";
                    periodSteps.merge(shiftStep, "Find the phase shift using the formula #c/b#.");

                    periodSteps.startPoly = "Vertical Shift: ";
                    periodSteps.merge(verticalStep);
                    periodSteps.startPoly = "";

                    //final summary
                    var d = new ProbStep();
                    d.Add(new Explanation("List the properties of the trigonometric function."));
                    d.Add(ampStep.last == "None" ? new Explanation("Amplitude: None") : new Explanation("Amplitude: {0}", ampStep.last));
                    d.Add(periodStep.last == "None" ? new Explanation("Period: None") : new Explanation("Period: {0}", periodStep.last));
                    var shiftPeriod = new ExprStr(shiftStep.last);
                    // The phase shift c/b is to the right when positive and to the left when
                    // negative. In the example, π/2 gives "π/2 to the right".
                    d.Add(new Explanation("Phase Shift: {0} ({1} to the " + (shiftPeriod.isNegative ? "left" : "right") + ")", shiftStep.last, shiftPeriod.absNoSign()));
                    d.Add(new Explanation("Vertical Shift: {0}", verticalStep.last));
                    periodSteps.Add(d);
                }
            }
            return periodSteps;
        }

        #endregion Graphing Trig Functions

        /// <summary>
        /// Handles a function whose argument is itself a single trig term with coefficient one. An
        /// inner arcsin, arccos or arctan under another function is evaluated with a right
        /// triangle. Otherwise a function next to its own inverse cancels, with
        /// arcsin/arctan/arccsc and arccos/arccot/arcsec checked against their restricted ranges.
        /// cTrigTxt is replaced with the answer.
        /// </summary>
        public StepHolder nestedTrigFunction()
        {
            StepHolder nested = new StepHolder();

            // Removing the inner term's text from the string leaves only the outer function. It is
            // used only for its has* flags, which tell the outer function apart from the inner
            // one.
            TrigTermStr combinedTrig = cTrigTxt.inside.str == "" ?
                cTrigTxt :
                new TrigTermStr(cTrigTxt.str.Replace(cTrigTxt.inside.getExpr(0).str, ""));

            if (cTrigTxt.inside.hasTrig && cTrigTxt.inside.numberOfTerms == 1)
            {
                if (cTrigTxt.inside.getExpr(0).frontExpr.isOne())
                {
                    if (cTrigTxt.inside.getExpr(0).hasArcCos || cTrigTxt.inside.getExpr(0).hasArcSin ||
                        cTrigTxt.inside.getExpr(0).hasArcTan)
                    {
                        // An outer arcsin, arccos or arctan takes neither the triangle path nor
                        // the simple case below. The return at the end of this block is reached
                        // whenever the inner term is one of the three inverses.
                        if ((!combinedTrig.hasArcCos) & (!combinedTrig.hasArcSin) & (!combinedTrig.hasArcTan))
                        {
                            TrigTermStr oTrig = new TrigTermStr(cTrigTxt.inside.str);
                            TriangleData td = findTriangle(cTrigTxt.inside.str);
                            // The triangle is used only when no side comes out as "0". arcsin(1)
                            // gives adjacent = sqrt(1 − 1) = 0, so no steps are made and an empty
                            // holder is returned.
                            if ((td.adj != "0") && (td.opp != "0") && (td.hyp != "0"))
                            {
                                string ansVal = "";

                                var Opposite = new WordLiteral("Opposite", null, null, null);
                                var Adjacent = new WordLiteral("Adjacent", null, null, null);
                                var Hypotenuse = new WordLiteral("Hypotenuse", null, null, null);

                                ProbStep w;
                                if (oTrig.hasArcSin)
                                {
                                    w = new ProbStep();
                                    w.Add(new Explanation("The equation for sine is {0}. The inside trig function is {1}, which means {2}. Comparing {0} with {2}, find {3} and {4}. Then, using the pythagorean theorem, find {5}.",
                                        new Equality(new Sin(new Variable("A"), true), new Fraction(Opposite, Hypotenuse)),
                                        oTrig.str, new Equality(new Sin(new Variable("A"), true), SolverParser.MakeNode(oTrig.inside.str)),
                                        new Equality(Opposite, SolverParser.MakeNode(td.opp)), new Equality(Hypotenuse, SolverParser.MakeNode(td.hyp)), new Equality(Adjacent, SolverParser.MakeNode(td.adj))));
                                    w.Add(new Explanation("{0}", new Equality(Opposite, SolverParser.MakeNode(td.opp))));
                                    w.Add(new Explanation("{0}", new Equality(Adjacent, SolverParser.MakeNode(td.adj))));
                                    w.Add(new Explanation("{0}", new Equality(Hypotenuse, SolverParser.MakeNode(td.hyp))));
                                    nested.Add(w);
                                }
                                else if (oTrig.hasArcCos) {
                                    w = new ProbStep();
                                    w.Add(new Explanation("The equation for cosine is {0}. The inside trig function is {1}, which means {2}. Comparing {0} with {2}, find {3} and {4}. Then, using the pythagorean theorem, find {5}.",
                                        new Equality(new Cos(new Variable("A"), true), new Fraction(Adjacent, Hypotenuse)),
                                        oTrig.str, new Equality(new Cos(new Variable("A"), true), SolverParser.MakeNode(oTrig.inside.str)),
                                        new Equality(Adjacent, SolverParser.MakeNode(td.adj)), new Equality(Hypotenuse, SolverParser.MakeNode(td.hyp)), new Equality(Opposite, SolverParser.MakeNode(td.opp))));
                                    w.Add(new Explanation("{0}", new Equality(Adjacent, SolverParser.MakeNode(td.adj))));
                                    w.Add(new Explanation("{0}", new Equality(Opposite, SolverParser.MakeNode(td.opp))));
                                    w.Add(new Explanation("{0}", new Equality(Hypotenuse, SolverParser.MakeNode(td.hyp))));
                                    nested.Add(w);
                                }
                                else if (oTrig.hasArcTan) {
                                   w = new ProbStep();
                                    w.Add(new Explanation("The equation for tangent is {0}. The inside trig function is {1}, which means {2}. Comparing {0} with {2}, find {3} and {4}. Then, using the pythagorean theorem, find {5}.",
                                        new Equality(new Tan(new Variable("A"), true), new Fraction(Opposite, Adjacent)),
                                        oTrig.str, new Equality(new Tan(new Variable("A"), true), SolverParser.MakeNode(oTrig.inside.str)),
                                        new Equality(Opposite, SolverParser.MakeNode(td.opp)), new Equality(Adjacent, SolverParser.MakeNode(td.adj)), new Equality(Hypotenuse, SolverParser.MakeNode(td.hyp))));
                                    w.Add(new Explanation("{0}", new Equality(Opposite, SolverParser.MakeNode(td.opp))));
                                    w.Add(new Explanation("{0}", new Equality(Adjacent, SolverParser.MakeNode(td.adj))));
                                    w.Add(new Explanation("{0}", new Equality(Hypotenuse, SolverParser.MakeNode(td.hyp))));
                                    nested.Add(w);
                                }

                                // The outer function picks the ratio, checked in the order sin,
                                // cos, sec, csc, cot, tan, and the first true flag wins. For
                                // sin(arctan(3/4)), findTriangle gives opposite 3, adjacent 4 and
                                // hypotenuse sqrt(9 + 16) = 5, so the answer is 3/5.
                                // lastOrOriginal is given the raw ratio text.
                                if (cTrigTxt.hasSin)
                                {
                                    ansVal =
                                        new PolyOper(td.opp + "/" + td.hyp, probInfo).simplify()
                                            .lastOrOriginal(td.opp + "/" + td.hyp);

                                    w = new ProbStep();
                                    w.Add(new Explanation("Substitute in the known variables for the equation {0}.", new Equality(new Sin(new Variable("A"), true), new Fraction(Opposite, Hypotenuse))));
                                    w.Add(new Explanation("{0}", new Equality(new Sin(new Variable("A"), true), new Fraction(SolverParser.MakeNode(td.opp), SolverParser.MakeNode(td.hyp)))));
                                    nested.Add(w);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Simplify."));
                                    w.Add(new Explanation("{0}", ansVal));
                                    nested.Add(w);
                                }
                                else if (cTrigTxt.hasCos)
                                {
                                    ansVal =
                                        new PolyOper(td.adj + "/" + td.hyp, probInfo).simplify()
                                            .lastOrOriginal(td.adj + "/" + td.hyp);

                                    w = new ProbStep();
                                    w.Add(new Explanation("Substitute in the known variables for the equation {0}.", new Equality(new Cos(new Variable("A"), true), new Fraction(Adjacent, Hypotenuse))));
                                    w.Add(new Explanation("{0}", new Equality(new Cos(new Variable("A"), true), new Fraction(SolverParser.MakeNode(td.adj), SolverParser.MakeNode(td.hyp)))));
                                    nested.Add(w);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Simplify."));
                                    w.Add(new Explanation("{0}", ansVal));
                                    nested.Add(w);
                                }
                                else if (cTrigTxt.hasSec)
                                {
                                    ansVal =
                                        new PolyOper(td.hyp + "/" + td.adj, probInfo).simplify()
                                            .lastOrOriginal(td.hyp + "/" + td.adj);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Substitute in the known variables for the equation {0}.", new Equality(new Sec(new Variable("A"), true), new Fraction(Hypotenuse, Adjacent))));
                                    w.Add(new Explanation("{0}", new Equality(new Sec(new Variable("A"), true), new Fraction(SolverParser.MakeNode(td.hyp), SolverParser.MakeNode(td.adj)))));
                                    nested.Add(w);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Simplify."));
                                    w.Add(new Explanation("{0}", ansVal));
                                    nested.Add(w);
                                }
                                else if (cTrigTxt.hasCsc)
                                {
                                    ansVal =
                                        new PolyOper(td.hyp + "/" + td.opp, probInfo).simplify()
                                            .lastOrOriginal(td.hyp + "/" + td.opp);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Substitute in the known variables for the equation {0}.", new Equality(new Csc(new Variable("A"), true), new Fraction(Hypotenuse, Opposite))));
                                    w.Add(new Explanation("{0}", new Equality(new Csc(new Variable("A"), true), new Fraction(SolverParser.MakeNode(td.hyp), SolverParser.MakeNode(td.opp)))));
                                    nested.Add(w);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Simplify."));
                                    w.Add(new Explanation("{0}", ansVal));
                                    nested.Add(w);
                                }
                                else if (cTrigTxt.hasCot)
                                {
                                    ansVal =
                                        new PolyOper(td.adj + "/" + td.opp, probInfo).simplify()
                                            .lastOrOriginal(td.adj + "/" + td.opp);

                                    w = new ProbStep();
                                    w.Add(new Explanation("Substitute in the known variables for the equation {0}.", new Equality(new Cot(new Variable("A"), true), new Fraction(Adjacent, Opposite))));
                                    w.Add(new Explanation("{0}", new Equality(new Cot(new Variable("A"), true), new Fraction(SolverParser.MakeNode(td.adj), SolverParser.MakeNode(td.opp)))));
                                    nested.Add(w);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Simplify."));
                                    w.Add(new Explanation("{0}", ansVal));
                                    nested.Add(w);
                                }
                                else if (cTrigTxt.hasTan)
                                {
                                    ansVal =
                                        new PolyOper(td.opp + "/" + td.adj, probInfo).simplify()
                                            .lastOrOriginal(td.opp + "/" + td.adj);

                                    w = new ProbStep();
                                    w.Add(new Explanation("Substitute in the known variables for the equation {0}.", new Equality(new Tan(new Variable("A"), true), new Fraction(Opposite, Adjacent))));
                                    w.Add(new Explanation("{0}", new Equality(new Tan(new Variable("A"), true), new Fraction(SolverParser.MakeNode(td.opp), SolverParser.MakeNode(td.adj)))));
                                    nested.Add(w);
                                    w = new ProbStep();
                                    w.Add(new Explanation("Simplify."));
                                    w.Add(new Explanation("{0}", ansVal));
                                    nested.Add(w);
                                }
                                // If the outer function matched none of the six ratios, the
                                // triangle explanation steps are dropped and an empty holder is
                                // returned, with cTrigTxt unchanged.
                                if (ansVal != "")
                                {
                                    cTrigTxt = new TrigTermStr(ansVal);
                                }
                                else
                                {
                                    nested = new StepHolder();
                                }
                            }
                        }
                        return nested;
                    }
                }
                //simple case
                if (cTrigTxt.inside.getExpr(0).frontExpr.isOne())
                {
                    // Extra parentheses are removed from the inner term and then from its own
                    // argument, so restTrigInside is the bare angle that remains once a function
                    // and its inverse cancel.
                    TrigTermStr restTrig = new TrigTermStr(new PolyOper(cTrigTxt.inside.str, probInfo).removeExtraParen().lastOrOriginal(cTrigTxt.inside.str));
                    string restTrigInside =
                        new PolyStr(new PolyOper(restTrig.inside.str, probInfo).removeExtraParen().lastOrOriginal(restTrig.inside.str))
                            .replaceFrontPlus();
                    if (restTrig.numberOfTerms == 1)
                    {
                        // arcsin, arctan and arccsc return angles only in [−π/2, π/2]. The angle
                        // is evaluated numerically: arcsin(sin(π/6)) gives 0.5236, inside the
                        // range, so the answer is π/6. arcsin(sin(5π/6)) gives 2.618, outside the
                        // range, so ConversionOper finds the reference angle in that range.
                        if (combinedTrig.hasArcSin && restTrig.hasSin ||
                            combinedTrig.hasArcTan && restTrig.hasTan ||
                            combinedTrig.hasArcCsc && restTrig.hasCsc)
                        {
                            double answer = new PolyStr(restTrigInside).evaluate(0, 0);
                            if (answer >= -(Math.PI / 2.0) && answer <= (Math.PI / 2.0))
                            {
                                nested.add(restTrigInside, "The exact value in this case is #" + restTrigInside + "# because the trig function and its inverse cancel each other.", "", "");
                            }
                            else {
                                nested.add(restTrigInside, "The trig function and its inverse cancel each other, resulting in #" + restTrigInside + "#.", "", "");
                                nested.merge(new ConversionOper(restTrigInside, probInfo).RangeRestrictedSinTanCsc(restTrig.typeName), "The range of " + combinedTrig.typeName + " is restricted to #-`/2<=x<=`/2#. Find the reference angle for #"+restTrigInside+"# that falls in that range.");
                            }
                        }
                        // The same check for arccos, arccot and arcsec, whose range is [0, π]. For
                        // example, arccos(cos(2π)) evaluates to 6.283, which is above π, so the
                        // range-restricted reference angle is added.
                        if (combinedTrig.hasArcCos && restTrig.hasCos ||
                                 combinedTrig.hasArcCot && restTrig.hasCot ||
                                 combinedTrig.hasArcSec && restTrig.hasSec)
                        {
                            double answer = new PolyStr(restTrigInside).evaluate(0, 0);
                            if (answer >= 0 && answer <= Math.PI)
                            {
                                nested.add(restTrigInside, "The exact value in this case is #" + restTrigInside + "# because the trig function and its inverse cancel each other.", "", "");
                            }
                            else {
                                nested.add(restTrigInside, "The trig function and its inverse cancel each other, resulting in #" + restTrigInside + "#.", "", "");
                                nested.merge(new ConversionOper(restTrigInside, probInfo).RangeRestrictedCosSecCot(restTrig.typeName), "The range of " + combinedTrig.typeName + " is restricted to #0<=x<=`#. Find the reference angle for #" + restTrigInside + "# that falls in that range.");
                            }
                        }
                        // A function applied to its own inverse, such as sin(arcsin(x)), always
                        // gives the inner argument, so no range check is needed.
                        if (combinedTrig.hasSin && restTrig.hasArcSin ||
                                 combinedTrig.hasCos && restTrig.hasArcCos ||
                                 combinedTrig.hasTan && restTrig.hasArcTan ||
                                 combinedTrig.hasCot && restTrig.hasArcCot ||
                                 combinedTrig.hasSec && restTrig.hasArcSec ||
                                 combinedTrig.hasCsc && restTrig.hasArcCsc)
                        {
                            nested.add(restTrigInside, "The exact value in this case is #" + restTrigInside + "# because the trig function and its inverse cancel each other.", "", "");
                        }
                        cTrigTxt = new TrigTermStr(restTrigInside);
                    }
                }
            }
            return nested;
        }

        /// <summary>
        /// The three side lengths of the right triangle, as solver strings. They stay null unless
        /// findTriangle fills them in.
        /// </summary>
        internal struct TriangleData
        {
            public string opp;
            public string adj;
            public string hyp;
        }

        /// <summary>
        /// Expects a term with arcsin, arccos or arctan, which is the only kind nestedTrigFunction
        /// passes. A fractional argument supplies two sides from its numerator and denominator. A
        /// plain argument is put over 1. The third side comes from the Pythagorean theorem,
        /// simplified by PolyOper.
        /// </summary>
        private TriangleData findTriangle(string trigTerm)
        {
            var videa = new TriangleData();
            TrigTermStr ttStr = new TrigTermStr(trigTerm);
            if (ttStr.hasArcSin)
            {
                if (ttStr.inside.hasFraction)
                {
                    videa.opp = ttStr.inside.getNumerator;
                    videa.hyp = ttStr.inside.getDenominator;
                    //        a^2+b^2=c^2
                    //   sqrt(b^2)=sqrt(c^2-a^2)
                    //          b=sqrt(c^2-a^2)
                    //adj = sqrt(hyp^2-opp^2)
                    videa.adj = new PolyOper("+~;2;((" + videa.hyp + ")^+2^-((" + videa.opp + ")^+2^))~", probInfo).simplify().last;
                }
                else
                {
                    // A plain argument means the ratio is argument/1, so arcsin(x) gives opposite
                    // x, hypotenuse 1 and adjacent sqrt(1 − x^2).
                    videa.opp = ttStr.inside.str;
                    videa.hyp = "1";
                    videa.adj = new PolyOper("+~;2;((" + videa.hyp + ")^+2^-((" + videa.opp + ")^+2^))~", probInfo).simplify().last;
                }
            }
            else if (ttStr.hasArcCos)
            {
                if (ttStr.inside.hasFraction)
                {
                    videa.adj = ttStr.inside.getNumerator;
                    videa.hyp = ttStr.inside.getDenominator;
                    // a^2+b^2=c^2
                    // sqrt(a^2)=sqrt(c^2-b^2)
                    // a=sqrt(c^2-b^2)
                    //opp=sqrt(hyp^2-adj^2)
                    videa.opp = new PolyOper("+~;2;((" + videa.hyp + ")^+2^-((" + videa.adj + ")^+2^))~", probInfo).simplify().last;
                }
                else
                {
                    // arccos(x) gives adjacent x, hypotenuse 1 and opposite sqrt(1 − x^2).
                    videa.adj = ttStr.inside.str;
                    videa.hyp = "1";
                    videa.opp = new PolyOper("+~;2;((" + videa.hyp + ")^+2^-((" + videa.adj + ")^+2^))~", probInfo).simplify().last;
                }
            }
            else if (ttStr.hasArcTan)
            {
                if (ttStr.inside.hasFraction)
                {
                    videa.opp = ttStr.inside.getNumerator;
                    videa.adj = ttStr.inside.getDenominator;
                    // a^2+b^2=c^2
                    // sqrt(c^2)=sqrt(a^2+b^2)
                    // c=sqrt(a^2+b^2)
                    //hyp=sqrt(opp^2+adj^2)
                    videa.hyp = new PolyOper("+~;2;((" + videa.opp + ")^+2^+((" + videa.adj + ")^+2^))~", probInfo).simplify().last;
                }
                else
                {
                    // For arctan the plain argument is put over an adjacent of 1, and the
                    // hypotenuse is sqrt(x^2 + 1).
                    videa.opp = ttStr.inside.str;
                    videa.adj = "1";
                    videa.hyp = new PolyOper("+~;2;((" + videa.opp + ")^+2^+((" + videa.adj + ")^+2^))~", probInfo).simplify().last;
                }
            }
            // Leading plus signs are removed so the sides display cleanly and so a simplified zero
            // matches the "0" test in nestedTrigFunction.
            videa.opp = videa.opp.TrimStart(new[] { '+' });
            videa.adj = videa.adj.TrimStart(new[] { '+' });
            videa.hyp = videa.hyp.TrimStart(new[] { '+' });
            return videa;
        }

        /// <summary>
        /// Expands a trig function using DeMoivre's theorem.
        /// 
        /// Only works for whole number power and sin/cos only (not tan or others).
        /// </summary>
        public StepHolder expandUsingDeMoivre()
        {
            StepHolder steps = new StepHolder();
            // Requires a single sin or cos whose argument is one linear term with a variable and a
            // coefficient other than one, since the bare variable must differ from the unsigned
            // argument. sin(3x) qualifies; sin(x) and sin(x+1) do not.
            if (cTrigTxt.numberOfTerms == 1 && (cTrigTxt.hasSin || cTrigTxt.hasCos) && !cTrigTxt.inside.hasTrig && cTrigTxt.inside.numberOfTerms == 1 && cTrigTxt.inside.IsLinear && cTrigTxt.inside.hasVariableNoConst && cTrigTxt.inside.getVarNoConstants(0) != cTrigTxt.inside.str.TrimStart('+').TrimStart('-'))
            {
                ProbStep step = new ProbStep();
                step.Add(new Explanation("A good method to expand {0} is by using DeMoivre's theorem {1}. When {2}, {3}.", cTrigTxt.str, "(r(@cos(x)&+i*@sin(x)&)^n^=r^n^(@cos(nx)&+i*@sin(nx)&))", "r=1", "@cos(nx)&+i*@sin(nx)&=(@cos(x)&+i*@sin(x)&)^n^"));
                step.Add(new Explanation("{0}", "@cos(nx)&+i*@sin(nx)&=(@cos(x)&+i*@sin(x)&)^n^"));
                steps.Add(step);
                string inside = cTrigTxt.inside.getVarNoConstants(0);
                step = new ProbStep();
                step.Add(new Explanation("Expand the right hand side of {0} using the binomial theorem.", "@cos(nx)&+i*@sin(nx)&=(@cos(x)&+i*@sin(x)&)^n^"));
                // The exponent n is the argument text with the variable removed, so for 3x the
                // binomial (cos(x) + i·sin(x))^3 is expanded. The expansion is simplified with
                // NoDoubleTriple false, so the double/triple angle step is not disabled for it.
                step.Add(new Explanation("Expand: {0}", String.Format("(@cos({0})&+i*@sin({0})&)^{1}^", inside, cTrigTxt.inside.str.Replace(inside, ""))));
                steps.Add(step);
                string str = String.Format("(@cos({0})&+i*@sin({0})&)^{1}^", inside, cTrigTxt.inside.str.Replace(inside, ""));
                steps.merge(new PolyOper(str, probInfo) { NoDoubleTriple = false }.simplify());

                // For sin the terms containing i are collected. For n = 3 that is
                // 3i·cos^2(x)·sin(x) − i·sin^3(x), and removing i gives sin(3x) = 3cos^2(x)sin(x)
                // − sin^3(x).
                if (cTrigTxt.hasSin) {
                    CompoundPolyStr cpStep = new CompoundPolyStr(steps.last);
                    string imagPart = "";
                    foreach (CompoundExprStr ces in cpStep.getExprAll())
                    {
                        if (ces.hasImag())
                            imagPart += ces;
                    }
                    // "sin" is turned into "s?n" before every "i" is removed and then turned back,
                    // so the letter i inside the function name survives.
                    imagPart = new PolyOper(imagPart, probInfo) { NoDoubleTriple = false }.simplify().lastOrOriginal(imagPart).Replace("sin", "s?n").Replace("i", "").Replace("?", "i");

                    var n = new Sin(SolverParser.MakeNode(cTrigTxt.inside.str), false);
                    step = new ProbStep();
                    step.Add(Explanation.MakeWordExplanation("Take out the expressions with the imaginary part, which are equal to {0}. Remove the imaginary number {1}.", n, new Variable("i")));
                    step.Add(new Explanation("{0}", new Equality(n, SolverParser.MakeNode(imagPart))));
                    steps.Add(step);
                } 
                else if (cTrigTxt.hasCos) {
                    // For cos the terms without i form the real part. For n = 3 this gives cos(3x)
                    // = cos^3(x) − 3cos(x)sin^2(x), with no i to remove.
                    CompoundPolyStr cpStep = new CompoundPolyStr(steps.last);
                    string imagPart = "";
                    foreach (CompoundExprStr ces in cpStep.getExprAll())
                    {
                        if (!ces.hasImag())
                            imagPart += ces;
                    }
                    imagPart = new PolyOper(imagPart, probInfo) { NoDoubleTriple = false }.simplify().lastOrOriginal(imagPart);

                    var n = new Cos(SolverParser.MakeNode(cTrigTxt.inside.str), false);
                    step = new ProbStep();
                    step.Add(Explanation.MakeWordExplanation("Take out the expressions with the imaginary part, which are equal to {0}. Remove the imaginary number {1}.", n, new Variable("i")));
                    step.Add(new Explanation("{0}", new Equality(n, SolverParser.MakeNode(imagPart))));
                    steps.Add(step);
                }
            }
            return steps;
        }

        /// <summary>
        /// Solves for other Trig values.
        /// </summary>
        /// <param name="adj">The adjacent side of the triangle.</param>
        /// <param name="opp">The opposite side of the triangle.</param>
        /// <param name="hyp">The hypotenuse of the triangle.</param>
        public StepHolder OtherTrigVals(string adj, string opp, string hyp, string val)
        {
            // For each of the six functions, a function other than the term's own is worked out
            // from its ratio of the given sides, while the term's own function shows
            // "function=val", with val simplified when possible. Each answer is the holder's
            // latest result at that point. With sin(x) = 3/5 and sides 4, 3, 5, the results are
            // cos 4/5, tan 3/4, sec 5/4, csc 5/3 and cot 4/3.
            StepHolder nested = new StepHolder();
            string sinAns; string cosAns; string tanAns;
            string secAns; string cscAns; string cotAns;

            //display string
            string srchF = "@" + cTrigTxt.typeAndInside + "&=" + val;

            #region sine
            // wTni is reused for each function in turn, each time with the term's own argument, so
            // all six answers refer to the same angle.
            string wTni = "@sin" + cTrigTxt.insideWithParen() + "&";
            if (!cTrigTxt.isSin())
            {
                StepHolder tempN = new StepHolder();
                // The tempN prefix makes each substitution step read as "@sin(...)&=ratio".
                // Merging into nested under one heading groups them as a single sub-solution.
                tempN.startPoly = wTni + "=";
                tempN.add("opp/hyp",
                    "Use the definition of sine to find the value of " +
                    "#" + wTni + "#" + ".", "", "");
                tempN.add("(" + opp + ")/(" + hyp + ")", "Substitute in the known values.", "", "");
                tempN.merge(new PolyOper("(" + opp + ")/(" + hyp + ")", probInfo).simplify(),
                    "Simplify the value of #" + wTni + "#.");
                nested.merge(tempN, "Find the value of sine.");
                sinAns = nested.last;
            }
            else {
                // srchF is the given value written as an equation for this function. It stays the
                // answer unless val parses as a node and Simplify returns a different object,
                // which is taken as a change and shown as a simplification step.
                sinAns = srchF;
                Node fs, simpl;
                if (SolverParser.TryMakeNode(val, out fs) && !ReferenceEquals(simpl = fs.Simplify(), fs)) {
                    nested.startPoly = wTni + "=";
                    nested.merge(simpl.ToStepHolder(), "Simplify the value of " + cTrigTxt.typeName + ".");
                    sinAns = wTni + "=" + simpl.ToSolverFormat();
                    // startPoly is cleared so that the steps merged for the next function are not
                    // prefixed with this one's name.
                    nested.startPoly = "";
                }
            }
            #endregion sine

            #region cosine
            wTni = "@cos" + cTrigTxt.insideWithParen() + "&";
            if (!cTrigTxt.isCos())
            {
                StepHolder tempN = new StepHolder();
                tempN.startPoly = wTni + "=";
                tempN.add("adj/hyp", "Use the definition of cosine to find the value of " + "#" + wTni + "#" + ".",
                    "", "");
                tempN.add("(" + adj + ")/(" + hyp + ")", "Substitute in the known values.", "", "");
                tempN.merge(new PolyOper("(" + adj + ")/(" + hyp + ")", probInfo).simplify(),
                    "Simplify the value of #" + wTni + "#.");
                nested.merge(tempN, "Find the value of cosine.");
                cosAns = nested.last;
            }
            else {
                cosAns = srchF;
                Node fs, simpl;
                if (SolverParser.TryMakeNode(val, out fs) && !ReferenceEquals(simpl = fs.Simplify(), fs))
                {
                    nested.startPoly = wTni + "=";
                    nested.merge(simpl.ToStepHolder(), "Simplify the value of cosine.");
                    cosAns = wTni + "=" + simpl.ToSolverFormat();
                    nested.startPoly = "";
                }
            }
            #endregion cosine

            #region tangent
            wTni = "@tan" + cTrigTxt.insideWithParen() + "&";
            if (!cTrigTxt.isTan())
            {
                StepHolder tempN = new StepHolder();
                tempN.startPoly = wTni + "=";
                tempN.add("opp/adj", "Use the definition of tangent to find the value of " + "#" + wTni + "#" + ".", "",
                    "");
                tempN.add("(" + opp + ")/(" + adj + ")", "Substitute in the known values.", "", "");
                // An adjacent side of zero makes tan(x) = opp/adj undefined. An "Undefined" step
                // replaces the simplify, and nested.last then holds "Undefined" for the summary.
                if (new ExprStr(adj).isZero())
                {
                    tempN.add("Undefined",
                        "Division by #0# results in tangent being undefined at " + "#" + cTrigTxt.inside.str +
                        "#" + ".", "", "");
                }
                else
                {
                    tempN.merge(new PolyOper("(" + opp + ")/(" + adj + ")", probInfo).simplify(),
                        "Simplify the value of #" + wTni + "#.");
                }
                nested.merge(tempN, "Find the value of tangent.");
                tanAns = nested.last;
            }
            else {
                tanAns = srchF;
                Node fs, simpl;
                if (SolverParser.TryMakeNode(val, out fs) && !ReferenceEquals(simpl = fs.Simplify(), fs))
                {
                    nested.startPoly = wTni + "=";
                    nested.merge(simpl.ToStepHolder(), "Simplify the value of " + cTrigTxt.typeName + ".");
                    tanAns = wTni + "=" + simpl.ToSolverFormat();
                    nested.startPoly = "";
                }
            }
            #endregion tangent

            #region secant
            wTni = "@sec" + cTrigTxt.insideWithParen() + "&";
            if (!cTrigTxt.isSec())
            {
                StepHolder tempN = new StepHolder();
                tempN.startPoly = wTni + "=";
                tempN.add("hyp/adj", "Use the definition of secant to find the value of " + "#" + wTni + "#" + ".", "",
                    "");
                tempN.add("(" + hyp + ")/(" + adj + ")", "Substitute in the known values.", "", "");
                // Secant also divides by the adjacent side, so a zero adjacent gives the same
                // "Undefined" result as tangent.
                if (new ExprStr(adj).isZero())
                {
                    tempN.add("Undefined",
                        "Division by #0# results in secant being undefined at " + "#" + cTrigTxt.inside.str +
                        "#" + ".", "", "");
                }
                else
                {
                    tempN.merge(new PolyOper("(" + hyp + ")/(" + adj + ")", probInfo).simplify(),
                        "Simplify the value of #" + wTni + "#.");
                }
                nested.merge(tempN, "Find the value of secant.");
                secAns = nested.last;
            }
            else {
                secAns = srchF;
                Node fs, simpl;
                if (SolverParser.TryMakeNode(val, out fs) && !ReferenceEquals(simpl = fs.Simplify(), fs))
                {
                    nested.startPoly = wTni + "=";
                    nested.merge(simpl.ToStepHolder(), "Simplify the value of " + cTrigTxt.typeName + ".");
                    secAns = wTni + "=" + simpl.ToSolverFormat();
                    nested.startPoly = "";
                }
            }
            #endregion secant

            #region cosecant
            wTni = "@csc" + cTrigTxt.insideWithParen() + "&";
            if (!cTrigTxt.isCsc())
            {
                StepHolder tempN = new StepHolder();
                tempN.startPoly = wTni + "=";
                tempN.add("hyp/opp", "Use the definition of cosecant to find the value of " + "#" + wTni + "#" + ".",
                    "", "");
                tempN.add("(" + hyp + ")/(" + opp + ")", "Substitute in the known values.", "", "");
                // Cosecant and cotangent divide by the opposite side, so a zero opposite, as at an
                // angle of 0, marks both as undefined.
                if (new ExprStr(opp).isZero())
                {
                    tempN.add("Undefined",
                        "Division by #0# results in cosecant being undefined at " + "#" + cTrigTxt.inside.str +
                        "#" + ".", "", "");
                }
                else
                {
                    tempN.merge(new PolyOper("(" + hyp + ")/(" + opp + ")", probInfo).simplify(),
                        "Simplify the value of #" + wTni + "#.");
                }
                nested.merge(tempN, "Find the value of cosecant.");
                cscAns = nested.last;
            }
            else {
                cscAns = srchF;
                Node fs, simpl;
                if (SolverParser.TryMakeNode(val, out fs) && !ReferenceEquals(simpl = fs.Simplify(), fs))
                {
                    nested.startPoly = wTni + "=";
                    nested.merge(simpl.ToStepHolder(), "Simplify the value of " + cTrigTxt.typeName + ".");
                    cscAns = wTni + "=" + simpl.ToSolverFormat();
                    nested.startPoly = "";
                }
            }
            #endregion cosecant

            #region cotangent
            wTni = "@cot" + cTrigTxt.insideWithParen() + "&";
            if (!cTrigTxt.isCot())
            {
                StepHolder tempN = new StepHolder();
                tempN.startPoly = wTni + "=";
                tempN.add("adj/opp", "Use the definition of cotangent to find the value of " + "#" + wTni + "#" + ".",
                    "", "");
                tempN.add("(" + adj + ")/(" + opp + ")", "Substitute in the known values.", "", "");
                if (new ExprStr(opp).isZero())
                {
                    tempN.add("Undefined",
                        "Division by #0# results in cotangent being undefined at " + "#" + cTrigTxt.inside.str +
                        "#" + ".", "", "");
                }
                else
                {
                    tempN.merge(new PolyOper("(" + adj + ")/(" + opp + ")", probInfo).simplify(),
                        "Simplify the value of #" + wTni + "#.");
                }
                nested.merge(tempN, "Find the value of cotangent.");
                cotAns = nested.last;
            }
            else {
                cotAns = srchF;
                Node fs, simpl;
                if (SolverParser.TryMakeNode(val, out fs) && !ReferenceEquals(simpl = fs.Simplify(), fs))
                {
                    nested.startPoly = wTni + "=";
                    nested.merge(simpl.ToStepHolder(), "Simplify the value of " + cTrigTxt.typeName + ".");
                    cotAns = wTni + "=" + simpl.ToSolverFormat();
                    nested.startPoly = "";
                }
            }
            #endregion cotangent

            // The closing step lists all six answers in a fixed order, sin, cos, tan, sec, csc,
            // cot, whichever function the term started as.
            ProbStep w = new ProbStep();
            w.Add(new Explanation("This is the solution to each trig value."));
            w.Add(new Explanation("{0}", sinAns));
            w.Add(new Explanation("{0}", cosAns));
            w.Add(new Explanation("{0}", tanAns));
            w.Add(new Explanation("{0}", secAns));
            w.Add(new Explanation("{0}", cscAns));
            w.Add(new Explanation("{0}", cotAns));
            nested.Add(w);
            return nested;
        }
    }
} //namespace
