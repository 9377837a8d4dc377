/*
 * Rewrites a conic-section equation into standard form one stage at a time, reads off its
 * features, and records every rewrite as explained steps in a StepHolder. Entry points branch on
 * shape tests of the parsed equation. They then run rewriting stages: completing squares, dividing
 * so the right side is 1, isolating the squared variable, or clearing circle coefficients. The
 * result goes to an Identify method that pulls a, b, h, k or r from the text. The current equation
 * is shared state, held as both _cConicTxt and the inherited CEqTxt and reparsed from each stage's
 * last step, so stage order matters. Identify methods also build graphInput, an
 * underscore-separated list of the equation and the computed points and lines.
 */
namespace Solver.Equations
{
    using System;
    using System.Linq;
    using Solver.Core;
    using Solver.Points;
    using Solver.Solver2.Explanations;
    using Solver.Solver2.LiteralNodes;
    using global::Solver2.Factors;
    using global::Solver2.Operators.BinaryOperators;
    using global::Solver2.Parser;

    /// <summary>
    /// Almost every method reads _cConicTxt and many replace it. An instance therefore carries the
    /// form left by the last call, and a second entry point on the same instance starts from that
    /// rewritten equation rather than the constructor's input.
    /// </summary>
    class ConicOper : EquationOperCore
    {
        /// <summary>
        /// The equation as it stands after the latest stage. Each stage rebuilds it from its own
        /// last step so the next stage sees the rewritten form. Stages that change the equation
        /// usually reset CEqTxt from the same text to keep the two views in step.
        /// </summary>
        private ConicStr _cConicTxt;

        /// <summary>
        /// Lets EllipseVertices hand back both the explanation steps and the two vertex points as
        /// separate strings. Each point is the last line of its own Simplify step, and
        /// IdentifyEllipse appends both to graphInput and its summary.
        /// </summary>
        public struct EllipseVerticesStruct
        {
            public StepHolder steps;
            public string vertex1;
            public string vertex2;
        }

        /// <summary>
        /// Same shape as the vertices struct, filled by EllipseFoci with the two focus points and
        /// the steps that derived them.
        /// </summary>
        public struct EllipseFociStruct
        {
            public StepHolder steps;
            public string foci1;
            public string foci2;
        }
        public ConicOper(string inTxt, Input.ProblemInfo pInfo)
            : base(inTxt, pInfo, "y", "")
        {
            // Assigned again here so that ProbInfo holds pInfo before any stage below or any later
            // method builds helper operators with it.
            ProbInfo = pInfo;
            _cConicTxt = new ConicStr(inTxt);
            // Function notation is rewritten as y equals its right side, so f(x)=x^2^+1 is handled
            // as y=x^2^+1. CEqTxt is rebuilt from the same text so both views hold the y form.
            if (_cConicTxt.isFunction())
            {
                _cConicTxt = new ConicStr("y=" + new FunctionStr(_cConicTxt.str).RightSide.str);
                CEqTxt = new EquationStr(_cConicTxt.str);
            }
        }
        /// <summary>
        /// Returns the full analysis when every flag is false; otherwise the matching Identify
        /// method stops once the requested feature is produced. The parabola branch receives the
        /// vertex, asymptote, foci, directrix and show-direction flags. The ellipse branch receives
        /// center, vertices and foci. The hyperbola branch receives all flags except directrixOnly
        /// and showDirectionIfVertexOnly. graphMethod is set from whichever branch ran.
        /// </summary>
        public StepHolder ConicComponents
            (
            bool centerOnly = false,
            bool verticesOnly = false,
            bool fociOnly = false,
            bool eccentricityOnly = false,
            bool focalParamOnly = false,
            bool asymptotesOnly = false,
            bool directrixOnly = false,
            bool showDirectionIfVertexOnly = false
            )
        {
            StepHolder conicSteps = new StepHolder();
            // Captured before any stage rewrites the equation, with redundant parentheses removed
            // and the untouched CEqTxt text as fallback. It becomes the leading field of
            // graphInput in the Identify methods.
            string origEq = new EquationOper(CEqTxt.str, ProbInfo, "y").RemoveAllExtraParen().lastOrOriginal(CEqTxt.str);
            // The shape tests are read once, before any rewriting, so the branch is fixed by the
            // input form even though the stages below replace _cConicTxt.
            bool isEllipse = _cConicTxt.IsEllipse;
            bool isHyperbola = _cConicTxt.IsHyper;
            bool isParabola = _cConicTxt.IsParabola;
            // For ellipses and hyperbolas the squares are completed per variable and both sides
            // are then divided so the right side is 1. The Identify methods that follow expect
            // exactly two left terms and a right side of 1, and return nothing for any other form.
            if (!isParabola)
            {
                conicSteps.merge(FactorEachPiece());
                conicSteps.merge(MakeEqualToOne());
            }
            if (isHyperbola)
            {
                conicSteps.CreateMoreSteps("Find the standard form of the hyperbola.");
                // If the negative squared term comes first, the two left terms are swapped so the
                // positive one leads. For example, -(y-1)^2^/4+(x-2)^2^/9=1 becomes
                // (x-2)^2^/9-(y-1)^2^/4=1. matchHyp takes a from the first term, so this order
                // decides which denominator is a.
                if(_cConicTxt.LeftSide.getExpr(0).isNegative)
                    _cConicTxt = new ConicStr(_cConicTxt.LeftSide.getExpr(1).str + _cConicTxt.LeftSide.getExpr(0).str + "=" + _cConicTxt.RightSide.str);
                conicSteps.merge(IdentifyHyperbola(origEq, asymptotesOnly,centerOnly,verticesOnly,fociOnly,eccentricityOnly,focalParamOnly));
                conicSteps.graphMethod = "hyperbola";
            }
            else if (isEllipse)
            {
                conicSteps.CreateMoreSteps("Find the standard form of the ellipse.");
                conicSteps.merge(IdentifyEllipse(origEq,centerOnly,verticesOnly,fociOnly));
                conicSteps.graphMethod = "ellipse";
            }
            else if (isParabola)
            {
                conicSteps.CreateMoreSteps("Find the standard form of the parabola.");
                // SetupLineParabola first moves the parabola into a y= or x= vertex form.
                // IdentifyParabola then reads a, h and k by position from that right side, so the
                // two calls must stay in this order.
                conicSteps.merge(SetupLineParabola());
                conicSteps.merge(IdentifyParabola(origEq, verticesOnly, asymptotesOnly, fociOnly, directrixOnly, showDirectionIfVertexOnly));
                conicSteps.graphMethod = "parabola";
            }
            return conicSteps;
        }

        /// <summary>
        /// Like ConicComponents, but vertexFormOnly stops each branch after the rewriting stages,
        /// so only the steps toward vertex or standard form are returned. axisOfSymmetry is passed
        /// as IdentifyParabola's symmetryOnly flag. Unlike ConicComponents, circles are handled
        /// here and anything that matches none of the tests gets a single Not a Conic Section step.
        /// </summary>
        public StepHolder SetupConic(bool vertexOnly, bool asymptotesOnly, bool vertexFormOnly, bool axisOfSymmetry)
        {
            StepHolder conicSteps = new StepHolder();
            bool isEllipse = _cConicTxt.IsEllipse;
            bool isHyperbola = _cConicTxt.IsHyper;
            bool isCircle = _cConicTxt.IsCircle;
            bool isParabola = _cConicTxt.IsParabola;
            string origEq = new EquationOper(CEqTxt.str, ProbInfo,"y").RemoveAllExtraParen().lastOrOriginal(CEqTxt.str);
            if(isParabola)
            {
                conicSteps.merge(SetupLineParabola());
                // With vertexFormOnly the parabola stops after SetupLineParabola, and graphMethod
                // is left unset because no features were computed.
                if (!vertexFormOnly)
                {
                    conicSteps.merge(IdentifyParabola(origEq, vertexOnly, axisOfSymmetry,false,false,false));
                    conicSteps.graphMethod = "parabola";
                }
            }
            else if(isCircle)
            {
                // Both circle paths clear coefficients and complete the squares. Only the full
                // path goes on to read the center and radius, yet graphMethod is set to circle on
                // both paths.
                if (!vertexFormOnly)
                {
                    conicSteps.merge(RemoveDenominatorsForCircle());
                    conicSteps.merge(FactorEachPiece());
                    conicSteps.merge(IdentifyCircle(origEq));
                }
                else
                {
                    conicSteps.merge(RemoveDenominatorsForCircle());
                    conicSteps.merge(FactorEachPiece());
                }
                conicSteps.graphMethod = "circle";
            }
            else if (isEllipse || isHyperbola)
            {
                conicSteps.merge(FactorEachPiece());
                conicSteps.merge(MakeEqualToOne());
                if (!vertexFormOnly)
                {
                    if (isHyperbola)
                    {
                        // Same leading-term swap as in ConicComponents, done before
                        // IdentifyHyperbola so the positive term supplies a.
                        if(_cConicTxt.LeftSide.getExpr(0).isNegative)
                            _cConicTxt = new ConicStr(_cConicTxt.LeftSide.getExpr(1).str + _cConicTxt.LeftSide.getExpr(0).str + "=" + _cConicTxt.RightSide.str);
                        conicSteps.CreateMoreSteps("Find the standard form of the hyperbola.");
                        conicSteps.merge(IdentifyHyperbola(origEq, asymptotesOnly,false,false,false,false,false));
                        conicSteps.graphMethod = "hyperbola";
                    }
                    else if (isEllipse)
                    {
                        conicSteps.CreateMoreSteps("Find the standard form of the ellipse.");
                        conicSteps.merge(IdentifyEllipse(origEq));
                        conicSteps.graphMethod = "ellipse";
                    }
                }
            }
            else
            {
                conicSteps.add("Not a Conic Section", "The equation does not match the form of any conic section.");
            }
            return conicSteps;
        }
        /// <summary>
        /// Older arrangement path that rearranges the equation itself before branching. Lines count
        /// as parabolas here. A plain line is solved for y and returned at once, and any equation
        /// containing a product is first solved for y before the conic branches run.
        /// </summary>
        public StepHolder SetupConicOld(bool vertexOnly, bool asymptotesOnly)
        {
            StepHolder conicSteps = new StepHolder();
            bool isParabola = _cConicTxt.IsParabola | _cConicTxt.IsLine;
            string origEq = _cConicTxt.str;
            bool justLine = false;
            // The two tests use non-short-circuit OR, so both are evaluated. When justLine is set
            // the solve steps are the whole answer.
            if (_cConicTxt.IsLine | _cConicTxt.charCount("*") > 0)
            {
                conicSteps.merge(new EquationOperCore(_cConicTxt.str, ProbInfo, "y").Solve());
                justLine = _cConicTxt.IsLine;
                if (justLine)
                    return conicSteps;
            }
            // Equations other than parabolas that still have variables on the right are first
            // split so all variable terms sit on the left and everything else on the right.
            if (!_cConicTxt.IsParabola && _cConicTxt.RightSide.hasVariable())
            {
                conicSteps.merge(MoveAllVariablesToLeft(true));
                conicSteps.merge(MoveAllElseToRight(true));
            }
            // The current equation is reparsed only when a step was produced. An empty last means
            // nothing changed, and the existing parse is kept.
            if (conicSteps.last != "")
                _cConicTxt = new ConicStr(conicSteps.last);
            conicSteps.merge(SimplifyAndArrange());
            if (!_cConicTxt.IsParabola)
            {
                conicSteps.merge(MoveAllVariablesToLeft(true));
                conicSteps.merge(MoveAllElseToRight(true));
            }
            if (conicSteps.last != "")
                _cConicTxt = new ConicStr(conicSteps.last);
            conicSteps.CreateMoreSteps("Rearrange the equation to isolate the variable to solve for.");
            bool isEllipse = _cConicTxt.IsEllipse;
            bool isHyperbola = _cConicTxt.IsHyper;
            bool isCircle = _cConicTxt.IsCircle;
            if (isParabola)
            {
                string fixedEq;
                // When the right side is a single term it is replaced by the symbol n for the
                // solve. replaceVarWithValue later writes the real term back in for n in the
                // solved steps.
                if (_cConicTxt.RightSide.numberOfTerms == 1)
                    fixedEq = _cConicTxt.LeftSide.str + "=+n";
                else
                    fixedEq = _cConicTxt.str;
                StepHolder fixedConicSteps = new StepHolder();
                // The solve runs only when the equation is not already complete for y. Otherwise
                // fixedConicSteps stays empty and fixedEq falls back to the current text.
                if(!CEqTxt.get_equationComplete("y"))
                {
                    fixedConicSteps = new EquationOperCore(fixedEq, ProbInfo, "y", true).Solve();
                    fixedConicSteps.replaceVarWithValue("n", _cConicTxt.RightSide.replaceFrontPlus());
                }
                fixedEq = (fixedConicSteps.last != "") ? fixedConicSteps.last : _cConicTxt.str;
                // If the solve leaves y alone on the left, its steps are kept. Otherwise the
                // equation is solved for x instead, again with n in place of the right side, and
                // the real right side is substituted back.
                if (new EquationStr(fixedEq).LeftSide.hasVariable("y") & new EquationStr(fixedEq).LeftSide.numberOfTerms == 1)
                {
                    conicSteps.merge(fixedConicSteps);
                    conicSteps.CreateMoreSteps("Rearrange the equation to solve for #y#.");
                }
                else
                {
                    fixedEq = _cConicTxt.LeftSide.str + "=+n";
                    conicSteps.merge(new EquationOperCore(fixedEq, ProbInfo, "x", true).Solve());
                    conicSteps.replaceVarWithValue("n", _cConicTxt.RightSide.str);
                }
                if (conicSteps.last != "")
                {
                    _cConicTxt = new ConicStr(conicSteps.last);
                    CEqTxt = new EquationStr(conicSteps.last);
                }
                // If rearranging brought the equation back to the original text, the accumulated
                // steps are dropped so the user is not shown steps that change nothing.
                if (_cConicTxt.str == origEq)
                    conicSteps = new StepHolder();
                if (_cConicTxt.IsParabola)
                {
                    conicSteps.merge(SetupLineParabola());
                    conicSteps.merge(IdentifyParabola(origEq, vertexOnly,asymptotesOnly,false,false,false));
                }
            }
            else if (isCircle)
            {
                conicSteps.merge(RemoveDenominatorsForCircle());
                conicSteps.merge(FactorEachPiece());
                conicSteps.merge(IdentifyCircle(origEq));
            }
            else if (isEllipse || isHyperbola)
            {
                conicSteps.merge(FactorEachPiece());
                conicSteps.merge(MakeEqualToOne());
                conicSteps.merge(isHyperbola ? IdentifyHyperbola(origEq,asymptotesOnly,false,false,false,false,false) : IdentifyEllipse(origEq));
            }
            else
            {
                conicSteps.add("Not a Conic Section", "The equation does not match the form of any conic section.");
            }
            return conicSteps;
        }

        public StepHolder SetupConic()
        {
            return SetupConic(false,false,false,false);
        }

        /// <summary>
        /// Tidies both sides in place and updates both views after each side. The left side goes
        /// through PolyOper with ForceArrange when it is a single polynomial, or through
        /// arrangePolyForConic when it is compound. The right side is arranged only when it is not
        /// compound.
        /// </summary>
        StepHolder SimplifyAndArrange()
        {
            StepHolder arrangeSteps = new StepHolder();
            // A parabola whose squared expression is on the left and a non-zero, exponent-free
            // expression on the right gets its sides swapped, so x^2^+2x=y becomes y=x^2^+2x.
            if (_cConicTxt.IsParabola && !CEqTxt.RightSide.isZero() && CEqTxt.LeftSide.hasExponent() & !CEqTxt.RightSide.hasExponent())
            {
                arrangeSteps.add(CEqTxt.RightSide.str + "=" + CEqTxt.LeftSide.str, "Switch the sides of the equation so the quadratic expression is on the right side.");
                CEqTxt = new EquationStr(arrangeSteps.last);
            }
            // endPoly carries the right side so that left-only simplification steps are shown
            // inside the full equation. It is changed to startPoly before the right side is
            // arranged.
            arrangeSteps.endPoly = _cConicTxt.Equal + _cConicTxt.RightSide.str;
            arrangeSteps.merge(!_cConicTxt.LeftSide.isCompound ? new PolyOper(_cConicTxt.LeftSide.str, ProbInfo) { ForceArrange = true, NoDoubleTriple = false }.simplify(false) : new CompoundPolyOper(_cConicTxt.LeftSide.str, ProbInfo).arrangePolyForConic());
            if (arrangeSteps.last != "")
            {
                _cConicTxt = new ConicStr(arrangeSteps.last);
                CEqTxt = new EquationStr(arrangeSteps.last);
            }
            if(!_cConicTxt.RightSide.isCompound)
            {
                arrangeSteps.startPoly = _cConicTxt.LeftSide.str + "=";
                arrangeSteps.endPoly = "";
                arrangeSteps.merge(new SimplePolyOper(_cConicTxt.RightSide.str,ProbInfo).ArrangePoly(true, true));
            }
            if (arrangeSteps.last != "")
            {
                _cConicTxt = new ConicStr(arrangeSteps.last);
                CEqTxt = new EquationStr(arrangeSteps.last);
            }
            return arrangeSteps;
        }
        
        /// <summary>
        /// Completes the square for each variable separately. The method first moves variables left
        /// and constants right, then combines the right side, then walks the variables found on the
        /// left. A variable whose terms number exactly two, such as x^2^-6x, is replaced by its
        /// completed square. The constant produced by the completion moves to the right side. If
        /// any completion fails, a Cannot find the properties step is added and the method returns
        /// early.
        /// </summary>
        StepHolder FactorEachPiece()
        {
            StepHolder factorSteps = new StepHolder();
            StepHolder simplifySteps;
            factorSteps.merge(MoveAllVariablesToLeft(true,true));
            factorSteps.merge(MoveAllElseToRight(true,true));
            // Both move stages update CEqTxt, so _cConicTxt is rebuilt from it here before the
            // left side is scanned term by term.
            _cConicTxt = new ConicStr(CEqTxt.str);
            // A right side with several terms is combined first. startPoly shows the left side in
            // front of those right-only steps and is cleared afterwards.
            if (_cConicTxt.RightSide.numberOfTerms > 1)
            {
                factorSteps.startPoly = _cConicTxt.LeftSide.str + _cConicTxt.Equal;
                simplifySteps = new PolyOper(_cConicTxt.RightSide.str, ProbInfo).simplify(false);
                factorSteps.merge(simplifySteps);
                _cConicTxt = new ConicStr(factorSteps.last);
                factorSteps.startPoly = "";
            }
            // newRight starts as the equals sign plus the right side. Every constant moved over by
            // a completion is appended to it, so it grows one term per completed variable.
            string newRight = _cConicTxt.Equal + _cConicTxt.RightSide.str;
            string newLeft = "";
            int varCount = 0;
            foreach (string curVar in _cConicTxt.LeftSide.VarListNoConstantsA())
            {
                string varString = "";
                string constantsString = "";
                foreach (CompoundExprStr subExpr in _cConicTxt.LeftSide.getExprAll())
                {
                    if (subExpr.hasVariable(curVar))
                        varString += subExpr.str;
                    else
                    {
                        // Constant terms on the left are collected only during the first
                        // variable's pass. Without the varCount check, each later variable would
                        // add the same constants again.
                        if (varCount == 0)
                            constantsString += subExpr.str;
                    }
                }
                varCount++;
                // Only a two-term group, a squared term plus a linear term, is completed. Any
                // other group is copied into newLeft unchanged.
                if (new PolyStr(varString).numberOfTerms == 2)
                {

                    SimplePolyOper completeTheSquare = new SimplePolyOper(varString,ProbInfo);
                    StepHolder csqSteps = completeTheSquare.CompleteTheSquareNewForPloy();
                    string lastCSQ = csqSteps.last;
                    // A leading sign is forced so the completed square can be concatenated after
                    // other left terms without the two running together.
                    if (!lastCSQ.StartsWith("+") && !lastCSQ.StartsWith("-"))
                        lastCSQ = "+" + lastCSQ;
                    
                    // The completion reports failure with text containing cannot, so that word in
                    // its last line is the failure test.
                    if(!lastCSQ.ToLower().Contains("cannot"))
                    {
                        factorSteps.startPoly = "";
                        factorSteps.endPoly = "";
                        factorSteps.merge(csqSteps,"Complete the square for #" + varString + "#.");
                        // Builds the whole equation with the completed square standing in for
                        // varString: the earlier finished groups, this completion, the collected
                        // constants, and the right side.
                        factorSteps.add(newLeft + lastCSQ + constantsString + newRight, "Substitute #" + csqSteps.last + "# for #" + varString + "# in the equation #" + _cConicTxt.str + "#.");
                        // The second term of the completed square is the constant it introduced.
                        // Its negation is appended to the right side, as if that constant were
                        // moved across. For example, x^2^-6x completed as (x-3)^2^-9 adds +9 to
                        // the right.
                        if (csqSteps.toPolyStr().numberOfTerms > 1)
                            newRight += new PolyOper("-1*" + csqSteps.toPolyStr().getExpr(1).str, ProbInfo).simplify(false).last;
                        // fixedMonomial is the value shown as added to both sides. A negative
                        // constant is negated for the text, so -9 is described as adding 9.
                        string fixedMonomial = csqSteps.toPolyStr().getExpr(1).str;
                        if(csqSteps.toPolyStr().getExpr(1).toDecimal() < 0)
                            fixedMonomial = new PolyOper("-1*" + fixedMonomial,ProbInfo).simplify(false).last;
                        factorSteps.startPoly = newLeft;
                        factorSteps.endPoly = constantsString + newRight;
                        factorSteps.add(csqSteps.toPolyStr().getExpr(0).str, "Move #" + csqSteps.toPolyStr().getExpr(1).str + "# to the right side of the equation by adding #" + fixedMonomial + "# to both sides.");
                        // Only the squared binomial stays on the left for this variable. Its
                        // constant already lives in newRight, so later substitutions do not carry
                        // it twice.
                        newLeft += ("+" + csqSteps.toPolyStr().getExpr(0).str);
                    }
                    else
                    {
                        factorSteps.add("Cannot find the properties", "The properties of the conic section could not be found.");
                        return factorSteps;
                    }
                }
                else
                    newLeft += varString;
            }
            factorSteps.endPoly = "";
            factorSteps.startPoly = "";
            if (factorSteps.last != "")
            {
                // The left side is taken from newLeft and the right side from the last step. If
                // the last step held moved terms, those are replaced by the plain squared groups.
                _cConicTxt = new ConicStr(newLeft + "=" + new EquationStr(factorSteps.last).RightSide.str);
                CEqTxt = new EquationStr(factorSteps.last);
            }
            // The right side is simplified last so that the constants moved over by every
            // completion are combined into one number.
            factorSteps.merge(new EquationOperCore(_cConicTxt.str, ProbInfo, "y").SimplifyRightSide(false,false,false,false,false));
            if (factorSteps.last != "")
            {
                _cConicTxt = new ConicStr(factorSteps.last);
                CEqTxt = new EquationStr(factorSteps.last);
            }
            return factorSteps;
        }

        /// <summary>
        /// Because IsMatch is not anchored, the result is true when the text contains, anywhere, a
        /// parenthesized group of only digits, x, plus and minus, raised with the caret markup to a
        /// number. For example, +2(x-3)^2^+5 matches, while x^2^-6x+5 has no such group and
        /// (y-1)^2^ fails because y is outside the character class.
        /// </summary>
        public bool IsInVertexForm(string rightSide)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(rightSide, @"[+-]*[0-9]*\([0-9x\+\-]+\)\^[\+]*[0-9]+\^")
                   || System.Text.RegularExpressions.Regex.IsMatch(rightSide, @"[+-]*[0-9]*\([0-9x\+\-]+\)\^[\+]*[0-9]+\^[\+\-]+[0-9]+")
                   || System.Text.RegularExpressions.Regex.IsMatch(rightSide, @"[+-]*[0-9]+[\+\-0-9]+\([0-9x\+\-]+\)\^[\+]*[0-9]+\^");
        }

        /// <summary>
        /// Brings a parabola to a form with the squared variable's partner alone on the left and
        /// the vertex-form expression on the right. It chooses which variable to isolate, moves
        /// terms across, isolates that variable, and completes the square on the right. It then
        /// divides away a leftover coefficient and finally reorders the right side so the squared
        /// term comes first.
        /// </summary>
        StepHolder SetupLineParabola()
        {
            StepHolder lineSteps = new StepHolder();
            // A single right-hand term is first run through divideOutExpr, and the result is
            // written into str directly rather than through a new ConicStr.
            if (_cConicTxt.RightSide.numberOfTerms == 1)
                _cConicTxt.str = _cConicTxt.LeftSide.str + _cConicTxt.Equal + new CompoundExprOper(_cConicTxt.RightSide.str, ProbInfo).divideOutExpr().lastOrOriginal(_cConicTxt.RightSide.str);
            // When the checks report x at degree 1 and y at degree 2, the parabola opens sideways
            // and x is isolated. Every other case isolates y. The chosen variable is stored in the
            // inherited Var and reused by later steps.
            if (_cConicTxt.FindDegreeLagrange("x",1) == 1 && _cConicTxt.FindDegreeLagrange("y",2) == 2)
                Var = "x";
            else
                Var = "y";
            lineSteps.merge(MoveSides(true),"Arrange all the terms containing #" + Var + "# on the left side and all other terms on the right hand side.");
            _cConicTxt = new ConicStr(lineSteps.lastOrOriginal(_cConicTxt.str));
            bool inVertexForm = IsInVertexForm(_cConicTxt.RightSide.str);
            // The right side already holds a squared group but the left side is more than the bare
            // variable, so the variable is isolated and the right side simplified. The equation
            // then keeps its square without being re-solved.
            if (_cConicTxt.LeftSide.replaceFrontPlus() != Var && (_cConicTxt.RightSide.str.Contains(")^2^") || _cConicTxt.RightSide.str.Contains(")^+2^")))
            {
                StepHolder isolateVarSteps = new StepHolder();
                isolateVarSteps.merge(new EquationOper(_cConicTxt.str, ProbInfo, Var).IsolateVar());
                _cConicTxt = new ConicStr(isolateVarSteps.lastOrOriginal(_cConicTxt.str));
                CEqTxt = new EquationStr(_cConicTxt.str);
                lineSteps.merge(isolateVarSteps, "Isolate #" + Var + "# to the left side of the equation.");
                lineSteps.merge(SimplifyRightSide(true,false,true,false,true), "Simplify the right side of the equation.");
                _cConicTxt = new ConicStr(lineSteps.lastOrOriginal(_cConicTxt.str));
            }
            else if (!inVertexForm)
            {
                // Without a squared group, and not already in vertex form, the equation is solved
                // for Var so the right side becomes a polynomial ready for completing the square.
                EquationOper fixMulti = new EquationOper(_cConicTxt.str, ProbInfo, Var);
                _cConicTxt = new ConicStr(fixMulti.Solve(true).lastOrOriginal(_cConicTxt.str));
            }
            // Vertex form is judged from the right side before the changes above, so an equation
            // that started in vertex form skips completing the square entirely.
            if (!inVertexForm)
            {
                StepHolder findSqSteps = new StepHolder();
                string csqLeftSide = lineSteps.lastOrOriginal("");
                // A multi-term right side goes through findSq. A single term is first divided out
                // and then completed. In both cases a result containing cannot leaves the equation
                // as it was.
                if (_cConicTxt.RightSide.numberOfTerms > 1)
                {
                    findSqSteps = new SimplePolyOper(_cConicTxt.RightSide.str, ProbInfo).findSq(true);
                    if (!findSqSteps.last.ToLower().Contains("cannot"))
                    {
                        lineSteps.merge(findSqSteps,"Complete the square on the right side of the equation.");
                        csqLeftSide = (string.IsNullOrEmpty(findSqSteps.last)) ? "" : Var + "=" + findSqSteps.last;
                    }
                }
                else
                {
                    findSqSteps = new SimplePolyOper(new CompoundExprOper(_cConicTxt.RightSide.str, ProbInfo).divideOutExpr().lastOrOriginal(_cConicTxt.RightSide.str), ProbInfo).CompleteTheSquareNewForPloy();
                    if (!findSqSteps.last.ToLower().Contains("cannot"))
                    {
                        lineSteps.merge(findSqSteps,"Complete the square on the right side of the equation.");
                        csqLeftSide = (string.IsNullOrEmpty(findSqSteps.last)) ? "" : Var + "=" + findSqSteps.last;
                    }
                }
                // csqLeftSide holds the completed equation, or the last line step when no
                // completion succeeded. An empty value leaves both views untouched.
                CEqTxt = new EquationStr(string.IsNullOrEmpty(csqLeftSide) ? CEqTxt.str : csqLeftSide);
                _cConicTxt = new ConicStr(string.IsNullOrEmpty(csqLeftSide) ? _cConicTxt.str : csqLeftSide);
            }
            CompoundExprStr subMonomial = new CompoundExprStr();
            // If the left side still carries a coefficient on Var, as in 2y, that coefficient
            // becomes subMonomial and every term is divided by it below. An equation already
            // complete for Var leaves subMonomial empty and skips the division.
            if (CEqTxt.LeftSide.hasVariable(Var) && !CEqTxt.get_equationComplete(Var))
                subMonomial = CEqTxt.LeftSide.getExpr(0).getExprExceptVar(Var);
            if (subMonomial.str != "")
            {
                lineSteps.startPoly = "";
                lineSteps.endPoly = "";
                // The first factor of the right side's leading numerator is factored. If that
                // works, the factored form replaces it in parentheses, and the factor's first
                // piece becomes the text to protect during the division.
                string factorExpr = CEqTxt.RightSide.getExpr(0).numerator.getFactor(0).str;
                StepHolder factorNumber = new PolyOper(factorExpr,ProbInfo).factor(false);
                if(factorNumber.last != "")
                {
                    string factorExprFive = new CompoundFactorStr(factorNumber.last).getFactor(0).str;
                    CEqTxt = new EquationStr(CEqTxt.str.Replace(factorExpr,"(" + factorNumber.last + ")"));
                    factorExpr = factorExprFive;
                }
                // In a compound leading term the protected text is replaced by the symbol N before
                // DivideEachTerm runs. After the merge, replaceVarWithValue writes the original
                // text back in place of N.
                string newCEq = CEqTxt.RightSide.getExpr(0).IsCompound ? CEqTxt.str.Replace(factorExpr, "N") : CEqTxt.str;
                StepHolder dodgr = new EquationOperCore(newCEq,ProbInfo,"","").DivideEachTerm(subMonomial,"",false,true);
                lineSteps.merge(dodgr,"Divide each expression by #" + subMonomial + "# and simplify.");
                if (factorExpr != "")
                    lineSteps.replaceVarWithValue("N", factorExpr);
                if (lineSteps.last != "")
                {
                    _cConicTxt = new ConicStr(lineSteps.last);
                    CEqTxt = new EquationStr(lineSteps.last);
                }
            }
            lineSteps.startPoly = _cConicTxt.LeftSide.str + _cConicTxt.Equal;
            lineSteps.endPoly = "";
            string newRight = "";
            // Variable terms joined by multiplication keep their place, other variable terms move
            // to the front, and constants go to the end. For example, +3+2(x-1)^2^ becomes
            // 2(x-1)^2^+3, the order IdentifyParabola reads by position.
            foreach (CompoundExprStr rightExpr in _cConicTxt.RightSide.getExprAll())
            {
                if (rightExpr.hasVariable())
                {
                    if (rightExpr.oper == "*")
                        newRight = newRight + rightExpr.str;
                    else
                        newRight = rightExpr.str + newRight;
                }
                else
                    newRight = newRight + rightExpr.str;
            }
            lineSteps.add(newRight, "Reorder the right side of the equation to match the vertex form of a parabola.");
            if (lineSteps.last != "")
            {
                _cConicTxt = new ConicStr(lineSteps.last);
                CEqTxt = new EquationStr(lineSteps.last);
            }
            return lineSteps;
        }
        /// <summary>
        /// Applies only when the left side has exactly two terms; otherwise it returns no steps and
        /// the equation is unchanged. It flips every sign if the right side is negative, divides
        /// every term by the right side, then rebuilds each left term as its squared factor over a
        /// single denominator, giving term+term=+1.
        /// </summary>
        StepHolder MakeEqualToOne()
        {
            StepHolder eqToOneSteps = new StepHolder();
            string newRightSide = "";
            string rightSide = "";
            string newExpr = "";
            if (_cConicTxt.LeftSide.numberOfTerms == 2)
            {
                // For a negative right side every term on both sides has its sign flipped. Terms
                // with any other leading operator are dropped from the rebuilt text.
                if (new ExprStr(_cConicTxt.RightSide.str).isNegative)
                {
                    CEqTxt = new EquationStr(_cConicTxt.str);
                    string newLeftSide = "";
                    string newRight = "";
                    foreach (CompoundExprStr expr in _cConicTxt.LeftSide.getExprAll())
                    {
                        if (expr.oper == "+")
                            newLeftSide += "-" + expr.removeFrontOper();
                        else if (expr.oper == "-")
                            newLeftSide += "+" + expr.removeFrontOper();
                    }
                    newLeftSide += CEqTxt.Equal;
                    foreach (CompoundExprStr expr in _cConicTxt.RightSide.getExprAll())
                    {
                        if (expr.oper == "+")
                            newRight += "-" + expr.removeFrontOper();
                        else if (expr.oper == "-")
                            newRight += "+" + expr.removeFrontOper();
                    }
                    eqToOneSteps.add(newLeftSide + newRight, "Flip the sign on each term of the equation so the term on the right side is positive.");
                    _cConicTxt = new ConicStr(eqToOneSteps.last);
                }
                // rightSide is kept for the whole loop below, because each term's new denominator
                // is also divided by it when the right side is not 1.
                if (!_cConicTxt.RightSide.isOne())
                {
                    rightSide = _cConicTxt.RightSide.replaceFrontPlus();
                    newRightSide = _cConicTxt.LeftSide.getExprAll().Aggregate(newRightSide, (current, expr) => (current + expr.str + "/(" + rightSide + ")"));
                    newRightSide += _cConicTxt.Equal;
                    newRightSide = _cConicTxt.RightSide.getExprAll().Aggregate(newRightSide, (current, expr) => (current + expr.str + "/(" + rightSide + ")"));
                    eqToOneSteps.add(newRightSide, "Divide each term by #" + rightSide + "# to make the right side equal to #1#.");
                }
                foreach (CompoundExprStr expr in _cConicTxt.LeftSide.getExprAll())
                {
                    CompoundExprStr denAndNum;
                    CompoundFactorStr numer = expr.numerator;
                    // A term whose only numerator factor holds a single fraction inside its
                    // parentheses is simplified and factored first, so its coefficient and
                    // denominator can be read separately.
                    if (numer.FactorCount == 1 && new PolyStr(numer.getFactor(0).insideParen.str).numberOfTerms == 1 && new CompoundExprStr(numer.getFactor(0).insideParen.str).IsFraction)
                    {
                        denAndNum = new CompoundExprStr(new PolyOper(expr.str, ProbInfo).simplify(false).lastOrOriginal(expr.str));
                        denAndNum = new CompoundExprStr(new PolyOper(denAndNum.str, ProbInfo).factor(false).lastOrOriginal(denAndNum.str));
                    }
                    else
                        denAndNum = expr;
                    string newDenom = "";
                    // The new denominator starts as the term's front coefficient, unless that is 1
                    // or -1, and is then divided by the term's own denominator and by the right
                    // side. For example, coefficient 4 with right side 36 gives 4/(36).
                    if (!denAndNum.numerator.frontTerm.isOne & !denAndNum.numerator.frontTerm.isNegOne)
                        newDenom = denAndNum.numerator.frontTerm.valu.str;
                    if (denAndNum.denominator.str != "")
                    {
                        if (newDenom == "")
                            newDenom = "1";
                        newDenom += "/" + denAndNum.denominator.str;
                    }
                    if (!_cConicTxt.RightSide.isOne())
                    {
                        if (newDenom == "")
                            newDenom = "1";
                        newDenom += "/(" + rightSide + ")";
                    }
                    StepHolder simpDen = new PolyOper(newDenom, ProbInfo).simplify(false);
                    ExprStr newerDen = (simpDen.last != "") ? new ExprStr(simpDen.last) : new ExprStr(newDenom);
                    // When the simplified value has numerator 1, the term becomes its squared
                    // factor over the remaining denominator. In the example, 4/(36) simplifies to
                    // 1/9, so the term becomes (x-1)^2^/9.
                    if (newerDen.numerator.valu.isOne)
                    {
                        newExpr = newExpr + denAndNum.oper + denAndNum.numerator.frontTerm.vars + denAndNum.numerator.getFactor(0).str;
                        if (!newerDen.denominator.isOne)
                            newExpr = newExpr + "/" + newerDen.denominator.replaceFrontPlus();
                    }
                    else
                    {
                        // Any other value is inverted, and its absolute value is placed under the
                        // factor. For example, 2/3 becomes 3/2 and the term becomes factor/(3/2).
                        newerDen = new ExprStr(newerDen.Invert());
                        if (denAndNum.numerator.FactorCount > 0)
                            newExpr = newExpr + denAndNum.oper + denAndNum.numerator.getFactor(0).str + "/(" + newerDen.abs() + ")";
                        else
                            newExpr = newExpr + denAndNum.oper + denAndNum.numerator.frontTerm.vars + "/(" + newerDen.abs() + ")";
                    }
                }
                PolyStr newPoly = new PolyStr(newExpr);
                // If the rebuilt left side starts with a negative term, the two terms are swapped
                // so the equation begins with the positive one.
                if (newPoly.getExpr(0).isNegative)
                    newExpr = newPoly.getExpr(1).str + newPoly.getExpr(0).str;
                eqToOneSteps.add(newExpr + "=+1", "Simplify each term in the equation in order to set the right side equal to #1#.  The standard form of an ellipse or hyperbola requires the right side of the equation be #1#.");
                CEqTxt = new EquationStr(eqToOneSteps.last);
                _cConicTxt = new ConicStr(eqToOneSteps.last);
            }
            return eqToOneSteps;
        }
        /// <summary>
        /// Reads a, h and k by position from a right side already arranged by SetupLineParabola,
        /// then derives direction, vertex, p, focus, axis and directrix. For y=2(x-1)^2^+3 this
        /// gives a=2, h=1, k=3, p=1/8, focus (1,25/8), axis x=1 and directrix y=23/8. Each only
        /// flag returns right after its feature.
        /// </summary>
        StepHolder IdentifyParabola(string origEq, bool vertexOnly, bool symmetryOnly = false, bool focusOnly = false, bool directrixOnly = false, bool showDirectionIfVertexOnly = false)
        {
            StepHolder parSteps = new StepHolder();
            ExprStr a = new ExprStr();
            ExprStr h;
            ExprStr k;
            // For an equation of the form x= the roles swap: a is the coefficient apart from y, h
            // is the added constant term, and k is the negated second term inside the parentheses.
            bool isXequal = CEqTxt.get_equationComplete("x");
            if (isXequal)
            {
                a = new ExprStr(_cConicTxt.RightSide.getExpr(0).frontExpr.getExprExceptVar("y"));
                h = (_cConicTxt.RightSide.numberOfTerms > 1) ? new ExprStr(_cConicTxt.RightSide.getExpr(1).str) : new ExprStr("+0");
                k = (_cConicTxt.RightSide.isCompound) ? new ExprStr(new PolyOper(_cConicTxt.RightSide.getExpr(0).numerator.getFactor(0).insideParen.getExpr(1).str + "*-1", ProbInfo).simplify(false).last) : new ExprStr("+0");
            }
            else
            {
                int kLocation = 0;
                int hLocation = 0;
                string newSecondTerm = (_cConicTxt.RightSide.numberOfTerms > 1) ? _cConicTxt.RightSide.getExpr(1).oper : "";
                // With more than two terms and a second term joined by multiplication, the
                // coefficient and the squared group are separate pieces. a comes from the first
                // piece, h from the second, and k from the third.
                if (_cConicTxt.RightSide.numberOfTerms > 2 & newSecondTerm == "*")
                {
                    a = new ExprStr(_cConicTxt.RightSide.getExpr(0).frontExpr.getExprExceptVar("x"));
                    kLocation = 2;
                    hLocation = 1;
                }
                else
                {
                    // A term is treated as part of the x product if it contains x or is followed
                    // by multiplication. The first such term supplies a. Any term not followed by
                    // multiplication and without x supplies k.
                    foreach (CompoundExprStr examineExpr in _cConicTxt.RightSide.getExprAll())
                    {
                        if (examineExpr.hasVariable("x") || _cConicTxt.RightSide.getRemainingExpr(examineExpr).StartsWith("*"))
                        {
                            if (a.str == "")
                                a = new ExprStr(examineExpr.frontExpr.getExprExceptVar("x"));
                            if (examineExpr.hasVariable("x"))
                                hLocation = examineExpr.id;
                        }
                        else if (!_cConicTxt.RightSide.getRemainingExpr(examineExpr).StartsWith("*"))
                            kLocation = examineExpr.id;
                    }
                }
                // k is +0 when the right side has one term or is only a product of two pieces,
                // because no constant follows the square.
                k = (_cConicTxt.RightSide.numberOfTerms == 1 || _cConicTxt.RightSide.numberOfTerms == 2 && _cConicTxt.RightSide.getExpr(1).oper == "*") ? new ExprStr("+0") : new ExprStr(_cConicTxt.RightSide.getExpr(kLocation).str);
                // A bare (x) inside the parentheses gives h=0. Otherwise h is the negated second
                // inner term, so (x-1) gives -1*-1 = 1.
                if (_cConicTxt.RightSide.getExpr(hLocation).numerator.getFactor(0).insideParen.numberOfTerms == 1)
                    h = new ExprStr("0");
                else
                    h = (_cConicTxt.RightSide.isCompound) ? new ExprStr(new PolyOper((_cConicTxt.RightSide.getExpr(hLocation).numerator.getFactor(0).insideParen.getExpr(1).str + "*-1").TrimStart('*'), ProbInfo).simplify(false).last) : new ExprStr("+0");
            }
            // A coefficient read as a lone sign, as in -(x-1)^2^, stands for 1, so it is turned
            // into a number that toDecimal and later formulas can use.
            if (a.str == "+")
                a = new ExprStr("+1");
            else if (a.str == "-")
                a = new ExprStr("-1");
            parSteps.Add(new ProbStep
            {
                new Explanation("Use the vertex form, {0}, to determine the values of {1}, {2}, and {3}.", "y=a(x-h)^+2^+k", "a", "h", "k"),
                new Explanation("{0}", "a=" + a.str),
                new Explanation("{0}", "h=" + h.str),
                new Explanation("{0}", "k=" + k.str)
            });
            string directionLetter = "";
            string focusPoint = "";
            string symmetryLine = "";
            // Direction is skipped when only the vertex is asked for, unless
            // showDirectionIfVertexOnly is set, and is skipped for focus-only and directrix-only
            // requests.
            if ((!vertexOnly || showDirectionIfVertexOnly) && !focusOnly && !directrixOnly)
            {
                parSteps.merge(ParabolaDirection(a,isXequal));
                directionLetter = parSteps.last;
            }
            string vertexPoint = "(" + h.str + "," + k.str + ")";
            parSteps.Add(new ProbStep
            {
                new Explanation("Find the vertex {0}.", "(h,k)"),
                new Explanation("{0}", vertexPoint)
            });
            // graphInput grows by one underscore-separated field per feature, so an early return
            // leaves only the fields computed so far.
            parSteps.graphInput = origEq + "_" + vertexPoint + "_";
            if (vertexOnly)
                return parSteps;
            // p is computed for every request past the vertex, because both the focus and the
            // directrix need it.
            StepHolder makeFocus = ParabolaDistancefromVertexToFocus(a);
            makeFocus.CreateMoreSteps(new Explanation("Find {0}, the distance from the vertex to the focus.", "p"));
            parSteps.merge(makeFocus);
            ExprStr distFromFocus = new ExprStr(makeFocus.last);
            if (!directrixOnly)
            {
                StepHolder focusThings = ParabolaFocus(h, k, distFromFocus, isXequal);
                parSteps.merge(focusThings,"Find the focus.");
                focusPoint = focusThings.last;
                parSteps.graphInput = parSteps.graphInput + focusPoint + "_";
                if (focusOnly)
                    return parSteps;
            }
            if (!directrixOnly)
            {
                // The axis passes through the vertex: it is horizontal, y=k, for an x= parabola
                // and vertical, x=h, otherwise.
                if (isXequal)
                    symmetryLine = "y=" + new PointStr(vertexPoint).Y.str;
                else
                    symmetryLine = "x=" + new PointStr(vertexPoint).X.str;
                parSteps.Add(new ProbStep
                {
                    new Explanation("Find the axis of symmetry by finding the line that passes through the vertex and the focus."),
                    new Explanation("{0}", symmetryLine)
                });
                parSteps.graphInput = parSteps.graphInput + symmetryLine + "_";
                if (symmetryOnly)
                    return parSteps;
            }
            StepHolder direcThings = ParabolaDirectrix(h, k, distFromFocus, isXequal);
            parSteps.merge(direcThings,"Find the directrix.");
            // A directrix-only request returns before the directrix is added to graphInput and
            // before the summary, so its graphInput holds just the equation and vertex.
            if (directrixOnly)
                return parSteps;
            string dericString = direcThings.last;
            parSteps.graphInput += dericString;
            parSteps.Add(new ProbStep
            {
                new Explanation("Use the properties of the parabola to analyze and graph the parabola."),
                new Explanation("Direction: " + directionLetter),
                new Explanation("Vertex: {0}", vertexPoint),
                new Explanation("Focus: {0}", focusPoint),
                new Explanation("Axis of Symmetry: {0}", symmetryLine),
                new Explanation("Directrix: {0}", dericString)
            });
            return parSteps;
        }
        /// <summary>
        /// Returns nothing unless the left side has exactly two terms. It picks the orientation
        /// from IsNegX, gets a, b, h and k from matchHyp, then works through center, c, vertices,
        /// foci, eccentricity, focal parameter and asymptotes, returning early for any only flag.
        /// With asymptotesOnly the feature chain is skipped and only the asymptotes are produced.
        /// </summary>
        StepHolder IdentifyHyperbola(string origEq, bool asymptotesOnly,bool centerOnly = false, bool verticesOnly = false, bool fociOnly = false, bool eccentricityOnly = false, bool focalParamOnly = false)
        {
            StepHolder hypSteps = new StepHolder();
            ExprStr a = new ExprStr(),
                    b = new ExprStr(),
                    h = new ExprStr(),
                    k = new ExprStr();
            if (_cConicTxt.LeftSide.numberOfTerms != 2)
                return hypSteps;
            if (_cConicTxt.LeftSide.getExpr(0).isNegative)
                _cConicTxt = new ConicStr(_cConicTxt.LeftSide.getExpr(1).str + _cConicTxt.LeftSide.getExpr(0).str + "=" + _cConicTxt.RightSide.str);
            // When the leading term involves y, IsNegX selects the vertical form with y first.
            // HypVertices, HypFoci and HypAsymptotes branch on the same flag.
            string hypDir = !_cConicTxt.IsNegX ? "(x-h)^2^/a^2^-(y-k)^2^/b^2^=1" : "(y-k)^2^/a^2^-(x-h)^2^/b^2^=1";
            hypSteps.add(hypDir, (asymptotesOnly) ? "This is the form of a hyperbola. Use this form to determine the values used to find the asymptotes of the hyperbola." : "This is the form of a hyperbola. Use this form to determine the values used to find vertices and asymptotes of the hyperbola.");
            CompoundExprStr ex1 = _cConicTxt.LeftSide.getExpr(0), ex2 = _cConicTxt.LeftSide.getExpr(1);
            hypSteps.merge(matchHyp(ex1, ex2));
            // The indices assume the order a, b, k, h in which matchHyp lists its values.
            // Reordering those explanations would swap the values read here.
            EquationSystemStr findExprStrs = new EquationSystemStr(hypSteps.last);
            a.str = findExprStrs.get_equation(0).RightSide.str;
            b.str = findExprStrs.get_equation(1).RightSide.str;
            k.str = findExprStrs.get_equation(2).RightSide.str;
            h.str = findExprStrs.get_equation(3).RightSide.str;
            ExprStr distCentertoFocus = null;
            string centerPoint = "";
            string vertices = "";
            string foci = "";
            string eccOfHyp = "";
            string hypFocParam = "";
            if(!asymptotesOnly)
            {
                hypSteps.graphInput = origEq + "_";
                if (!fociOnly && !verticesOnly && !eccentricityOnly && !focalParamOnly)
                {
                    hypSteps.merge(HyperbolaCenter(_cConicTxt.str,asymptotesOnly,h,k),"Find the center.");
                    centerPoint = hypSteps.last;
                    hypSteps.graphInput = hypSteps.graphInput + centerPoint + "_";
                    if (centerOnly)
                        return hypSteps;
                }
                // c is needed by both the foci and the focal parameter, so it is computed unless
                // only vertices or only eccentricity are wanted.
                if (!verticesOnly && !eccentricityOnly)
                {
                    StepHolder makeFocus = HypDistancefromCenterToFocus(a, b);
                    makeFocus.CreateMoreSteps(new Explanation("Find {0}, the distance from the center to a focus.", "c"));
                    hypSteps.merge(makeFocus);
                    distCentertoFocus = new ExprStr(makeFocus.last);
                }
                if (!fociOnly && !eccentricityOnly && !focalParamOnly)
                {
                    hypSteps.merge(HypVertices(a, k, h),"Find the vertices.");
                    vertices = hypSteps.last;
                    // The vertex pair is stored with a comma between points. Each point boundary
                    // becomes an underscore so every vertex is its own graphInput field.
                    hypSteps.graphInput += vertices.Replace("),(", ")_(");
                    if (verticesOnly)
                        return hypSteps;
                }
                if (!eccentricityOnly && !focalParamOnly)
                {
                    hypSteps.merge(HypFoci(k, h, distCentertoFocus), "Find the foci.");
                    foci = hypSteps.last;
                    hypSteps.graphInput += foci.Replace("),(", ")_(");
                    if (fociOnly)
                        return hypSteps;
                }
                if (!focalParamOnly)
                {
                    hypSteps.merge(HypEccentricity(a, b), "Find the eccentricity.");
                    eccOfHyp = hypSteps.last;
                    if (eccentricityOnly)
                        return hypSteps;
                }
                // The focal parameter divides b squared by the c found in the focus-distance step
                // above. With a=3 and b=4, c=5, eccentricity 5/3 and focal parameter 16/5.
                hypSteps.merge(HypFocalParam(b, distCentertoFocus),"Find the focal parameter.");
                hypFocParam = hypSteps.last;
                if (focalParamOnly)
                    return hypSteps;
            }
            hypSteps.merge(HypAsymptotes(true, a, b, k, h));
            string asymptotes = hypSteps.last;
            if (!asymptotesOnly)
            {
                hypSteps.Add(new ProbStep
                {
                    new Explanation("These values represent the important values for graphing and analyzing a hyperbola."),
                    new Explanation("Center: {0}", centerPoint),
                    new Explanation("Vertices: {0}", vertices),
                    new Explanation("Foci: {0}", foci),
                    new Explanation("Eccentricity: {0}", eccOfHyp),
                    new Explanation("Focal Parameter: {0}", hypFocParam),
                    new Explanation("Asymptotes: {0}, {1}", asymptotes.Split(',')[0], asymptotes.Split(',')[1])
                });
                // graphInput is replaced, not extended, with a fresh string from getGraphInput,
                // the vertices and both asymptotes. The center and foci added earlier survive only
                // on the early-return paths. The comma split relies on HypAsymptotes joining
                // exactly two equations with one comma.
                hypSteps.graphInput = hypSteps.getGraphInput(origEq) + "_" + vertices.Replace("),(", ")_(") + "_Asymptote:" + asymptotes.Split(',')[0] + "_Asymptote:" + asymptotes.Split(',')[1];

            }
            else
            {
                hypSteps.add("Asymptotes: " + asymptotes, "The asymptotes are #" + asymptotes.Replace(",", "and") + "#.");
                hypSteps.graphInput = hypSteps.getGraphInput(origEq) + "_Asymptote:" + asymptotes.Split(',')[0] + "_Asymptote:" + asymptotes.Split(',')[1];
            }
            return hypSteps;
        }
        /// <summary>
        /// Returns nothing unless the left side has exactly two terms. It decides which denominator
        /// is the larger and therefore a, matches a, b, h and k, then computes center, c, vertices
        /// and foci. centerOnly, verticesOnly and fociOnly each return once their feature is done.
        /// A missing denominator counts as 1.
        /// </summary>
        StepHolder IdentifyEllipse(string origEq,bool centerOnly = false, bool verticesOnly = false, bool fociOnly = false)
        {
            StepHolder ellSteps = new StepHolder();
            ExprStr a = new ExprStr();
            ExprStr b = new ExprStr();
            ExprStr h = new ExprStr();
            ExprStr k = new ExprStr();
            if (_cConicTxt.LeftSide.numberOfTerms != 2)
                return ellSteps;
            bool xForAValue;
            CompoundExprStr ex1 = _cConicTxt.LeftSide.getExpr(0), ex2 = _cConicTxt.LeftSide.getExpr(1);
            ex1 = new CompoundExprStr(new CompoundExprOper(ex1.str, ProbInfo).removeExtraParen().lastOrOriginal(ex1.str));
            ex2 = new CompoundExprStr(new CompoundExprOper(ex2.str, ProbInfo).removeExtraParen().lastOrOriginal(ex2.str));
            string denominator1 = ex1.denominator.str == "" ? "1" : ex1.denominator.str;
            string denominator2 = ex2.denominator.str == "" ? "1" : ex2.denominator.str;
            MultiInequalityOper x;
            string ellDir;
            // This asks whether the x denominator is at least the y denominator. The answer is
            // found by testing whether denominator1<=x<=denominator2 has a solution. If it has none, the larger
            // value sits under y and the major axis is vertical.
            x = new MultiInequalityOper((ex1.hasVariable("y")) ? denominator1 + "<=x<=" + denominator2 : denominator2 + "<=x<=" + denominator1, "x", ProbInfo);
            if (x.solve().noSolution)
            {
                xForAValue = false;
                ellDir = "(x-h)^2^/b^2^+(y-k)^2^/a^2^=1";
            }
            else
            {
                xForAValue = true;
                ellDir = "(x-h)^2^/a^2^+(y-k)^2^/b^2^=1";
            }
            ellSteps.add(ellDir, "This is the form of an ellipse. Use this form to determine the values used to find center along with the major and minor axis of the ellipse.");
            ellSteps.merge(matchEllipse(ex1,ex2,xForAValue));
            // As with the hyperbola, the four values are read in the a, b, k, h order used by
            // matchEllipse.
            EquationSystemStr findExprStrs = new EquationSystemStr(ellSteps.last);
            a.str = findExprStrs.get_equation(0).RightSide.str;
            b.str = findExprStrs.get_equation(1).RightSide.str;
            k.str = findExprStrs.get_equation(2).RightSide.str;
            h.str = findExprStrs.get_equation(3).RightSide.str;
            ellSteps.graphInput = origEq + "_";
            string center = "";
            if (!verticesOnly && !fociOnly)
            {
                ellSteps.merge(EllipseCenter(h, k),"Find the center.");
                center = ellSteps.last;
                ellSteps.graphInput = ellSteps.graphInput + center + "_";
                if (centerOnly)
                    return ellSteps;
            }
            ExprStr distCentertoFoci = new ExprStr();
            // c is skipped for a vertices-only request. For a foci-only request c is computed but
            // the vertices are not, so verticesThing keeps its default empty fields.
            if (!verticesOnly)
            {
                StepHolder getSqrt = EllipseDistancefromCenterToFocus(a, b);
                getSqrt.CreateMoreSteps(new Explanation("Find {0}, the distance from the center to a focus.", "c"));
                ellSteps.merge(getSqrt);
                distCentertoFoci = new ExprStr(ellSteps.last);
            }
            EllipseVerticesStruct verticesThing = new EllipseVerticesStruct();
            if (!fociOnly)
            {
                verticesThing = EllipseVertices(h, a, k, xForAValue);
                ellSteps.merge(verticesThing.steps, "Find the vertices.");
                ellSteps.graphInput = ellSteps.graphInput + verticesThing.vertex1 + "_" + verticesThing.vertex2 + "_";
                if (verticesOnly)
                    return ellSteps;
            }
            
            // The foci run whenever no earlier only flag has returned, and are followed by the
            // summary unless fociOnly is set.
            EllipseFociStruct fociThing = EllipseFoci(h, distCentertoFoci, k, xForAValue);
            ellSteps.merge(fociThing.steps, "Find the foci.");
            ellSteps.graphInput = ellSteps.graphInput + fociThing.foci1 + "_" + fociThing.foci2 + "_";
            if (fociOnly)
                return ellSteps;
            ellSteps.Add(new ProbStep
            {
                new Explanation("These values represent the important values for graphing and analyzing an ellipse."),
                new Explanation("Center: {0}", center),
                new Explanation("{0}: {1}", new WordLiteral("Vertex",1), verticesThing.vertex1),
                new Explanation("{0}: {1}", new WordLiteral("Vertex",2), verticesThing.vertex2),
                new Explanation("{0}: {1}", new WordLiteral("Focus",1), fociThing.foci1),
                new Explanation("{0}: {1}", new WordLiteral("Focus",2), fociThing.foci2)
            });
            // graphInput is rebuilt in full here. The pieces appended along the way matter only to
            // the early-return paths.
            ellSteps.graphInput = ellSteps.getGraphInput(origEq) + "_" + center + "_" + verticesThing.vertex1 + "_" + verticesThing.vertex2 + "_" + fociThing.foci1 + "_" + fociThing.foci2;
            return ellSteps;
        }

        public StepHolder EllipseCenter(ExprStr h, ExprStr k)
        {
            StepHolder centerSteps = new StepHolder();
            string newSol = "(" + h.str + "," + k.str + ")";
            centerSteps.Add(new ProbStep
            {
                new Explanation("The center of an ellipse follows the form of {0}. Substitute in the values of {1} and {2}.", "(h,k)", "h", "k"),
                new Explanation("{0}", newSol)
            });
            return centerSteps;
        }

        public StepHolder EllipseDistancefromCenterToFocus(ExprStr a, ExprStr b)
        {
            StepHolder eccFormulaSteps = new StepHolder();
            // Builds c from a squared minus b squared in the same notation as the displayed
            // formula, so a=5 and b=3 give c=4 once simplified.
            string equationStr = "~;2;((" + a.str + ")^2^-(" + b.str + ")^2^)~";
            eccFormulaSteps.Add(new ProbStep
            {
                new Explanation("Find the distance from the center to a focus of the ellipse by using the following formula."),
                new Explanation("{0}", "~;2;(a^2^-b^2^)~")
            });
            eccFormulaSteps.Add(new ProbStep
            {
                new Explanation("Substitute the values of {0} and {1} in the formula.", "a", "b"),
                new Explanation("{0}", equationStr)
            });
            eccFormulaSteps.merge(new PolyOper(equationStr, ProbInfo).simplify(false),"Simplify.");
            return eccFormulaSteps;

        }

        /// <summary>
        /// xIsA places the major axis along x, giving foci (h+c,k) and (h-c,k); otherwise the foci
        /// are (h,k+c) and (h,k-c). Each focus is the last line of its Simplify step, showing the
        /// simplified coordinate or the unsimplified text if simplification returns nothing.
        /// </summary>
        public EllipseFociStruct EllipseFoci(ExprStr h, ExprStr c, ExprStr k, bool xIsA)
        {
            EllipseFociStruct fociThings = new EllipseFociStruct();
            StepHolder steps = new StepHolder();
            string equationStr;
            if (xIsA)
            {
                steps.Add(new ProbStep
                {
                    new Explanation("The first focus of an ellipse can be found by adding {0} to {1}.", "c", "h"),
                    new Explanation("{0}", "(h+c,k)")
                });
                equationStr = h.str + c.addplus();
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "c", "k"),
                    new Explanation("{0}", "(" + equationStr + "," + k.str + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + "," + k.str + ")")
                });
                fociThings.foci1 = steps.last;
                steps.Add(new ProbStep
                {
                    new Explanation("The second vertex of an ellipse can be found by subtracting {0} from {1}.", "c", "h"),
                    new Explanation("{0}", "(h-c,k)")
                });
                // c is wrapped in parentheses after the minus so the whole value, sign included,
                // is subtracted. With h=2 and c=4 the text is 2-(4) and simplifies to -2.
                equationStr = h.str + "-(" + c.addplus() + ")";
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "c", "k"),
                    new Explanation("{0}", "(" + equationStr + "," + k.str + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + "," + k.str + ")")
                });
                fociThings.foci2 = steps.last;
            }
            else
            {
                steps.Add(new ProbStep
                {
                    new Explanation("The first focus of an ellipse can be found by adding {0} to {1}.", "c", "k"),
                    new Explanation("{0}", "(h,k+c)")
                });
                equationStr = k.str + c.addplus();
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "c", "k"),
                    new Explanation("{0}", "(" + h.str + "," + equationStr + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + h.str + "," + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + ")")
                });
                fociThings.foci1 = steps.last;
                steps.Add(new ProbStep
                {
                    new Explanation("The first focus of an ellipse can be found by subtracting {0} from {1}.", "c", "k"),
                    new Explanation("{0}", "(h,k-c)")
                });
                equationStr = k.str + "-(" + c.addplus() + ")";
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "c", "k"),
                    new Explanation("{0}", "(" + h.str + "," + equationStr + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + h.str + "," + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + ")")
                });
                fociThings.foci2 = steps.last;
            }
            steps.Add(new ProbStep
            {
                new Explanation("Ellipses have two foci."),
                new Explanation("{0}: {1}", new WordLiteral("Focus", 1), fociThings.foci1),
                new Explanation("{0}: {1}", new WordLiteral("Focus", 2), fociThings.foci2)
            });
            fociThings.steps = steps;

            return fociThings;
        }

        /// <summary>
        /// Mirrors EllipseFoci with a in place of c, giving (h±a,k) when the major axis runs along
        /// x and (h,k±a) otherwise. For h=2, k=-1, a=5 along x the vertices are (7,-1) and (-3,-1).
        /// </summary>
        public EllipseVerticesStruct EllipseVertices(ExprStr h, ExprStr a, ExprStr k, bool xIsA)
        {
            EllipseVerticesStruct verticesThings = new EllipseVerticesStruct();
            StepHolder steps = new StepHolder();
            string equationStr;
            if(xIsA)
            {
                steps.Add(new ProbStep
                {
                    new Explanation("The first vertex of an ellipse can be found by adding {0} to {1}.", "a", "h"),
                    new Explanation("{0}", "(h+a,k)")
                });
                equationStr = h.str + a.addplus();
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "a", "k"),
                    new Explanation("{0}", "(" + equationStr + "," + k.str + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + "," + k.str + ")")
                });
                verticesThings.vertex1 = steps.last;
                steps.Add(new ProbStep
                {
                    new Explanation("The second vertex of an ellipse can be found by subtracting {0} from {1}.", "a", "h"),
                    new Explanation("{0}", "(h-a,k)")
                });
                equationStr = h.str + "-(" + a.addplus() + ")";
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "a", "k"),
                    new Explanation("{0}", "(" + equationStr + "," + k.str + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + "," + k.str + ")")
                });
                verticesThings.vertex2 = steps.last;
            }
            else
            {
                steps.Add(new ProbStep
                {
                    new Explanation("The first vertex of an ellipse can be found by adding {0} to {1}.", "a", "k"),
                    new Explanation("{0}", "(h,k+a)")
                });
                equationStr = k.str + a.addplus();
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "a", "k"),
                    new Explanation("{0}", "(" + h.str + "," + equationStr + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + h.str + "," + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + ")")
                });
                verticesThings.vertex1 = steps.last;
                steps.Add(new ProbStep
                {
                    new Explanation("The second vertex of an ellipse can be found by subtracting {0} from {1}.", "a", "k"),
                    new Explanation("{0}", "(h,k-a)")
                });
                equationStr = k.str + "-(" + a.addplus() + ")";
                steps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula.", "h", "a", "k"),
                    new Explanation("{0}", "(" + h.str + "," + equationStr + ")")
                });
                steps.Add(new ProbStep
                {
                    new Explanation("Simplify."),
                    new Explanation("{0}", "(" + h.str + "," + new PolyOper(equationStr, ProbInfo).simplify(false).lastOrOriginal(equationStr) + ")")
                });
                verticesThings.vertex2 = steps.last;
            }
            steps.Add(new ProbStep
            {
                new Explanation("Ellipses have two vertices."),
                new Explanation("{0}: {1}", new WordLiteral("Vertex",1), verticesThings.vertex1),
                new Explanation("{0}: {1}", new WordLiteral("Vertex",2), verticesThings.vertex2)
            });
            verticesThings.steps = steps;
            return verticesThings;
        }
        /// <summary>
        /// Gets a circle to squared groups with plain coefficients on the left and constants on the
        /// right. It cleans the left side, moves terms across with flipped signs, and multiplies by
        /// -1 if the variables were originally only on the right. It then finds the LCM of the
        /// squared-term coefficients and divides or multiplies every term by it, so
        /// 2(x-1)^2^+2(y-3)^2^=8 becomes (x-1)^2^+(y-3)^2^=4.
        /// </summary>
        StepHolder RemoveDenominatorsForCircle()
        {
            StepHolder circSteps = new StepHolder();
            StepHolder moveSteps = new StepHolder();
            moveSteps.endPoly = _cConicTxt.Equal + _cConicTxt.RightSide;
            moveSteps.merge(new PolyOper(_cConicTxt.LeftSide.str, ProbInfo).clean(false));
            _cConicTxt = new ConicStr(moveSteps.lastOrOriginal(_cConicTxt.str));
            circSteps.endPoly = "";
            string newLeft = "";
            string newRight = "";
            // Constants leave the left side with their sign flipped and variable terms leave the
            // right side the same way. For example, (x-1)^2^+(y+2)^2^-4=5 becomes roughly
            // (x-1)^2^+(y+2)^2^=+4+5.
            foreach (CompoundExprStr expr in _cConicTxt.LeftSide.getExprAll())
            {
                if (expr.hasVariable())
                    newLeft += expr.str;
                else
                    newRight = (expr.isNegative) ? newRight + "+" + expr.absNoSign() : newRight + "-" + expr.absNoSign();
            }
            foreach (CompoundExprStr expr in _cConicTxt.RightSide.getExprAll())
            {
                if (!expr.hasVariable())
                    newRight += expr.str;
                else
                    newLeft = (expr.isNegative) ? newLeft + "+" + expr.absNoSign() : newLeft + "-" + expr.absNoSign();
            }
            string newE = newLeft + "=" + newRight;
            // If the variables started only on the right, moving them leaves negated squares on
            // the left. Both sides are multiplied by -1 and simplified one at a time, so
            // 9=(x-1)^2^+y^2^ ends as (x-1)^2^+y^2^=9.
            if (CEqTxt.LeftSide.hasVariableNoConst == false && CEqTxt.RightSide.hasVariableNoConst)
            {
                StepHolder movingRL = new StepHolder();
                movingRL.add(newE, "Move all variables to the left side and all constants to the right side.");
                newE = "-(" + newLeft + ")=-(" + newRight + ")";
                movingRL.add(newE, "Multiply the left side and the right side by #-1#.");
                StepHolder lSide = new PolyOper("-(" + newLeft + ")", ProbInfo).simplify(false);
                StepHolder rSide = new PolyOper("-(" + newRight + ")", ProbInfo).simplify(false);
                lSide.CreateMoreSteps("Simplify the left side.");
                rSide.CreateMoreSteps("Simplify the right side.");
                movingRL.endPoly = "=-(" + newRight + ")";
                movingRL.merge(lSide);
                movingRL.endPoly = "";
                movingRL.startPoly = lSide.lastOrOriginal("-(" + newLeft + ")=") + "=";
                movingRL.merge(rSide);
                movingRL.startPoly = "";
                circSteps.merge(movingRL, "Move all variables in the equation to the left side and all constants to the right side of the equation.");
            }
            else
            {
                circSteps.Add(new ProbStep
                {
                    Explanation.MakeWordExplanation("Move all variables to the left side and all constants to the right side."),
                    new Explanation("{0}", newE)
                });
            }
            _cConicTxt = new ConicStr(circSteps.last);
            CEqTxt = new EquationStr(circSteps.last);
            // For each left term that has an exponent and a front value other than +1, this pairs
            // that value with the coefficient of the first inner term of the first left term. The
            // pairs are joined with commas, giving a list like 2*(1),2*(1), which is simplified
            // item by item below.
            string totalDen = _cConicTxt.LeftSide.getExprAll().Where(expr => expr.frontExpr.valueStr() != "+1" && expr.hasExponent()).Aggregate("", (current, expr) => (current + expr.frontExpr.valueStr() + "*(" + _cConicTxt.LeftSide.getExpr(0).numerator.getFactor(0).insideParen.getExpr(0).coefficient + "),")).TrimEnd(',');
            string lcmExpr = "";
            foreach (string s in totalDen.Split(','))
                lcmExpr += new PolyOper(s, ProbInfo).simplify(false).lastOrOriginal(s) + ",";
            lcmExpr = lcmExpr.TrimEnd(',');
            // An empty list means every squared term already has coefficient 1, and an LCM of +1
            // means the same after combining. In both cases no scaling step is added.
            if (lcmExpr != "")
            {
                string newerRight = "";
                StepHolder lcmthingy = new PolyListOper(lcmExpr, ProbInfo).findLCMUsingGCF();
                string lcm = lcmthingy.last;
                if (lcm != "+1")
                {
                    CompoundExprStr lcmNum = new CompoundExprStr(lcm);
                    foreach (CompoundExprStr s in _cConicTxt.LeftSide.getExprAll())
                    {
                        // An LCM of 1 over something is undone by multiplying by its denominator,
                        // and a general fraction by multiplying by its reciprocal. A whole number
                        // is divided out, so an LCM of 2 halves every term.
                        if (lcmNum.IsFraction && lcmNum.numerator.isOne())
                            newerRight = newerRight + "+" + new PolyOper(s.str + "*(" + lcmNum.denominator.replaceFrontPlus() + ")", ProbInfo, true, false, false, false, false, false, true, true, true, false, false, false, false).simplify(false).last;
                        else if (lcmNum.IsFraction && !lcmNum.numerator.isOne())
                            newerRight = newerRight + "+" + new PolyOper(s.str + "*(" + lcmNum.denominator.replaceFrontPlus() + ")/(" + lcmNum.numerator.replaceFrontPlus() + ")", ProbInfo, true, false, false, false, false, false, true, true, true, false, false, false, false).simplify(false).last;
                        else
                            newerRight = newerRight + "+" + new PolyOper(s.str + "/(" + lcm + ")", ProbInfo, true, false, false, false, false, false, true, true, true, false, false, false, false).simplify(false).last;
                    }
                    if (lcmNum.IsFraction && lcmNum.numerator.isOne())
                    {
                        string r1 = new PolyOper("(" + _cConicTxt.RightSide.str + ")*(" + lcmNum.denominator.replaceFrontPlus() + ")", ProbInfo).simplify(false).last;
                        circSteps.add(newerRight + "=" + r1, "Multiply each term on both sides of the equation by #" + lcmNum.denominator.replaceFrontPlus() + "#.");
                        _cConicTxt = new ConicStr(circSteps.last);
                        CEqTxt = new EquationStr(circSteps.last);
                    }
                    else if (lcmNum.IsFraction && !lcmNum.numerator.isOne())
                    {
                        string r1 = new PolyOper("(" + _cConicTxt.RightSide.str + ")*(" + lcmNum.denominator.replaceFrontPlus() + ")/(" + lcmNum.numerator.replaceFrontPlus() + ")", ProbInfo).simplify(false).last;
                        circSteps.add(newerRight + "=" + r1, "Multiply each term on both sides of the equation by #" + lcmNum.denominator.replaceFrontPlus() + "/" + lcmNum.numerator.replaceFrontPlus() + "#.");
                        _cConicTxt = new ConicStr(circSteps.last);
                        CEqTxt = new EquationStr(circSteps.last);
                    }
                    else
                    {
                        string r1 = new PolyOper("(" + _cConicTxt.RightSide.str + ")/(" + lcm + ")", ProbInfo).simplify(false).last;
                        circSteps.add(newerRight + "=" + r1, "Divide both sides of the equation by #" + lcm + "#.");
                        _cConicTxt = new ConicStr(circSteps.last);
                        CEqTxt = new EquationStr(circSteps.last);
                    }
                }
            }
            return circSteps;
        }
        public StepHolder IdentifyCircle(string origEq)
        {
            return IdentifyCircle(origEq, false, false, false);
        }
        /// <summary>
        /// Returns nothing unless the left side has exactly two terms. A negative right side gives
        /// a Not a Conic Section step and marks the problem complete. Otherwise r, h and k are read
        /// off the standard form. When several only flags are set, centerOnly wins over radiusOnly,
        /// which wins over majorOnly.
        /// </summary>
        public StepHolder IdentifyCircle(string origEq, bool centerOnly, bool radiusOnly, bool majorOnly)
        {
            StepHolder circStep = new StepHolder();
            ExprStr h = new ExprStr();
            ExprStr k = new ExprStr();
            ExprStr r = new ExprStr();
            if (_cConicTxt.LeftSide.numberOfTerms != 2)
                return circStep;
            circStep.add("(x-h)^2^+(y-k)^2^=r^2^", "This is the form of a circle.  Use this form to determine the center and radius of the circle.");
            CompoundExprStr ex1 = _cConicTxt.LeftSide.getExpr(0), ex2 = _cConicTxt.LeftSide.getExpr(1);
            ex1 = new CompoundExprStr(new CompoundExprOper(ex1.str, ProbInfo).removeExtraParen().lastOrOriginal(ex1.str));
            ex2 = new CompoundExprStr(new CompoundExprOper(ex2.str, ProbInfo).removeExtraParen().lastOrOriginal(ex2.str));
            // The terms are swapped if needed so that ex1 always holds the x group and ex2 the y
            // group, whichever order they were written in.
            if (ex1.hasVariable("y"))
            {
                CompoundExprStr swapEx = new CompoundExprStr(ex1.str);
                ex1 = new CompoundExprStr(ex2.str);
                ex2 = new CompoundExprStr(swapEx.str);
            }
            if (_cConicTxt.RightSide.getExpr(0).isNegative)
            {
                circStep.add("Not a Conic Section", "In the standard form of the equation of a circle, the radius is equal to the square root of the constant on the right side of the equation.  Since the constant is negative, the radius is undefined and the equation is not a conic section.");
                circStep.problemComplete = true;
                return circStep;
            }
                // r comes from simplifying the root of the whole right side, so a right side of 9
                // gives r=3.
                r = new ExprStr(new PolyOper("(~(" + _cConicTxt.RightSide.str + ")~)", ProbInfo).simplify(false).last);
                // h is the negated second term inside the x parentheses, so (x-2) gives -2*-1 = 2.
                // A bare x^2^ has no second term and gives +0. An empty simplify result is also
                // turned into +0 below.
                h = (ex1.numerator.getFactor(0).insideParen.getExpr(1).str == "") ? new ExprStr("+0") : new ExprStr(new PolyOper(ex1.numerator.getFactor(0).insideParen.getExpr(1).str + "*-1", ProbInfo).simplify(false).last);
                k = (ex2.numerator.getFactor(0).insideParen.getExpr(1).str == "") ? new ExprStr("+0") : new ExprStr(new PolyOper(ex2.numerator.getFactor(0).insideParen.getExpr(1).str + "*-1", ProbInfo).simplify(false).last);
                if (h.str == "")
                    h = new ExprStr("+0");
                if (k.str == "")
                    k = new ExprStr("+0");
            circStep.Add(new ProbStep
            {
                new Explanation("Match the values in this circle to those of the standard form. The variable {0} represents the radius of the circle, {1} represents the x-offset from the origin, and {2} represents the y-offset from origin.", "r", "h", "k"),
                new Explanation("{0}", "r=" + r.str),
                new Explanation("{0}", "h=" + h.str),
                new Explanation("{0}", "k=" + k.str)
            });
            string centerPoint = "(" + h.str + "," + k.str + ")";
            // The center and the point r to its right are joined by a minus sign. With center
            // (2,-1) and r=3 this gives (2,-1)-(5,-1), which is used both as the majorOnly answer
            // and as the last graphInput field.
            string edgePoint = centerPoint + "-(" + new PolyOper("(" + h.str + ")" + r.addplus(), ProbInfo).simplify(false).last + "," + k.str + ")";
            if (centerOnly)
                circStep.add("Center: " + centerPoint, "The center of the circle is found at (h,k).");
            else if (radiusOnly)
                circStep.add("Radius: " + r.str, "The radius of the circle is the distance between the center point and any point on the circle.");
            else if (majorOnly)
                circStep.add(edgePoint, "The radius of the circle is the distance between the center point and any point on the circle.");
            else
            {
                circStep.add("Center: " + centerPoint, "The center of the circle is found at (h,k).");
                circStep.graphInput = origEq + "_" + centerPoint + "_" + edgePoint;
                circStep.Add(new ProbStep
                {
                    new Explanation("These values represent the important values for graphing and analyzing a circle."),
                    new Explanation("Center: {0}", centerPoint),
                    new Explanation("Radius: {0}", r.str)
                });
            }
            return circStep;
        }

        /// <summary>
        /// Runs SetupConic with vertexFormOnly set, so every branch stops after its rewriting
        /// stages and no features are computed.
        /// </summary>
        public StepHolder VertexForm()
        {
            return SetupConic(false, false, true, false);
        }

        public StepHolder ParabolaStdForm()
        {
            StepHolder stdSteps = new StepHolder();
            if(_cConicTxt.IsParabola)
                stdSteps.merge(new EquationOperCore(_cConicTxt.str, ProbInfo, "y",_cConicTxt.str).Solve());
            return stdSteps;
        }

        /// <summary>
        /// Undoes standard form for ellipses, hyperbolas and circles. Each side is simplified on
        /// its own, with the other side shown through startPoly or endPoly. A circle is then set
        /// equal to zero and its left side simplified, while the other two go through
        /// leftExprIsAFraction. Any other shape returns no steps.
        /// </summary>
        public StepHolder ExpandedForm()
        {
            StepHolder expandSteps = new StepHolder();
            if (_cConicTxt.IsEllipse || _cConicTxt.IsHyper || _cConicTxt.IsCircle)
            {
                StepHolder leftSteps = new StepHolder();
                leftSteps.merge(new PolyOper(_cConicTxt.LeftSide.str, ProbInfo).simplify(false));
                expandSteps.endPoly = "=" + _cConicTxt.RightSide.str;
                expandSteps.merge(leftSteps, "Simplify the left side #" + _cConicTxt.LeftSide.str + "#.");
                expandSteps.endPoly = "";
                string newLeft = leftSteps.lastOrOriginal(_cConicTxt.LeftSide.str);
                StepHolder rightSteps = new StepHolder();
                rightSteps.merge(new PolyOper(_cConicTxt.RightSide.str, ProbInfo).simplify(false));
                expandSteps.startPoly = newLeft + "=";
                expandSteps.merge(rightSteps, "Simplify the right side #" + _cConicTxt.RightSide.str + "#.");
                expandSteps.startPoly = "";
                string newRight = rightSteps.lastOrOriginal(_cConicTxt.RightSide.str);
                string originalCe = newLeft + "=" + newRight;
                if(_cConicTxt.IsCircle)
                {
                    expandSteps.merge(new EquationOperCore(originalCe, ProbInfo, Var, originalCe).SetEqualToZero(true,true));
                    PolyOper simplyToZero = new PolyOper(new EquationStr(expandSteps.lastOrOriginal(originalCe)).LeftSide.str, ProbInfo) { Orig = true };
                    expandSteps.endPoly = "=0";
                    expandSteps.merge(simplyToZero.simplify(false));
                    expandSteps.endPoly = "";
                }
                else
                {
                    expandSteps.merge(new EquationOperCore(originalCe, ProbInfo, Var, originalCe).leftExprIsAFraction(true));
                }
            }
            return expandSteps;
        }
        /// <summary>
        /// Takes the x term as ex1 and the y term as ex2. xIsA decides whether the x denominator
        /// yields a or b, and the y denominator gives the other. A term without a denominator gives
        /// 1. h and k are the negated second terms inside each parentheses, so (x-2)^2^/25 with
        /// xIsA gives a=5 and h=2.
        /// </summary>
        public StepHolder matchEllipse(CompoundExprStr ex1, CompoundExprStr ex2, bool xIsA)
        {
            StepHolder ellSteps = new StepHolder();
            ExprStr dotToTheA = new ExprStr();
            ExprStr dotToTheB = new ExprStr();
            if (ex1.hasVariable("y"))
            {
                CompoundExprStr swap = new CompoundExprStr(ex1.str);
                ex1 = new CompoundExprStr(ex2.str);
                ex2 = new CompoundExprStr(swap.str);
            }
            StepHolder sqWhatever;
            ExprStr dotToX;
            ExprStr dotToY;
            if (ex1.denominator.str != "")
            {
                // The root of the denominator becomes the axis length. If simplifying returns
                // nothing, the raw denominator text is used instead.
                sqWhatever = new PolyOper("~;2;(" + ex1.denominator.str + ")~",ProbInfo).simplify(false);
                if (xIsA)
                    dotToTheA = (sqWhatever.last != "") ? new ExprStr(sqWhatever.last) : new ExprStr(ex1.denominator.str);
                else
                    dotToTheB = (sqWhatever.last != "") ? new ExprStr(sqWhatever.last) : new ExprStr(ex1.denominator.str);
            }
            else if (xIsA)
                dotToTheA = new ExprStr("+1");
            else
                dotToTheB = new ExprStr("+1");
            if (ex2.denominator.str != "")
            {
                sqWhatever = new PolyOper("~;2;(" + ex2.denominator.str + ")~",ProbInfo).simplify(false);
                if (xIsA)
                    dotToTheB = (sqWhatever.last != "") ? new ExprStr(sqWhatever.last) : new ExprStr(ex2.denominator.str);
                else
                    dotToTheA = (sqWhatever.last != "") ? new ExprStr(sqWhatever.last) : new ExprStr(ex2.denominator.str);
            }
            else if (xIsA)
                dotToTheB = new ExprStr("+1");
            else
                dotToTheA = new ExprStr("+1");
            dotToX = (ex1.numerator.FactorCount > 0 && ex1.numerator.getFactor(0).insideParen.getExpr(1).str != "") ? new ExprStr(new PolyOper(ex1.numerator.getFactor(0).insideParen.getExpr(1).str + "*-1", ProbInfo).simplify(false).last) : new ExprStr("+0");
            dotToY = (ex2.numerator.FactorCount > 0 && ex2.numerator.getFactor(0).insideParen.getExpr(1).str != "") ? new ExprStr(new PolyOper(ex2.numerator.getFactor(0).insideParen.getExpr(1).str + "*-1", ProbInfo).simplify(false).last) : new ExprStr("+0");
            if (dotToX.str == "")
                dotToX = new ExprStr("+0");
            if (dotToY.str == "")
                dotToY = new ExprStr("+0");
            // The explanations list a, b, k, h in that order, and IdentifyEllipse reads the values
            // back by those positions.
            ellSteps.Add(new ProbStep
            {
                new Explanation("Match the values in this ellipse to those of the standard form. The variable {0} represents the radius of the major axis of the ellipse, {1} represents the radius of the minor axis of the ellipse, {2} represents the x-offset from the origin, and {3} represents the y-offset from the origin.", "a", "b", "h", "k"),
                new Explanation("{0}", "a=" + dotToTheA.str),
                new Explanation("{0}", "b=" + dotToTheB.str),
                new Explanation("{0}", "k=" + dotToY.str),
                new Explanation("{0}", "h=" + dotToX.str)
            });
            return ellSteps;

        }
        /// <summary>
        /// Puts the positive term first so a comes from its denominator and b from the other. h is
        /// read from the first term's parentheses and k from the second's, and both are then
        /// swapped when IsNegX, since the first term then holds y. For (y-1)^2^/9-(x+2)^2^/16=1 the
        /// result is a=3, b=4, h=-2, k=1.
        /// </summary>
        public StepHolder matchHyp(CompoundExprStr ex1, CompoundExprStr ex2)
        {
            StepHolder hypStuff = new StepHolder();
            ExprStr a, b, k, h;
            bool isNegX = _cConicTxt.IsNegX;
            if (ex1.isNegative)
            {
                CompoundExprStr swapIt = new CompoundExprStr(ex1.str);
                ex1 = new CompoundExprStr(ex2.str);
                ex2 = new CompoundExprStr(swapIt.str);
            }
            ex1 = new CompoundExprStr(new CompoundExprOper(ex1.str,ProbInfo).removeExtraParen().lastOrOriginal(ex1.str));
            ex2 = new CompoundExprStr(new CompoundExprOper(ex2.str, ProbInfo).removeExtraParen().lastOrOriginal(ex2.str));
            StepHolder aSteps;
            if (ex1.denominator.str != "")
            {
                aSteps = new PolyOper("(~(" + ex1.denominator.str + ")~)",ProbInfo).simplify(false);
                a = (aSteps.last != "") ? new ExprStr(aSteps.last) : new ExprStr(ex1.denominator.str);
            }
            else
                a = new ExprStr("+1");
            StepHolder bSteps;
            if (ex2.denominator.str != "")
            {
                bSteps = new PolyOper("(~(" + ex2.denominator.str + ")~)",ProbInfo).simplify(false);
                b = (bSteps.last != "") ? new ExprStr(bSteps.last) : new ExprStr(ex2.denominator.str);
            }
            else
                b = new ExprStr("+1");
            // A center offset is read only from a single-factor numerator whose parentheses hold
            // two terms. Any other shape gives an offset of +0.
            if (ex1.numerator.FactorCount == 1)
                h = (ex1.numerator.getFactor(0).insideParen.numberOfTerms == 2) ? new ExprStr(new PolyOper(ex1.numerator.getFactor(0).insideParen.getExpr(1).str + "*-1",ProbInfo).simplify(false).last) : new ExprStr("+0");
            else
                h = new ExprStr("+0");
            if (ex2.numerator.FactorCount == 1)
            {
                // A subtracted term can carry an extra layer of parentheses after its minus. The
                // doubled opening is collapsed so that getFactor(0).insideParen reaches the
                // binomial itself.
                if(ex2.oper == "-")
                    ex2 = new CompoundExprStr(ex2.str.Replace("-((","-(").Replace("-(+(","-(").TrimEnd(new char[] { }));
                k = (ex2.numerator.getFactor(0).insideParen.numberOfTerms == 2) ? new ExprStr(new PolyOper(ex2.numerator.getFactor(0).insideParen.getExpr(1).str + "*-1",ProbInfo).simplify(false).last) : new ExprStr("+0");
            }
            else
                k = new ExprStr("+0");
            if (h.str == "")
                h = new ExprStr("+0");
            if (k.str == "")
                k = new ExprStr("+0");
            if (isNegX)
            {
                ExprStr newH = k;
                k = h;
                h = newH;
            }
            // Output order a, b, k, h is fixed by IdentifyHyperbola, which reads the four values
            // back by position.
            hypStuff.Add(new ProbStep
            {
                new Explanation("Match the values in this hyperbola to those of the standard form. The variable {0} represents the x-offset from the origin, {1} represents the y-offset from origin, {2}.", "h", "k", "a"),
                new Explanation("{0}", "a=" + a.str),
                new Explanation("{0}", "b=" + b.str),
                new Explanation("{0}", "k=" + k.str),
                new Explanation("{0}", "h=" + h.str)
            });
            return hypStuff;
        }
        public StepHolder HyperbolaCenter(string simplEq, bool aymptotesOnly, ExprStr h, ExprStr k)
        {
            StepHolder hypCenter = new StepHolder();
            string newSol = "(" + h.str + "," + k.str + ")";
            hypCenter.Add(new ProbStep
            {
                new Explanation("The center of a hyperbola follows the form of {0}. Substitute in the values of {1} and {2}.", "(h,k)", "h", "k"),
                new Explanation("{0}", newSol)
            });
            return hypCenter;
        }

        public StepHolder HypDistancefromCenterToFocus(ExprStr a, ExprStr b)
        {
            StepHolder dis = new StepHolder();
            string equationStr = "~;2;((" + a.str + ")^2^+(" + b.str + ")^2^)~";
            dis.Add(new ProbStep
            {
                new Explanation("Find the distance from the center to a focus of the hyperbola by using the following formula."),
                new Explanation("{0}", "~;2;(a^2^+b^2^)~")
            });
            dis.Add(new ProbStep
            {
                new Explanation("Substitute the values of {0} and {1} in the formula.", "a", "b"),
                new Explanation("{0}", equationStr)
            });
            dis.merge(new PolyOper(equationStr, ProbInfo).simplify(false),"Simplify.");
            return dis;
        }

        public StepHolder HypEccentricity(ExprStr a, ExprStr b)
        {
            StepHolder eccFormulaSteps = new StepHolder();
            // The eccentricity is the focus distance over a, built from a and b directly rather
            // than from the c found earlier. With a=3 and b=4 it simplifies to 5/3.
            string equationStr = "~;2;((" + a.str + ")^2^+(" + b.str + ")^2^)~/("  + a.str + ")";
            eccFormulaSteps.Add(new ProbStep
            {
                new Explanation("Find the value of the eccentricity of the hyperbola by using the following formula."),
                new Explanation("{0}", "~;2;(a^2^+b^2^)~/a")
            });
            eccFormulaSteps.Add(new ProbStep
            {
                new Explanation("Substitute the values of {0} and {1} in the formula.", "a", "b"),
                new Explanation("{0}", equationStr)
            });
            eccFormulaSteps.merge(new PolyOper(equationStr, ProbInfo).simplify(false),"Simplify.");
            return eccFormulaSteps;
        }

        public StepHolder HypFocalParam(ExprStr b, ExprStr distCentertoFocus)
        {
            StepHolder dis = new StepHolder();
            // b squared is placed over the c found by HypDistancefromCenterToFocus, so the caller
            // must pass the value computed earlier. With b=4 and c=5 the result is 16/5.
            string equationStr = b.str + "^2^/" + distCentertoFocus.addplus();
            dis.Add(new ProbStep
            {
                new Explanation("Find the value of the focal parameter of the hyperbola by using the following formula."),
                new Explanation("{0}", "b^2^/~;2;(a^2^+b^2^)~")
            });
            dis.Add(new ProbStep
            {
                new Explanation("Substitute the values of {0} and {1} in the formula.", "b", "~;2;(a^2^+b^2^)~"),
                new Explanation("{0}", equationStr)
            });
            dis.merge(new PolyOper(equationStr,ProbInfo).simplify(false), "Simplify.");
            return dis;
        }

        /// <summary>
        /// For a vertical hyperbola (IsNegX) the vertices are (h,k+a) and (h,k-a); otherwise they
        /// are (h+a,k) and (h-a,k). The last step lists both points joined by a comma, the form
        /// IdentifyHyperbola splits for graphInput. hypVL is the displayed plus-minus pattern and
        /// is replaced for the horizontal case.
        /// </summary>
        public StepHolder HypVertices(ExprStr a, ExprStr k, ExprStr h)
        {
            StepHolder hypVerts = new StepHolder();
            ParenthesesLiteral hypVL = new ParenthesesLiteral(new ExpressionListLiteral(new Variable("h"), ",", new PlusMinus(new Variable("k"), new Variable("a")), null));
            string newExpr, newExpr2, newS1, newS2;
            if (_cConicTxt.IsNegX)
            {
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The first vertex of a hyperbola can be found by adding {0} to {1}.", "a", "k"),
                    new Explanation("{0}", "(h,k+a)")
                });
                newExpr = new PolyOper(k.str + "+(" + a.addplus() + ")", ProbInfo).simplify(false).last;
                newS1 = "(" + h.str + "," + newExpr + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "a", "k"),
                    new Explanation("{0}", newS1)
                });
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The second vertex of a hyperbola can be found by subtracting {0} from {1}.", "a", "k"),
                    new Explanation("{0}", "(h,k-a)")
                });
                newExpr2 = new PolyOper(k.str + "-(" + a.addplus() + ")", ProbInfo).simplify(false).last;
                newS2 = "(" + h.str + "," + newExpr2 + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "a", "k"),
                    new Explanation("{0}", newS2)
                });
            }
            else
            {
                hypVL = new ParenthesesLiteral(new ExpressionListLiteral(new PlusMinus(new Variable("h"), new Variable("a")), ",", new Variable("k"), null));
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The first vertex of a hyperbola can be found by adding {0} to {1}.", "a", "h"),
                    new Explanation("{0}", "(h+a,k)")
                });
                newExpr = new PolyOper(h.str + "+(" + a.addplus() + ")", ProbInfo).simplify(false).last;
                newS1 = "(" + newExpr + "," + k.str + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "a", "k"),
                    new Explanation("{0}", newS1)
                });
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The second vertex of a hyperbola can be found by subtracting {0} from {1}.", "a", "h"),
                    new Explanation("{0}", "(h-a,k)")
                });
                newExpr2 = new PolyOper(h.str + "-(" + a.addplus() + ")", ProbInfo).simplify(false).last;
                newS2 = "(" + newExpr2 + "," + k.str + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "a", "k"),
                    new Explanation("{0}", newS2)
                });
            }
            hypVerts.Add(new ProbStep
            {
                new Explanation("The vertices of a hyperbola follow the form of {0}. Hyperbolas have two vertices.", hypVL),
                new Explanation("{0}", newS1 + "," + newS2)
            });
            return hypVerts;
        }

        /// <summary>
        /// Same layout as HypVertices with c in place of a, producing (h,k±c) or (h±c,k). With h=0,
        /// k=0 and c=5 the horizontal foci are (5,0) and (-5,0).
        /// </summary>
        public StepHolder HypFoci(ExprStr k, ExprStr h, ExprStr distCentertoFocus)
        {
            StepHolder hypVerts = new StepHolder();
            StepHolder sqStuff = new StepHolder();
            ParenthesesLiteral hypFL = new ParenthesesLiteral(new ExpressionListLiteral(new Variable("h"), ",", new PlusMinus(new Variable("k"), SolverParser.MakeNode("~;2;(a^2^+b^2^)~")), null));
            string newExpr, newExpr2, newS1, newS2;
            if (_cConicTxt.IsNegX)
            {
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The first focus of a hyperbola can be found by adding {0} to {1}.", "c", "k"),
                    new Explanation("{0}", "(h,k+c)")
                });
                newExpr = new PolyOper(k.str + "+(" + distCentertoFocus.addplus() + ")", ProbInfo).simplify(false).last;
                newS1 = "(" + h.str + "," + newExpr + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "c", "k"),
                    new Explanation("{0}", newS1)
                });
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The second focus of a hyperbola can be found by subtracting {0} from {1}.", "c", "k"),
                    new Explanation("{0}", "(h,k-c)")
                });
                newExpr2 = new PolyOper(k.str + "-(" + distCentertoFocus.addplus() + ")", ProbInfo).simplify(false).last;
                newS2 = "(" + h.str + "," + newExpr2 + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "c", "k"),
                    new Explanation("{0}", newS2)
                });
            }
            else
            {
                hypFL = new ParenthesesLiteral(new ExpressionListLiteral(new PlusMinus(new Variable("h"), SolverParser.MakeNode("~;2;(a^2^+b^2^)~")), ",", new Variable("k"), null));
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The first focus of a hyperbola can be found by adding {0} to {1}.", "c", "h"),
                    new Explanation("{0}", "(h+c,k)")
                });
                newExpr = new PolyOper(h.str + "+(" + distCentertoFocus.addplus() + ")", ProbInfo).simplify(false).last;
                newS1 = "(" + newExpr + "," + k.str + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "c", "k"),
                    new Explanation("{0}", newS1)
                });
                hypVerts.Add(new ProbStep
                {
                    new Explanation("The second focus of a hyperbola can be found by subtracting {0} from {1}.", "c", "h"),
                    new Explanation("{0}", "(h-c,k)")
                });
                newExpr2 = new PolyOper(h.str + "-(" + distCentertoFocus.addplus() + ")", ProbInfo).simplify(false).last;
                newS2 = "(" + newExpr2 + "," + k.str + ")";
                hypVerts.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "c", "k"),
                    new Explanation("{0}", newS2)
                });
            }
            hypVerts.merge(sqStuff);
            hypVerts.Add(new ProbStep
            {
                new Explanation("The foci of a hyperbola follow the form of {0}. Hyperbolas have two foci.", hypFL),
                new Explanation("{0}", newS1 + "," + newS2)
            });
            return hypVerts;
        }
        /// <summary>
        /// The slope is a over b for a vertical hyperbola and b over a otherwise. Each asymptote is
        /// built as y = slope times (x minus h) plus k, using x alone when h is zero. Each equation
        /// is solved for y, and the two results are joined with one comma. For b=4, a=3, h=1, k=2
        /// the slopes are 4/3 and -4/3.
        /// </summary>
        public StepHolder HypAsymptotes(bool hypDirection, ExprStr a, ExprStr b,ExprStr k, ExprStr h)
        {
            StepHolder hypF = new StepHolder();
            string denom;
            if (_cConicTxt.IsNegX)
                denom = "(" + a.str + ")/(" + b.str + ")";
            else
                denom = "(" + b.str + ")/(" + a.str + ")";
            string newDenom = new PolyOper(denom,ProbInfo).getSimplified();
            
            string eq1;
            string eq2;
            if (hypDirection)
            {
                if (h.isZero())
                {
                    // eq1 is the positive-slope line that gets solved. eq2 is the combined form
                    // shown to the user and is never solved.
                    eq1 = "y=" + newDenom + "*x" + k.addplus();
                    eq2 = "y=\\" + newDenom + "*x" + k.addplus();
                }
                else
                {
                    eq1 = "y=" + newDenom + "*(x-(" + h.addplus() + "))" + k.addplus();
                    eq2 = "y=\\" + newDenom + "*(x-(" + h.addplus() + "))" + k.addplus();
                }
            }
            else
            {
                if (h.isZero())
                {
                    eq1 = "y=" + newDenom + "*x" + k.addplus();
                    eq2 = "y=\\" + newDenom + "*x" + k.addplus();
                }
                else
                {
                    eq1 = "y=" + newDenom + "*(x-(" + h.addplus() + "))" + k.addplus();
                    eq2 = "y=\\" + newDenom + "*(x-(" + h.addplus() + "))" + k.addplus();
                }
            }
            if (hypDirection)
                hypF.add(eq2, "The asymptotes follow the form #y=\\b(x-h)/a+k# because this hyperbola opens left and right.");
            else
                hypF.add(eq2, "The asymptotes follow the form #y=\\a(x-h)/b+k# because this hyperbola opens up and down.");
            string eq3;
            if (!hypDirection)
            {
                if (h.isZero())
                {
                        // The negative slope is made by removing the simplified slope's leading
                        // sign and putting a minus in front, so the two asymptotes always differ
                        // only in the sign of the slope.
                        eq3 = "y=-" + new ExprStr(newDenom).removeFrontOper() + "*x" + k.addplus();
                }
                else
                {
                        eq3 = "y=-" + new ExprStr(newDenom).removeFrontOper() + "*(x-(" + h.addplus() + "))" + k.addplus();
                }
            }
            else
            {
                if (h.isZero())
                {
                        eq3 = "y=-" + new ExprStr(newDenom).removeFrontOper() + "*x" + k.addplus();
                }
                else
                {
                        eq3 = "y=-" + new ExprStr(newDenom).removeFrontOper() + "*(x-(" + h.addplus() + "))" + k.addplus();
                }
            }
            StepHolder y1 = new EquationOperCore(eq1, ProbInfo, "y").Solve();
            StepHolder y2 = new EquationOperCore(eq3, ProbInfo, "y").Solve();
            y1.CreateMoreSteps("Simplify to find the first asymptote.");
            y2.CreateMoreSteps("Simplify to find the second asymptote.");
            hypF.merge(y1);
            hypF.merge(y2);
            string decimal1 = y1.last;
            string decimal2 = y2.last;
            string finalStates;
            // The two equations are joined by a single comma. IdentifyHyperbola splits on commas
            // and uses indexes 0 and 1, so the solved equations must not contain commas
            // themselves.
            finalStates = decimal1 + "," + decimal2;
            hypF.add(finalStates, "This hyperbola has two asymptotes.");
            return hypF;
        }
        /// <summary>
        /// The sign of a sets the direction: right or left when x is isolated, up or down
        /// otherwise.
        /// </summary>
        public StepHolder ParabolaDirection(ExprStr a, bool isXequal)
        {
            StepHolder direcSteps;
            direcSteps = new StepHolder();
            if (isXequal)
            {
                if (a.toDecimal() > 0)
                    direcSteps.add("Opens Right", "Since the value of #a# is positive, the parabola opens right.");
                else
                    direcSteps.add("Opens Left", "Since the value of #a# is negative, the parabola opens left.");
            }
            else
            {
                if (a.toDecimal() > 0)
                    direcSteps.add("Opens Up", "Since the value of #a# is positive, the parabola opens up.");
                else
                    direcSteps.add("Opens Down", "Since the value of #a# is negative, the parabola opens down.");
            }
            return direcSteps;
        }
        public StepHolder ParabolaDistancefromVertexToFocus(ExprStr a)
        {
            StepHolder constStep = new StepHolder();
            // p is 1/(4a) built from a's text, so a=2 gives 1/(4*2) and simplifies to 1/8.
            string equationStr = "1/(4*" + a.replaceFrontPlus() + ")";
            constStep.Add(new ProbStep
            {
                new Explanation("Find the distance from the vertex to a focus of the parabola by using the following formula."),
                new Explanation("{0}", "1/4a")
            });
            constStep.Add(new ProbStep
            {
                new Explanation("Substitute the value of {0} into the formula.", "a"),
                new Explanation("{0}", equationStr)
            });
            constStep.merge(new PolyOper(equationStr, ProbInfo).simplify(false),"Simplify.");
            return constStep;
        }
        /// <summary>
        /// The focus lies p from the vertex along the axis: (h+p,k) when x is isolated and (h,k+p)
        /// otherwise. With vertex (1,3) and p=1/8 the focus is (1,25/8). The point is also the last
        /// step, which IdentifyParabola stores as focusPoint.
        /// </summary>
        public StepHolder ParabolaFocus(ExprStr h, ExprStr k, ExprStr df, bool isXequal)
        {
            StepHolder focusSteps = new StepHolder();
            string equation1, newExpr, newEqn;
            if (isXequal)
            {
                equation1 = "(h+c,k)";
                focusSteps.Add(new ProbStep
                {
                    new Explanation("The focus of a parabola can be found by adding {0} to the x-coordinate {1} if the parabola opens left or right.", "p", "h"),
                    new Explanation("{0}", "(h+p,k)")
                });
                newExpr = new PolyOper(h.str + "+(" + df.addplus() + ")", ProbInfo).simplify(false).last;
                newEqn = "(" + newExpr + "," + k.str + ")";
                focusSteps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "p", "k"),
                    new Explanation("{0}", newEqn)
                });
            }
            else
            {
                equation1 = "(h,k+c)";
                focusSteps.Add(new ProbStep
                {
                    new Explanation("The focus of a parabola can be found by adding {0} to the y-coordinate {1} if the parabola opens up or down.", "p", "k"),
                    new Explanation("{0}", "(h,k+p)")
                });
                newExpr = new PolyOper(k.str + "+(" + df.addplus() + ")", ProbInfo).simplify(false).last;
                newEqn = "(" + h.str + "," + newExpr + ")";
                focusSteps.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0}, {1}, and {2} into the formula and simplify.", "h", "p", "k"),
                    new Explanation("{0}", newEqn)
                });
            }
            focusSteps.add(newEqn, "The focus of a parabola follows the form of #" + equation1 + "#.");
            return focusSteps;
        }
        /// <summary>
        /// The directrix lies p on the other side of the vertex: x=h-p when x is isolated and y=k-p
        /// otherwise. With vertex (1,3) and p=1/8 it is y=23/8. The line is the last step, which
        /// IdentifyParabola stores and appends to graphInput.
        /// </summary>
        public StepHolder ParabolaDirectrix(ExprStr h, ExprStr k, ExprStr df, bool isXequal)
        {
            StepHolder dericStep = new StepHolder();
            string newExpr, newEqn, dirc;
            if (isXequal)
            {
                dirc = "x=h-p";
                dericStep.Add(new ProbStep
                {
                    new Explanation("The directrix of a parabola is the vertical line found by subtracting {0} from the x-coordinate {1} of the vertex if the parabola opens left or right.", "p", "h"),
                    new Explanation("{0}", "x=h-p")
                });
                newExpr = new PolyOper(h.str + "-(" + df.addplus() + ")", ProbInfo).simplify(false).last;
                newEqn = "x=" + newExpr;
                dericStep.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0} and {1} into the formula and simplify.", "p", "h"),
                    new Explanation("{0}", newEqn)
                });
            }
            else
            {
                dirc = "y=k-p";
                dericStep.Add(new ProbStep
                {
                    new Explanation("The directrix of a parabola is the horizontal line found by subtracting {0} from the y-coordinate {1} of the vertex if the parabola opens up or down.", "p", "k"),
                    new Explanation("{0}", "y=k-p")
                });
                newExpr = new PolyOper(k.str + "-(" + df.addplus() + ")", ProbInfo).simplify(false).last;
                newEqn = "y=" + newExpr;
                dericStep.Add(new ProbStep
                {
                    new Explanation("Substitute the known values of {0} and {1} into the formula and simplify.", "p", "k"),
                    new Explanation("{0}", newEqn)
                });
            }
            dericStep.add(newEqn, "The directrix of a parabola follows the form of #" + dirc + "#.");
            return dericStep;
        }
        public StepHolder IdentifyConic()
        {
            StepHolder conicSteps = new StepHolder();
            // The equation goes through ConvertEqToXYEq first, and the shape tests and graphInput
            // both use that converted text rather than _cConicTxt.
            ConicStr newStr = new ConicStr(new EquationOper(_cConicTxt.str,ProbInfo,"").ConvertEqToXYEq(_cConicTxt.str));
            // Circle is tested before ellipse, so an equation that passes both tests is reported
            // as a circle. An equation that passes none adds no step, but graphInput is still set.
            if (newStr.IsParabola)
                conicSteps.add("Parabola", "Since only one variable is squared, the conic is a parabola.");
            else if(newStr.IsHyper)
                conicSteps.add("Hyperbola", "Since both variables are squared and have opposite signs, the conic is a hyperbola.");
            else if (newStr.IsCircle)
                conicSteps.add("Circle", "Since both variables are squared and the coefficients of the squared terms are the same, including the sign, the conic is a circle.");
            else if(newStr.IsEllipse)
                conicSteps.add("Ellipse", "Since both variables are squared and the coefficients have the same sign but different coefficients, the conic is an ellipse.");
            conicSteps.graphInput = newStr.str;
            return conicSteps;
        }
    }
}
