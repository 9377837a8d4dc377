/*
 * Turns one point, given as text, into step-by-step worked solutions held in StepHolder objects.
 * The tasks are quadrant classification, polar/rectangular conversion, line equations from a point
 * with a slope or a y-intercept, trig ratios, exponential functions through the point, and vector
 * magnitude. The constructor parses the input once into _cPointTxt, which every method then reads.
 * SimplifyPoint can replace that point with its simplified form, and FindQuadrant calls it first.
 * Most methods set startPoly/endPoly to wrap merged sub-steps in surrounding text and clear them
 * again before the final answer.
 */
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Equations;
using Solver.Core;
using Solver2;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2.Parser;
using System.Text.RegularExpressions;
using Solver.General;
using Solver.Input;
using System;
using Node = Solver2.Node;
using Variable = Solver2.Factors.Variable;
using RationalNumber = Solver2.Factors.RationalNumber;
using Explanation = Solver.Solver2.Explanations.Explanation;

namespace Solver.Points
{
    internal class PointOper
    {

        #region declarations and constructors
        /// <summary>
        /// The current point. It is set by the constructor and replaced by SimplifyPoint when
        /// simplification produces a result, so any method called after SimplifyPoint sees the
        /// simplified coordinates.
        /// </summary>
        private PointStr _cPointTxt;

        /// <summary>
        /// Passed unchanged to every PolyOper, EquationOper and EquationOperCore this class
        /// creates.
        /// </summary>
        readonly ProblemInfo _probInfo;
        //constructor
		public PointOper(string initstr, ProblemInfo pInfo)
        {
            _probInfo = pInfo;
			// Tracks parenthesis depth so that only commas outside all parentheses set the comma
			// flag. For "(1,2),(3,4)" the comma between the pairs is at depth 0.
			int nestedConjunctionGuard = 0;
			bool comma = false;
			foreach (char c in initstr)
			{
				if (c == '(') nestedConjunctionGuard++;
				else if (c == ')') nestedConjunctionGuard--;
				if (c == ',' & nestedConjunctionGuard == 0) comma = true;
			}
            // Keeps only the first point when the text holds two. For "(1,2),(3,4)" the split on
            // "),(" gives "(1,2" and "3,4)", and re-adding ")" yields "(1,2)". "((1,2),(3,4))" has
            // no depth-0 comma, so it is kept whole unless it contains ");(".
            if (initstr.Contains("),(") & comma == true)
            {
                string[] splittxt = Regex.Split(initstr, Regex.Escape("),("));
                _cPointTxt = new PointStr(splittxt[0] + ")");
            }
	        else if (initstr.Contains(");("))
            {
                // The semicolon-separated form is split without the depth-0 comma test.
                string[] splittxt = Regex.Split(initstr, Regex.Escape(");("));
                _cPointTxt = new PointStr(splittxt[0] + ")");
            }
            else
            {
				_cPointTxt = new PointStr(initstr);
            }
        }

        #endregion

        #region functions 

        #region find quadrant
        public StepHolder FindQuadrant()
		{
			StepHolder holder = new StepHolder ();
			holder.merge (SimplifyPoint ());
			string ans;
			string expl;

			// The order of the tests matters. The origin is handled first and the axis cases next,
			// so by the time the quadrant tests run, neither coordinate is zero. For (-3,0) the
			// second test matches; for (2,-5) X is not negative, so the Y-negative test gives
			// Quadrant 4.
			if (_cPointTxt.Y.isZero() & _cPointTxt.X.isZero())
			{
				expl = "Since the x-coordinate is #0# and the y-coordinate is #0#, the point is located at the origin.";
				ans = "Origin";
			}
			else if (_cPointTxt.X.isNegative & _cPointTxt.Y.isZero())
			{
				expl = "Since the x-coordinate is negative and the y-coordinate is #0#, the point is located on x-axis between the second and third quadrants.";
				ans = "Between Quadrant 2 and 3";
			}
			else if (_cPointTxt.Y.isNegative & _cPointTxt.X.isZero())
			{
				expl = "Since the y-coordinate is negative and the x-coordinate is #0#, the point is located on y-axis between the third and fourth quadrants.";
				ans = "Between Quadrant 3 and 4";
			}
			else if (_cPointTxt.Y.isZero())
			{
				expl = "Since the x-coordinate is positive and the y-coordinate is #0#, the point is located on x-axis between the first and fourth quadrants.";
				ans = "Between Quadrant 4 and 1";
			}
			else if (_cPointTxt.X.isZero())
			{
				expl = "Since the y-coordinate is positive and the x-coordinate is #0#, the point is located on y-axis between the first and second quadrants.";
				ans = "Between Quadrant 1 and 2";
			}
			else if (_cPointTxt.X.isNegative & _cPointTxt.Y.isNegative)
			{
				expl = "The point is located in the third quadrant because #x# and #y# are both negative.";
				ans = "Quadrant 3";
			}
			else if (_cPointTxt.X.isNegative)
			{
				expl = "The point is located in the second quadrant because #x# is negative and #y# is positive.";
				ans = "Quadrant 2";
			}
			else if (_cPointTxt.Y.isNegative)
			{
				expl = "The point is located in the fourth quadrant because #x# is positive and #y# is negative.";
				ans = "Quadrant 4";
			}
			else
			{
				expl = "The point is located in the first quadrant because #x# and #y# are both positive."; 
				ans = "Quadrant 1";
			}
			expl += "  The quadrants are labeled in counter-clockwise order, starting in the upper-right.";
			holder.add(ans, expl);
			// Graphs the point after SimplifyPoint has run, so the plotted text is the simplified
			// point.
			holder.graphInput = this._cPointTxt.Str;
			holder.showQuadrants = true;
			return holder;
        }
        #endregion

        #region convert polar to rectangular
        public StepHolder ConvertToRect()
        {
            StepHolder holder = new StepHolder();

			holder.Add (new ProbStep {
				new Explanation("Use the conversion formulas to convert from polar coordinates to rectangular coordinates."),
				new Explanation("{0}", "x=rcosθ"),
				new Explanation("{0}", "y=rsinθ")
			});

	        // The point is read as (r, θ): X is the radius and Y is the angle, substituted into
	        // x=r·cos θ and y=r·sin θ in the solver's markup.
	        string xAns = "(" + _cPointTxt.X.str + ")@cos(" + _cPointTxt.Y.str + ")&";
	        string yAns = "(" + _cPointTxt.X.str + ")@sin(" + _cPointTxt.Y.str + ")&";

            holder.startPoly = "x=";

            holder.Add (new ProbStep {
				new Explanation("Substitute in the known values of {0} and {1} into the formulas.", "r=" + _cPointTxt.X.str, "θ=" + _cPointTxt.Y.str),
				new Explanation("{0}", xAns),
				new Explanation("{0}", "y=" + yAns)
			});

            // Sets the framing before the x simplification is merged, so each x step is shown with
            // the still-unsimplified y line after it.
            holder.endPoly = "<N>y=" + yAns + "<n>";
            StepHolder tempH3 = new PolyOper(xAns, _probInfo).simplify(false);
            holder.merge(tempH3);
            // Takes the last simplified x and strips any leading '*' characters before reusing it
            // in the framing and the answer.
            xAns = tempH3.last.TrimStart(new[]{'*'});
            // Reframes for the y simplification, so its steps appear after the now-finished x
            // line.
            holder.startPoly = "x=" + xAns + "<N>y=";
            holder.endPoly = "<n>";
            tempH3 = new PolyOper(yAns, _probInfo).simplify(false);
            holder.merge(tempH3);
            yAns = tempH3.last.TrimStart(new[] { '*' });
            string origAns = "(" + xAns + "," + yAns + ")";
            // The framing is cleared so the final answer line is not wrapped in the x=/y= text.
            holder.startPoly = "";
            holder.endPoly = "";
            holder.add(origAns, "The rectangular representation of the polar point #" + (this._cPointTxt.Str) + "# is #" + (origAns) + "#.");
            return holder;
        }
        #endregion

        #region convert rectangular to polar
		public StepHolder ConvertToPolar(bool deg)
		{
			StepHolder holder = new StepHolder ();

			holder.Add (new ProbStep{
				new Explanation("Convert from rectangular coordinates {0} to polar coordinates {1} using the conversion formulas.", "(x,y)", "(r,<Z>T<z>)"),
				new Explanation("{0}", "r=~(x^2^+y^2^)~"),
				new Explanation("{0}", @"<Z>T<z>=tan^-1^(y/x)")
				});

			holder.endPoly = "<N><Z>T<z>=tan^-1^(y/x)<n>";
			holder.startPoly = "r=";
			// Builds the square root of x²+y² in the solver's markup. Its simplified form becomes
			// r, and the steps are framed after "r=" with the θ formula trailing.
			string ansFinal = "~;2;(+(" + _cPointTxt.X.str + ")^2^+(" + _cPointTxt.Y.str + ")^2^)~";
			holder.add(ansFinal, "Replace #x# and #y# with the actual values.");
			StepHolder h = new PolyOper(ansFinal, _probInfo).simplify(false);
			h.CreateMoreSteps("Find the magnitude of the polar coordinate.");
			holder.merge(h);
			string ansH1 = "r=" + h.last;
			// The θ steps are framed after the finished r line and inside the tan⁻¹( ) text.
			holder.startPoly = ansH1 + "<N><Z>T<z>=tan^-1^(";
			holder.endPoly = ")<n>";
			ansFinal = "(" + _cPointTxt.Y.str + ")/(" + _cPointTxt.X.str + ")";
			holder.add(ansFinal, "Replace #x# and #y# with the actual values.");
			// Two PolyOper objects are built on the same y/x text. op supplies the simplified
			// string that is evaluated to a decimal and shown in the explanation; op2 supplies the
			// steps merged into the holder.
			PolyOper op = new PolyOper (ansFinal, _probInfo);
			PolyOper op2 = new PolyOper (ansFinal, _probInfo);
			string ansHL = op.getSimplified ();
			h = op2.simplify(false);
			holder.merge (h);
			CompoundExprStr expr = new CompoundExprStr (ansHL);
			string val = expr.toDecimalStr ();
			// When y/x is undefined (x is zero), atan(±∞) is used with the sign of y, which gives
			// π/2 or -π/2.
			if (h.divideByZero || h.undefined || ansHL == "Undefined") {
				ansFinal = new PiStr (System.Convert.ToString (Math.Atan (_cPointTxt.Y.isNegative ? double.NegativeInfinity : double.PositiveInfinity))).checkStandardAngle ().str;
			} else {
				// Math.Atan of the decimal value of y/x gives an angle in (-π/2, π/2).
				// PiStr.checkStandardAngle then produces the angle text used from here on.
				ansFinal = new PiStr (System.Convert.ToString (Math.Atan (System.Convert.ToDouble (val)))).checkStandardAngle ().str;
			}

			// Because atan only covers (-π/2, π/2), points with negative x have the "`" term added
			// to the angle and the sum simplified. Points with x = 0 or x > 0 keep the atan
			// result.
			if (_cPointTxt.X.isNegative) {
				ansFinal = new PolyOper (ansFinal + "+`", _probInfo).getSimplified ();
			}

			if (deg == true) {
				// Degree mode evaluates the angle text to a decimal, multiplies by 180/π, rounds
				// to Variables.GRoundVar digits and appends the degree markup. For example,
				// 0.785398… becomes 45 when rounded.
				ansFinal = System.Convert.ToString (Math.Round (System.Convert.ToDouble (new ExprStr (ansFinal).toDecimalStr ()) * 180d / Math.PI, Solver.General.Variables.GRoundVar)) + "^o^";
			} 

			// ansH1 is the full "r=…" text; parsing it here gives the r equation shown beside θ.
			Node nodeH2 = SolverParser.MakeNode (ansH1);
			Node nodeHL = new Equality (new Variable ("θ"), SolverParser.MakeNode (ansFinal));
			holder.Add (new ProbStep{
				Explanation.MakeWordExplanation("The inverse tangent of {0} is {1}.", ansHL, nodeHL),
				new Explanation("{0}", nodeH2),
				new Explanation("{0}", nodeHL)
				});
			holder.startPoly = "";
			holder.endPoly = "";
			// The RightSide of "r=…" is the r value, so the answer is the pair (r, θ), with θ in
			// degrees or radians depending on deg.
			holder.add("(" + new EquationStr (ansH1).RightSide.str + "," + ansFinal + ")", "This is the result of the conversion to polar coordinates in #(r,<Z>T<z>)# form.");
			return holder;
        }
        #endregion

        #region convert rectangular to polar default
        /// <summary>
        /// The parameterless overload always reports the angle in degrees.
        /// </summary>
        public StepHolder ConvertToPolar()
        {
            return ConvertToPolar(true);
        }
        #endregion

        public StepHolder SlopeIntercept()
        {
            StepHolder holder = new StepHolder();
			// Fills m from the point text's M part and b from the Y of the point parsed out of the
			// same text by EquationPointStr; the result is then solved for y.
			string toSolve = new PolyStr ("y=mx+b").Substitute("m", _cPointTxt.M.str, false);
            holder.add(toSolve, "Replace the known value of #m# in the slope y-intercept form of the equation.");
			toSolve = new PolyStr(toSolve).Substitute("b", new EquationPointStr(_cPointTxt.Str).point.Y.str, false);
            holder.add(toSolve, "Replace the known value of #b# in the slope y-intercept form of the equation.");
            StepHolder tempHolder = new EquationOperCore(toSolve, _probInfo, "y").Solve();
            tempHolder.CreateMoreSteps("Simplify the slope y-intercept form of the equation.");
            holder.merge(tempHolder);
            return holder;
        }
		public StepHolder PointYintEquation()
		{
			StepHolder holder = new StepHolder();
			// A point on the y-axis whose y differs from b cannot share a line with (0,b) other
			// than the y-axis, so no equation is produced. Decimal values are compared through
			// Numeric.Equals.
			if (_cPointTxt.X.isZero() && !Solver.General.Numeric.Equals (_cPointTxt.Y.toDecimal (), _cPointTxt.B.toDecimal ())) {
				holder.add ("No Equation", "There is no line that passes through #" + this._cPointTxt.Point + 
					"# and intersect with the y-axis at #b=" + this._cPointTxt.B.str + "#. The only line that passes through the given point and the " +
					"intersection point is the y-axis itself and a line can never intersect itself.");
			} else {
				// The point is (0,b) itself, so any line through it works. Slope 1 is assumed,
				// giving y=x+b, or y=x when b is zero. The decimal form of b goes into the
				// equation; the original text of b goes into the prose.
				if (_cPointTxt.X.isZero() && Solver.General.Numeric.Equals(_cPointTxt.Y.toDecimal(), _cPointTxt.B.toDecimal())) {
					Node yInt = SolverParser.MakeNode(_cPointTxt.B.toDecimalStr());
					Node yInt2 = SolverParser.MakeNode(_cPointTxt.B.str);
					Node bValue = (!_cPointTxt.B.isZero()) ? 
						new Addition(new Variable("x"), yInt, true) : 
						(Node)new Variable("x");
					Node yEquation = new Equality(new Variable("y"), bValue);
					holder.Add(new ProbStep{
							new Explanation("The given point {0} is on the y-axis," +
								" which is equal to the given intersection point at {1}. The euation can be any linear equation that passes through the y intersection {2} but the y-axis but the y-axis because a line can never intersect itself. Assuming the slope is {3}, the equation for the line is {4}.", 
								SolverParser.MakeNode(_cPointTxt.Point), new Equality(new Variable("y"), yInt2),
								new Equality(new Variable("b"), yInt2), RationalNumber.One, yEquation),
							new Explanation("{0}", yEquation)});
					holder.graphInput = yEquation.ToSolverFormatUndecorated();
				} else {
					// Otherwise b, x and y are substituted into y=mx+b in turn and the result is
					// solved for m. For point (2,7) and b=3, this gives 7=m·2+3, so m=2 and the
					// line is y=2x+3.
					holder.add ("y=mx+b", "Find the value of #m# using the formula for the equation of a line.");
					string subForY = new EquationStr ("y=mx+b").Substitute ("b", _cPointTxt.B.str, false);
					holder.add (subForY, "Substitute the value of #m# into the equation.");
					subForY = new EquationStr (subForY).Substitute ("x", _cPointTxt.X.str, false);
					holder.add (subForY, "Substitute the value of #x# into the equation.");
					subForY = new EquationStr (subForY).Substitute ("y", _cPointTxt.Y.str, false);
					holder.add (subForY, "Substitute the value of #y# into the equation.");
					StepHolder sub1 = new EquationOperCore (subForY, _probInfo, "m").Solve ();
					sub1.increaseDetailOneLevel ();
					sub1.CreateMoreSteps ("Find the value of #m#.");
					holder.merge (sub1);
					// The slope is the text after the first '=' in the last solving step.
					string slopeS = sub1.last.Split ("=".ToCharArray ())[1];
					string checkForZero = new PolyOper (slopeS, _probInfo).simplify (false).last;
					// If the extra simplification records no steps, its last is empty, so the
					// unsimplified slope text is used.
					string slope = checkForZero.Equals ("") ? slopeS : checkForZero;
					Node sLast, slopeNode = SolverParser.MakeNode (slope);
					// A raw slope of "+0" gives the horizontal line y=b, and subForY is rewritten
					// to that form.
					if (slopeS != "+0") {
						Node prod = new Multiplication (slopeNode, new Variable ("x", null, null), true, true);
						// When the simplified slope is zero, the mx term becomes 0; when it is
						// one, it becomes plain x. Otherwise the product slope·x is kept.
						if (slope == "+0") {
							prod = RationalNumber.Zero;
						} else if (slope == "+1") {
							prod = new Variable ("x", null, null);
						}
						sLast = new Equality (new Variable ("y", null, null),
							new Addition (prod, SolverParser.MakeNode (this._cPointTxt.B.str), true));
					} else {
						sLast = new Equality (new Variable ("y", null, null), SolverParser.MakeNode (this._cPointTxt.B.str));
						subForY = "y=" + this._cPointTxt.B.addplus ();
					}
					// IsolateCoefficients is applied to the right side, and the equality is
					// rebuilt with the result.
					sLast = ((Equality)sLast).ReplaceRight (((BinaryOperation)sLast).RightChild.IsolateCoefficients ());
					holder.Add (new ProbStep{
						new Explanation("Now that the values of {0} (slope) and {1} (y-intercept) are known, substitute them into {2} to find the equation of the line.",
							new Variable("m", null, null), new Variable("b", null, null), "y=mx+b"),
						new Explanation("{0}", sLast)
					});
					// When subForY is not empty, the graph input is the line followed by "_" and
					// the given point.
					if (subForY != "") {
						holder.graphInput = sLast.ToSolverFormatUndecorated ();
						holder.graphInput += "_(" + this._cPointTxt.X.str + "," + this._cPointTxt.Y.str + ")";
					}
				}
			}

            return holder;
        }

        //simplify point
        public StepHolder SimplifyPoint()
        {
            StepHolder holder = new StepHolder();
            string xtemp = "";
            string ytemp = "";
            // Coordinates that contain a decimal are not simplified: an empty string is passed to
            // PolyOper in their place, and the original text is kept.
            if (!_cPointTxt.X.hasDecimal())
            {
                xtemp = _cPointTxt.X.str;
            }
            if (!_cPointTxt.Y.hasDecimal())
            {
                ytemp =  _cPointTxt.Y.str;
            }
            StepHolder h1 = new PolyOper(xtemp, _probInfo).simplify(false);
            StepHolder h3 = new PolyOper(ytemp, _probInfo).simplify(false);
            // If the x simplification produced no steps, its last is empty, so the original x text
            // is used in the framing of the y steps.
            string x = (h1.last != "") ? h1.last : _cPointTxt.X.str;
            // The first framing shows each x step inside "(…,y)". The second shows each y step
            // after the finished x, so every merged step reads as a whole point.
            holder.startPoly = "(";
            holder.endPoly = "," + _cPointTxt.Y.str + ")";
            holder.merge(h1);
            holder.startPoly = "(" + x + ",";
            holder.endPoly = ")";
            holder.merge(h3);
            // Replacing _cPointTxt here means every later call on this instance works with the
            // simplified point.
            if (holder.last != "")
            {
				_cPointTxt = new PointStr(holder.last);
            }
            return holder;
        }

		//find Trig
		public StepHolder FindSine()
		{
            StepHolder holder = new StepHolder();
			// The hypotenuse is the square root of x²+y², treating the point and the origin as the
			// ends of a right triangle's long side.
			StepHolder h1 = new PolyOper("+~;2;((" + _cPointTxt.X.str + ")^2^+(" + _cPointTxt.Y.str + ")^2^)~", _probInfo).simplify(false);
            h1.CreateMoreSteps("Find the hypotenuse using Pythagorean theorem #c=~;2;(a^2^+b^2^)~#.");
			// Replace removes every '+' in the coordinate text, not only a leading one, so "+3" is
			// shown as "3".
			string y = _cPointTxt.Y.str.Replace("+", "");
			string x = _cPointTxt.X.str.Replace("+", "");
			holder.Add (new ProbStep {
				new Explanation("To find the {0} between the x-axis and the line between the points {1} and {2}, draw the triangle between the three points {3}, {4}, and {5}.",
					@"@sin(A)&", "(0,0)", _cPointTxt.Str, "(0,0)", "("+ _cPointTxt.X.str + ",0)", _cPointTxt.Str),
				new Explanation("Opposite : {0}", y),
				new Explanation("Adjacent : {0}", x)
			});
			holder.merge(h1);
			// Plus signs are also stripped from the simplified hypotenuse before it is used as the
			// denominator of y/hyp.
			string hyp = h1.last.Replace("+" ,"");
            StepHolder h2 = new PolyOper(y + "/" + hyp, _probInfo).simplify(false);
            h2.CreateMoreSteps(new Explanation("Simplify {0}.", new Sin(new Variable("A"))));
			holder.startPoly = @"@sin(A)&=";
			holder.Add(new ProbStep{
				new Explanation("{0} therefore {1}.", new Equality(new Sin(new Variable("A")), new Fraction(new WordLiteral("Opposite", null, null, null), new WordLiteral("Hypotenuse", null, null, null), false, false)),
					@"@sin(A)&=" + y + "/" + hyp),
				new Explanation("{0}", y + "/" + hyp)
			});
			holder.merge(h2);
			// lastOrOriginal falls back to the unsimplified fraction when simplification records
			// no steps. The answer shows the exact value, then "APPROX", then its decimal.
			holder.add(h2.lastOrOriginal(y + "/" + hyp) + "APPROX" + new ExprStr(h2.lastOrOriginal(y + "/" + hyp)).toDecimalStr(), "Approximate the result.");
            return holder;
		}
		public StepHolder FindCosine()
		{
            StepHolder holder = new StepHolder();
			StepHolder h1 = new PolyOper("+~;2;((" + _cPointTxt.X.str + ")^2^+(" + _cPointTxt.Y.str + ")^2^)~", _probInfo).simplify(false);
            h1.CreateMoreSteps("Find the hypotenuse using Pythagorean Theorem #c=~;2;(a^2^+b^2^)~#.");
			string y = _cPointTxt.Y.str.Replace("+", "");
			string x = _cPointTxt.X.str.Replace("+", "");
			holder.Add(new ProbStep {
				new Explanation("To find the {0} between the x-axis and the line between the points {1} and {2}, draw the triangle between the three points {3}, {4}, and {5}.",
					@"@cos(A)&", "(0,0)", _cPointTxt.Str, "(0,0)", "("+ _cPointTxt.X.str + ",0)", _cPointTxt.Str),
				new Explanation("Opposite : {0}", y),
				new Explanation("Adjacent : {0}", x)
			});
			holder.merge(h1);
			string hyp = h1.last.Replace("+" ,"");
			// Cosine uses the same hypotenuse as FindSine but puts x, the adjacent side, over it.
			string fracString = x + "/" + hyp;
            StepHolder h2 = new PolyOper(fracString, _probInfo).simplify(false);
            h2.CreateMoreSteps(new Explanation("Simplify {0}.", new Cos(new Variable("A"))));
			holder.startPoly = @"@cos(A)&=";
			holder.Add(new ProbStep{
				new Explanation("{0} therefore {1}.", new Equality(new Cos(new Variable("A")), new Fraction(new WordLiteral("Adjacent", null, null, null), new WordLiteral("Hypotenuse", null, null, null), false, false)),
					@"@cos(A)&=" + x + "/" + hyp),
				new Explanation("{0}", fracString)
			});
			holder.merge(h2);
			holder.add(h2.lastOrOriginal(fracString) + "APPROX" + new ExprStr(h2.lastOrOriginal(fracString)).toDecimalStr(), "Approximate the result.");
            return holder;
		}
		public StepHolder FindTangent()
		{
            StepHolder holder = new StepHolder();
			string y = _cPointTxt.Y.str.Replace("+", "");
			string x = _cPointTxt.X.str.Replace("+", "");
			holder.Add(new ProbStep {
				new Explanation("To find the {0} between the x-axis and the line between the points {1} and {2}, draw the triangle between the three points {3}, {4}, and {5}.",
					@"@tan(A)&", "(0,0)", _cPointTxt.Str, "(0,0)", _cPointTxt.X.str, _cPointTxt.Str),
				new Explanation("Opposite : {0}", y),
				new Explanation("Adjacent : {0}", x)
			});
			// Tangent needs no hypotenuse: it is opposite over adjacent, y/x, simplified directly.
			string fracString = y + "/" + x;
            StepHolder h2 = new PolyOper(fracString, _probInfo).simplify(false);
            h2.CreateMoreSteps(new Explanation("Simplify {0}.", new Tan(new Variable("A"))));
			holder.startPoly = @"@tan(A)&=";
			holder.Add(new ProbStep{
				new Explanation("{0} therefore {1}", new Equality(new Tan(new Variable("A")), new Fraction(new WordLiteral("Opposite", null, null, null), new WordLiteral("Adjacent", null, null, null), false, false)),
					@"@tan(A)&=" + y + "/" + x),
				new Explanation("{0}", fracString)
			});
			holder.merge(h2);
            // If the simplified ratio is already numeric, it is shown alone; otherwise the exact
            // form is followed by "APPROX" and its decimal.
            if (new ExprStr(h2.lastOrOriginal(fracString)).IsNumeric())
            {
                holder.add(h2.lastOrOriginal(fracString), "Approximate the result.");
            } else
            {
                holder.add(h2.lastOrOriginal(fracString) + "APPROX" + new ExprStr(h2.lastOrOriginal(fracString)).toDecimalStr(), "Approximate the result.");
            }
            return holder;
		}

		public StepHolder FindExpFunc()
		{
			StepHolder sh = new StepHolder();
			// Setting f(x) to the point's y and x to its x gives y=a^x, which is then solved for a
			// over the reals.
			string eq = this._cPointTxt.Y.str + "=a^" + this._cPointTxt.X.str + "^";
			sh.add(eq, "To find an exponential function, #f(x)=a^x^#, containing the point, set #f(x)# in the function to the #y# value (#" + this._cPointTxt.Y.str
				+ "#) of the point, and set #x# to the #x# value (#" + this._cPointTxt.X.str + "#) of the point.");
			EquationOper eqO = new EquationOper (eq, this._probInfo, "a");
            sh.merge(eqO.SolveOnlyReal(),"Solve the equation for #a#.");
			EquationStr eqs = new EquationStr (sh.last);
			string val = "";
			// The right side of the last step may hold several comma-separated solutions. Each
			// becomes its own f(x)=(a)^x line, and the trailing comma is trimmed, so two solutions
			// give two functions.
			foreach (string s in eqs.RightSide.str.Split (',')) {
				val = val + "f(x)=(" + s + ")^+x^,";
			}
			val = val.TrimEnd (',');
			sh.add (val, "Substitute each value for #a# back into the function #f(x)=a^x^# to find each possible exponential function.");
			return sh;
		}

		public StepHolder PointAndSlope()
		{
            StepHolder holder = new StepHolder();
            EquationSystemStr eq = new EquationSystemStr(_cPointTxt.Str);
            string mVal;
            string xVal;
            string yVal;
            string eqAns="";
            // The input holds a slope equation such as "m=3" and a point, in either order. The
            // part containing "=" supplies m and the other part supplies the point.
            if (eq[0].str.Contains("="))
            {
                mVal = eq[0].RightSide.str;
                 PointStr p = new PointStr(eq[1].str);

                // Negative coordinates are wrapped in parentheses so the subtraction in y−y1 stays
                // correct. For m=3 and point (-1,2), the equation is "y-2=3*(x-(-1))".
                xVal = p.X.isNegative ? "(" + p.X.str.Replace("+", "") + ")" : p.X.str.Replace("+", "");
                yVal = p.Y.isNegative ? "(" + p.Y.str.Replace("+", "") + ")" : p.Y.str.Replace("+", "");
                // In this branch, '+' signs are removed from m; the other branch below uses m as
                // written.
                eqAns = "y-" + yVal + "=" + mVal.Replace("+", "") + "*(x-" + xVal + ")";
				holder.add(eqAns, "Using the point-slope form #y-y「1」=m(x-x「1」)#, plug in #m=" + eq[0].RightSide.str +
                    "# , #x「1」=" + p.X.str + "# , and  #y「1」=" + p.Y.str + "#.");
            } else
            {
                if (eq[1].str.Contains("="))
                {
                    mVal = eq[1].RightSide.str;
                    PointStr prnt = new PointStr(eq[0].str);
                    xVal = prnt.X.isNegative ? "(" + prnt.X.str.Replace("+", "") + ")" : prnt.X.str.Replace("+", "");
                    yVal = prnt.Y.isNegative ? "(" + prnt.Y.str.Replace("+", "") + ")" : prnt.Y.str.Replace("+", "");
                    eqAns = "y" + "-" + yVal + "=" + mVal + "*(x" + "-" + xVal + ")";
                    holder.add(eqAns, "Using the point-slope form #y-y「1」=m(x-x「1」)#, plug in #m=" + eq[1].RightSide.str +
                        "# ,  #x「1」=" + prnt.X.str + "# , and  #y「1」=" + prnt.Y.str + "#.");
                }
            }
            StepHolder tempHolder = new StepHolder();
			// The point-slope equation is solved for y, and the steps are grouped under a single
			// "Solve for y" step.
			tempHolder.merge (new EquationOper (eqAns, _probInfo, "y").SolveFor (true, true));
            tempHolder.CreateMoreSteps("Solve for #y#.");
            holder.merge(tempHolder);
            return holder;
		}

		public StepHolder Magnitude()
		{
			StepHolder sh = new StepHolder ();
			sh.add ("~;2;((u「1」)^2^+(u「2」)^2^)~","To find the magnitude of the vector, find the square root of the sum of the components of the vector squared.");
			// The components are substituted into the square root of the sum of their squares
			// after replaceFrontPlus. Each term is squared, so sign does not affect the result;
			// for (3,-4) the magnitude is 5.
			string s = "~;2;((" + _cPointTxt.X.replaceFrontPlus() + ")^2^+(" + _cPointTxt.Y.replaceFrontPlus() + ")^2^)~";
			sh.add (s, "Substitute the components of the vector into the expression.");
            sh.merge(new PolyOper(s, _probInfo).simplify(false), "Simplify.");
			return sh;
		}

        #endregion
    }
}
