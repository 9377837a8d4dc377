/*
 * Works on a piecewise-defined function given as one string: the pieces come first and end at
 * "<w>", and an operation such as a value to evaluate at follows. Evaluate finds the one piece
 * whose interval contains the value, substitutes the value into it, simplifies, and adds a graph
 * with the evaluated point. CheckIfPiecewiseIsContinuous moves a two-piece window along the
 * pieces, puts a boundary value into both neighbouring expressions and compares the results, then
 * adds the domain steps from PiecewiseDomain. PiecewiseDomain intersects each piece's natural
 * domain with its restriction and takes the union of the results. Each method fills its own
 * StepHolder and ends by merging the piecewise graph.
 */
namespace Solver.Functions {
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Solver.Calculus;
    using Solver.Core;
    using Solver.Equations;
    using Solver.Functions.FunctionAndEquation;
    using Solver.Input;
    using Solver.Solver2.Explanations;

    #endregion

    /// <summary>
    /// The piecewise function oper.
    /// </summary>
    internal class PiecewiseFunctionOper {
        #region Fields

        /// <summary>
        /// The _c piece str.
        /// </summary>
        private readonly PiecewiseFunctionStr _cPieceStr;

        /// <summary>
        /// The _operation.
        /// </summary>
        private readonly string _operation;

        /// <summary>
        /// The _multi func.
        /// </summary>
        private FunctionSystemStr _multiFunc;

        /// <summary>
        /// Passed on to every PolyOper, FunctionOper and CompoundPolyOper created here.
        /// </summary>
        private readonly ProblemInfo _probInfo;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PiecewiseFunctionOper"/> class.
        /// </summary>
        /// <param name="ins">
        /// The ins.
        /// </param>
        public PiecewiseFunctionOper(string ins, ProblemInfo pInfo) {
            // The first "<w>" is turned into "?" and the text is split there; the marker is added
            // back to the piece part. Input without "<w>" has no second field, so indexing [1] on
            // the next line throws.
            this._cPieceStr =
                new PiecewiseFunctionStr(
                    ins.Replace("<w>", "?").Split("?".ToCharArray())[0] + "<w>");
            // The operation is the text after the marker, with the "<N>" and "<n>" markers
            // removed.
            this._operation = ins.Replace("<w>", "?").Split("?".ToCharArray())[1].Replace("<N>", "").Replace("<n>", "");
            this._probInfo = pInfo;
        }

        #region Public Methods

        /// <summary>
        /// The evaluate.
        /// </summary>
        /// <returns>
        /// The <see cref="StepHolder"/>.
        /// </returns>
        public StepHolder Evaluate() {
            StepHolder steps = new StepHolder();
            int count = 0, number = 0;
            // The identity f(x)=x is put first so that the operation text is parsed as part of a
            // function system; get_operationValue("f") is then used as the value to evaluate at.
            this._multiFunc = new FunctionSystemStr("f(x)=x," + this._operation);
            // Counts the pieces whose interval set contains the value. More than one match is
            // reported as overlapping intervals and zero as undefined; only exactly one match goes
            // on to evaluation. For example, pieces for x<0 and x>=0 with the value 0 give one
            // match.
            foreach (PiecewisePieceStr p in this._cPieceStr.Equations()) {
                if (p.IntervalSet.valInsideSet(this._multiFunc.get_operationValue("f").str)) {
                    number++;
                }
            }

            if (number > 1) {
                steps.add(
                    "Invalid Piecewise Definition",
                    "The piecewise definition of #" + this._cPieceStr.FuncName + "(" + this._cPieceStr.Var +
                    ")# is invalid because the function has overlapping intervals.");
            }
            else if (number == 0) {
                steps.add(
                    "Undefined",
                    "The piecewise definition of #" + this._cPieceStr.FuncName + "(" + this._cPieceStr.Var +
                    ")# is undefined at #" + this._multiFunc.operation.str + "(" + this._multiFunc.get_operationValue("x").str + ")#.");
            }
            else {
                // count is the index of each piece, matched or not, so HighlightPiece(count) marks
                // the piece being used.
                foreach (PiecewisePieceStr p in this._cPieceStr.Equations()) {
                    if (p.IntervalSet.valInsideSet(this._multiFunc.get_operationValue("f").str)) {
                        steps.add(
                            this._cPieceStr.HighlightPiece(count),
                            "Identify the piece that describes the function at #" + this._cPieceStr.Var + "=" +
                            this._multiFunc.get_operationValue("f").str + "#.  In this case, #" + this._cPieceStr.Var + "=" +
                            this._multiFunc.get_operationValue("f").str + "# falls within the interval #" +
                            p.IntervalInEq.str + "#, therefore use #" + p.Func.str + "# to evaluate #" +
                            this._multiFunc.operation.str + "(" + this._multiFunc.get_operationValue("f").str + ")#.");
                        ProbStep pieceStep = new ProbStep();
                        pieceStep.Add(new Explanation("The function is equal to {0} at {1}.", p.Func.str, this._cPieceStr.Var + "=" + this._multiFunc.get_operationValue("f").str));
                        pieceStep.Add(new Explanation("{0}", this._cPieceStr.FuncName + "(" + this._cPieceStr.Var + ")=" + p.Func.str + "<A>bar," + this._cPieceStr.Var + "=" + this._multiFunc.get_operationValue("f").str + ",<a>"));
                        steps.Add(pieceStep);
                        // Sets the display prefix for the substituted and simplified steps, for
                        // example "f(2)=".
                        steps.startPoly = this._cPieceStr.FuncName + "("
                                          + this._multiFunc.get_operationValue("f").str + ")=";
                        string subStr = p.Func.Substitute(this._cPieceStr.Var, this._multiFunc.get_operationValue("f").str, false);
                        steps.add(
                            subStr,
                            "Evaluate the function at #" + this._cPieceStr.Var + "=" +
                            this._multiFunc.get_operationValue("f").str + "#.");
                        // Simplifies the substituted piece; its final right side is read below as
                        // the y-value of the plotted point.
                        steps.merge(new PolyOper(subStr, this._probInfo).simplify(false));
                    }
                    count++;
                }

                {
                    // Graphing
                    string pnt = "(" + this._multiFunc.get_operationValue("f").str + "," + steps.rightSide() + ")";
                    // The point is built before the graph steps are merged, so steps.rightSide()
                    // still refers to the evaluated result.
                    steps.merge(new FunctionOper(this._cPieceStr.Str, this._probInfo).GraphPiecewiseFunction());

                    // The evaluated point is appended to the graph input after a "_" separator.
                    steps.graphInput = steps.graphInput + "_" + pnt;
                }
            }

            return steps;
        }

        /// <summary>
        /// The check if piecewise is continuous.
        /// </summary>
        /// <returns>
        /// The <see cref="StepHolder"/>.
        /// </returns>
        public StepHolder CheckIfPiecewiseIsContinuous() {
            StepHolder steps = new StepHolder();
            // Removes the piecewise markers and the "f(x)=" prefix, leaving pieces separated by
            // ':', each written as "expression<N>restriction<n>".
            EquationSystemStr eqStr =
                new EquationSystemStr(this._cPieceStr.Str.Replace("<W>", "").Replace("<w>", "").Replace("f(x)=", ""));
            Collection<string> restriction = new Collection<string>();
            Collection<string> stepHold = new Collection<string>();
            string holder = "";
            string results1 = "";
            string varB = "";
            string varName = "";
            string rightResults = "";
            string isEquation = "";
            string leftResults = "";
            string withXReplaced = "";
            string toEvaluate = "";
            string evaluated = "";
            string evaluatedLeft = "";
            string evaluatedRight = "";
            string simplifiedLeft = "";
            string simplifiedRight = "";
            bool domainAdd = false;
            bool rightAdd = false;
            bool equalSignAdd = false;

            foreach (string p in eqStr.str.Split(':')) {
                // varB is the restriction of the piece and holder is its expression; varName is
                // the first variable found in the restriction.
                varB = p.Replace("<N>", "?").Replace("<n>", "").Split('?')[1];
                holder = p.Replace("<N>", "?").Replace("<n>", "").Split('?')[0];
                varName = new ExprStr(varB).getVarNoConstants(0);
                // For a two-sided restriction, the left side goes to rightResults and the right or
                // far-right side goes to isEquation. Otherwise only the right-hand bound goes to
                // results1. None of these is reset between pieces.
                if (new MultiIneqStr(varB).RightSide.str != "" && new MultiIneqStr(varB).LeftSide.str != "") {
                    isEquation = new EquationStr(varB).RightSideOrMultiRight.str;
                    rightResults = new EquationStr(varB).LeftSide.str;
                }
                else {
                    results1 = new EquationStr(varB).RightSide.str;
                }

                // stepHold is a moving window of the last two piece expressions: once it holds
                // two, the oldest is dropped before the new one is added.
                if (stepHold.Count > 1) {
                    stepHold.RemoveAt(0);
                    stepHold.Add(holder);
                } else {
                    stepHold.Add(holder);
                }

                if (stepHold.Count == 2) {
                    foreach (string ex in stepHold) {
                        // withXReplaced stays open only until it holds two comma fields: after one
                        // entry, "a," splits into an empty second field; after two, "a,b," does
                        // not.
                        if (withXReplaced == "" || withXReplaced.Split(',')[1] == "") {
                            // Picks a boundary that is not yet in restriction, trying results1,
                            // then rightResults, then isEquation, and substitutes it as "(value)".
                            // For example, the window ["x^2","2x"] with boundary 1 gives
                            // "(1)^2,2(1),".
                            if (results1 != "" && !restriction.Contains(results1)) {
                                withXReplaced = withXReplaced + ex.Replace(varName, "(" + new ExprStr(results1).replaceFrontPlus() + ")") + ",";
                                domainAdd = true;
                            }
                            else if (rightResults != results1 && !restriction.Contains(rightResults)) {
                                withXReplaced = withXReplaced + ex.Replace(varName, "(" + new ExprStr(rightResults).replaceFrontPlus() + ")") + ",";
                                rightAdd = true;
                            }
                            else if (rightResults == results1 && !restriction.Contains(isEquation)) {
                                withXReplaced = withXReplaced + ex.Replace(varName, "(" + new ExprStr(isEquation).replaceFrontPlus() + ")") + ",";
                                equalSignAdd = true;
                            }

                            leftResults = leftResults + ex + ",";
                        }
                    }

                    // Records the boundaries that were used, so later windows pick a bound that
                    // has not been checked yet.
                    if (domainAdd) {
                        restriction.Add(results1);
                    }

                    if (rightAdd) {
                        restriction.Add(rightResults);
                    }

                    if (equalSignAdd) {
                        restriction.Add(isEquation);
                    }

                    toEvaluate = withXReplaced;
                    foreach (string rep in toEvaluate.Split(',')) {
                        // Simplifies each substituted expression on its own, keeping the original
                        // text when simplification yields nothing.
                        evaluated = evaluated + new PolyOper(rep, this._probInfo).simplify(false).lastOrOriginal(rep) + ",";
                    }

                    // simplifiedRight holds the value of the earlier piece and simplifiedLeft the
                    // value of the later one; in the example these are 1 and 2.
                    evaluatedLeft = toEvaluate.Split(',')[0] + "=" + evaluated.Split(',')[0];
                    simplifiedRight = new ExprStr(evaluated.Split(',')[0]).replaceFrontPlus();
                    evaluatedRight = toEvaluate.Split(',')[1] + "=" + evaluated.Split(',')[1];
                    simplifiedLeft = new ExprStr(evaluated.Split(',')[1]).replaceFrontPlus();
                    {
                        ProbStep boundaryStep = new ProbStep();
                        boundaryStep.Add(new Explanation("Check the boundary point {0} by plugging {0} into {1} and {2}.", varName + "=" + results1, leftResults.Split(',')[0], leftResults.Split(',')[1]));
                        boundaryStep.Add(new Explanation("{0}", evaluatedLeft));
                        boundaryStep.Add(new Explanation("{0}", evaluatedRight));
                        steps.Add(boundaryStep);
                        // Clears the per-boundary buffers, so the final comparison sees the values
                        // from the last boundary checked.
                        evaluated = "";
                        if (stepHold.Count == 2) {
                            withXReplaced = "";
                            leftResults = "";
                        }
                    }
                }
            }

            StepHolder stepDomain = new StepHolder();
            stepDomain.merge(this.PiecewiseDomain());
            // Groups the domain steps under one heading before they are merged into the main
            // steps.
            stepDomain.CreateMoreSteps("Find the domain of the piecewise function.");
            steps.merge(stepDomain);

            // Equal boundary values are not enough on their own: a "U" in the latest step text is
            // taken as a union of separate intervals, meaning a hole or a jump.
            if (simplifiedRight == simplifiedLeft && !steps.last.Contains("U")) {
                steps.add(
                    "Continuous",
                    "Since the boundary points are the same and there are no holes in the graph, the piecewise function is continuous.");
            } else if (simplifiedRight != simplifiedLeft) {
                steps.add(
                    "Not continuous",
                    "Since the boundary points are not the same, the piecewise function is not continuous.");
            }
            else {
                steps.add(
                    "Not continuous", 
                    "Since there is a hole or jump in the graph, the piecewise function is not continuous.");
            }

            steps.merge(new FunctionOper(this._cPieceStr.Str, this._probInfo).GraphPiecewiseFunction());
            return steps;
        }

        /// <summary>
        /// The piecewise domain.
        /// </summary>
        /// <returns>
        /// The <see cref="StepHolder"/>.
        /// </returns>
        public StepHolder PiecewiseDomain() {
            StepHolder steps = new StepHolder();
            string trimeq = this._cPieceStr.Str;
            string varB = "";
            string varName = "";
            string resultDomain = "";
            string domainStr = "";
            string checkForRestriction = "";
            string ifRestrictionOrNot = "";
            Collection<string> restriction = new Collection<string>();
            Collection<string> onlyDomainPart = new Collection<string>();
            // Strips the markers and the "f(x)=" prefix the same way as the continuity check,
            // giving ':'-separated "expression<N>restriction<n>" pieces.
            EquationSystemStr eqStr = new EquationSystemStr(trimeq.Replace("<W>", "").Replace("<w>", "").Replace("f(x)=", ""));
            foreach (string str in eqStr.str.Split(':')) {
                bool restrictionAllR = false;
                varB = str.Replace("<N>", "?").Replace("<n>", "").Split('?')[1];
                varName = new ExprStr(varB).getVarNoConstants(0);

                restriction.Add(varB);

                // The natural domain of the piece's expression is taken from the text of the last
                // findDomain step that comes before any "<N>" marker.
                domainStr = new CompoundPolyOper(str.Replace("<N>", "?").Replace("<n>", "").Split('?')[0], this._probInfo).findDomain().last.Replace("<N>", "?").Split('?')[0];

                // When the expression is defined for all real numbers, the domain of the piece is
                // just its restriction, written in interval notation.
                if (domainStr == "(-INFINITY,+INFINITY)" || domainStr == "(-INFINITY,INFINITY)") {
                    restrictionAllR = true;
                    checkForRestriction = new SolutionSet(varB).GetIntervalNotation();
                }
                else {
                    steps.add(domainStr, "Find the domain for #" + str.Replace("<N>", "?").Replace("<n>", "").Split('?')[0] + "#.");
                    if (domainStr.Contains("U")) {
                        // The union symbol is turned into commas so the intervals can be rebuilt
                        // as a union and then intersected with the restriction. For example, 1/x
                        // restricted to x<1 gives (-INF,0)U(0,1).
                        checkForRestriction =
                            new SolutionSet().getUnionMultipleIntervals(
                                    domainStr.Replace("<Z>U<z>", ",").Replace(" U ", ",").Replace("U", ","))
                                .getIntersection(new SolutionSet(varB))
                                .GetIntervalNotation();
                    }
                    else {
                        checkForRestriction =
                            new SolutionSet(domainStr, varName).getIntersection(new SolutionSet(varB)).GetIntervalNotation();
                    }
                }

                // Keeps only the text after a leading "interval notation:" label, without the
                // "<n>" marker.
                if (checkForRestriction.Contains("interval notation:")) {
                    checkForRestriction = checkForRestriction.Replace("interval notation:", "?").Split('?')[1].Replace("<n>", "");
                }

                onlyDomainPart.Add(checkForRestriction);
                if (restrictionAllR) {
                    steps.add(
                        checkForRestriction,
                        "Since the domain of #" + str.Replace("<N>", "?").Replace("<n>", "").Split('?')[0] +
                        "# is all real numbers, the domain of this piece of the function is its restriction, #" + varB + "#.");
                }
                else {
                    steps.add(
                        checkForRestriction,
                        "Compare the domain of #" + str.Replace("<N>", "?").Replace("<n>", "").Split('?')[0] +
                        "# with the restriction #" + varB + "# to see where this piece of the function is defined.");
                }
            }

            foreach (string b in onlyDomainPart) {
                // Joins all the piece domains into one comma-separated list, splitting each union
                // into its separate intervals.
                ifRestrictionOrNot += (ifRestrictionOrNot == "" ? b.Replace("<Z>U<z>", ",").Replace(" U ", ",").Replace("U", ",") : "," + b.Replace("<Z>U<z>", ",").Replace(" U ", ",").Replace("U", ","));
            }
           
            // The union of all the piece domains is the domain of the whole function. For example,
            // (-INF,0)U(0,1) with [1,INF) gives (-INF,0)U(0,INF).
            resultDomain = new SolutionSet().getUnionMultipleIntervals(ifRestrictionOrNot).GetIntervalNotation();

            steps.add(" " + resultDomain, "Find the domain by taking the union of all of the intervals where the function is defined.");

            steps.merge(new FunctionOper(this._cPieceStr.Str, this._probInfo).GraphPiecewiseFunction());

            return steps;
        }
        #endregion
    }
}
