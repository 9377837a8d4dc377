using System;
using System.Collections;

using Solver.Equations;
using Solver.Core;


using Solver.Input;
using Solver.Trigonometry;

using Solver.General;

namespace Solver
{
	/// <summary>
	/// Parsed state lives in fields; reset clears most of it before the graphString property sets
	/// up a new string.
	/// </summary>
	public class GraphEvaluate
	{
		#region variables
		/// <summary>
		/// Sentinel for "no second solution": _altXEqual and _altYEqual start at this value, reset
		/// restores it, and evaluate and altXEqual compare against it.
		/// </summary>
		private const double NullVariable = 12345678;
		private string _var = "x";
		private string _leftSide = "";
		private string _rightSide = "";
		private string _graphString = "";
		private string _inEqual = "";
		/// <summary>
		/// Chooses the root: getQuadraticVal takes the + sign when true, and evaluate's
		/// two-solution cases return the first stored solution in _rightSide when true and the
		/// alternate one otherwise.
		/// </summary>
		private bool _getPlus = true;
		/// <summary>
		/// Set when one x can give two y values: an even y power, a conic, or two real solutions
		/// found by the solver.
		/// </summary>
		private bool _multx = false;
		private double _negBOver2A = 0;
		public string _exception = "";
		/// <summary>
		/// _leftA, _leftB and _leftC hold the left side as A·y² + B·y + C, the form evaluate solves
		/// for y.
		/// </summary>
		private double _leftA = 0;
		private double _leftB = 0;
		private double _leftC = 0;
		private bool leftVar = false;
		/// <summary>
		/// Second real y solution of an equation in y alone; stays at NullVariable when there is
		/// none.
		/// </summary>
		private float _altYEqual = Convert.ToSingle(NullVariable);
		private bool swapXY = false;
		/// <summary>
		/// Non-empty only when the input used t; setup is then skipped at construction and
		/// createPoints goes to doParametric.
		/// </summary>
		private string paramEquations = "";
		private float _defaultStepSize;
		private float _xMin;
		private float _xMax;
		private float _yMin;
		private float _yMax;
		private double _nextXStep;
		private double _maxStep;
		private bool _nothingToGraph;
		/// <summary>
		/// Replacement table read by replaceSpecialCases (key text to value text); setupGraphable
		/// also scans its values for x and y to set isGrtLess.
		/// </summary>
		private Hashtable specialCases = new Hashtable();
		/// <summary>
		/// Second real x solution of an equation with no y; altXEqual reports whether it is set.
		/// </summary>
		private double _altXEqual = NullVariable;
		private bool _isHyperbola = false;
        private bool _isCircle = false;
        private bool _isEllipse = false;
        /// <summary>
        /// True when the curve is drawn as x in terms of y; createPoints then steps through y
        /// instead of x.
        /// </summary>
        private bool isdy = false;
		/// <summary>
		/// Hyperbola vertices, and in v2x and v2y the vertex of a sideways parabola, all set by
		/// setupConic.
		/// </summary>
		private double v1x = 0;
		private double v2x = 0;
		private double v1y = 0;
		private double v2y = 0;
		private bool _IsSpecialParab;
		private double _centerX;
		private double _centerY;
		private double _majRadius;
		private double _minRadius;
		/// <summary>
		/// Sampled curve points; _intPoints holds values at integer positions for both roots.
		/// </summary>
		private ArrayList _points = new ArrayList();
		private ArrayList _intPoints = new ArrayList();
		private bool _validGraph = false;
		private ProblemInfo probInfo = new ProblemInfo();
		private bool _hasXyTerm = false;
		/// <summary>
		/// Helper evaluators for an x-dependent coefficient of y and of y²; evaluate adds their
		/// value at x to B or A.
		/// </summary>
		private GraphEvaluate xyTerm;
		private GraphEvaluate xy2Term;
		private bool _hasXy2Term = false;
		/// <summary>
		/// Effective coefficients for the current evaluate call, after the xyTerm and xy2Term
		/// contributions are added.
		/// </summary>
		private double _tmpLeftA;
		private double _tmpLeftB;
		private bool _isLine = false;
		/// <summary>
		/// Slope of a line as numerator and denominator, filled by setupLine.
		/// </summary>
		private float _Rise = 0;
		private float _Run = 0;
		private bool _IsPolar = false;
        private bool _noSolverFormat = false;
        /// <summary>
        /// Raw input text that newSub normalizes.
        /// </summary>
        string graphStringCls;
		#endregion
		#region constructor
		/// <summary>
		/// Applies the solver's formatting (initial plus signs) to the input.
		/// </summary>
		public GraphEvaluate(string graphstring, float xMin, float xMax)
		{
            graphEvaluateInit(graphstring, xMin, xMax, false);
        }

		/// <summary>
		/// Passing true for noSolveFormat hands the string on without addInitialPlusSigns.
		/// </summary>
		public GraphEvaluate(string graphstring, float xMin, float xMax, bool noSolveFormat)
		{            
            graphEvaluateInit(graphstring, xMin, xMax, noSolveFormat);
        }
		#endregion

        /// <summary>
        /// Prepares the text, keeps parametric input for later, and otherwise runs newSub on a
        /// worker thread with a time limit so a solver step that does not finish ends when the
        /// limit passes.
        /// </summary>
        public void graphEvaluateInit(string graphstring, float xMin, float xMax, bool noSolveFormat)
        {
            // The shared record of completed problems is created on first use; newSub and the
            // parameterless constructor repeat the same check.
            if (Completed.GCompleted == null)
            {
                General.Completed.GCompleted = new CompletedProblems();
            }
            graphStringCls = graphstring;
            // Parentheses are added after <F> and before <f>, and every "/" in the whole string
            // becomes ")/(", so "<F>1/x<f>" becomes "<F>(1)/(x)<f>".
            if (graphStringCls.IndexOf("<F>") >= 0)
            {
                graphStringCls = graphStringCls.Replace("<F>", "<F>(").Replace("<f>", ")<f>").Replace("/", ")/(");
            }
            _noSolverFormat = noSolveFormat;
            string graphStringClsNew = null;
            if (!noSolveFormat)
            {
                graphStringClsNew = Problem.addInitialPlusSigns(graphStringCls, null);
            }
            else
            {
                graphStringClsNew = graphStringCls;
            }
            // The plus-signed text only decides whether t is present; graphStringCls without the
            // added signs is what newSub reads and what paramEquations stores.
            EquationStr eqq = new EquationStr(graphStringClsNew);            
            // Any t makes the input parametric: nothing else is set up now, _xMin and _xMax are
            // not stored on this path, and createPoints later calls doParametric.
            if (eqq.hasVariable("t"))
            {
                paramEquations = graphStringCls;
                return;
            }
            _xMin = xMin;
            _xMax = xMax;
            // newSub reads graphStringCls and writes this instance's parsed fields while the
            // calling thread waits on Join below.
            System.Threading.Thread tr = new System.Threading.Thread(newSub);
            tr.Start();
            bool r = false;
            if (Variables.GIsSyvilin)
            {
                // Set-up runs on a worker thread bounded by a timeout: 5 seconds under
                // GIsSyvilin, 10,000,000 ms in dev mode, otherwise 20 seconds.
                r = tr.Join(5000);
            }
            else if (Variables.GDevMode)
            {
                r = tr.Join(10000000);
            }
            else
            {
                r = tr.Join(20000);
            }
            
            // On timeout the worker is aborted and the second Join waits until it has stopped, so
            // it writes no fields after this method returns; evaluate and setupGraphable rethrow
            // ThreadAbortException so the abort is not absorbed as an ordinary error.
            if (!r)
            {
                tr.Abort();
                tr.Join();
            }
            
            // The range is stored before set-up starts, so newSub and setupGraphable see these
            // bounds, and it is stored again after the worker ends.
            _xMin = xMin;
            _xMax = xMax;
        }

        /// <summary>
        /// Splits the stored pair at "&lt;C&gt;,&lt;c&gt;" (replaced by "?"), picks the x equation
        /// by looking for an x in the first half's normalized text, and takes the text after the
        /// first "=" of each half as a formula in t. Each formula becomes "y=…" with t renamed to x
        /// and gets its own GraphEvaluate, so both pass through the normal threaded setup.
        /// </summary>
        public void doParametric()
        {
            string pcopy = null;
            pcopy = paramEquations.Replace("<C>,<c>", "?");
            EquationSystemStr eqs = new EquationSystemStr(pcopy);
            string xequation = null;
            string yequation = null;
            Char qm = Convert.ToChar("?");
            Char eq = Convert.ToChar("=");
            if (new FunctionStr(pcopy.Split(qm)[0]).str.IndexOf("x") >= 0)
            {
                xequation = pcopy.Split(qm)[0].Split(eq)[1];
                yequation = pcopy.Split(qm)[1].Split(eq)[1];
            }
            else
            {
                xequation = pcopy.Split(qm)[1].Split(eq)[1];
                yequation = pcopy.Split(qm)[0].Split(eq)[1];
            }
            GraphEvaluate xEval = new GraphEvaluate("y=" + xequation.Replace("t", "x"), _xMin, _xMax, false);
            GraphEvaluate yEval = new GraphEvaluate("y=" + yequation.Replace("t", "x"), _yMin, _yMax, false);
            // t runs from -10 to 10 in float steps of 0.01, about 2000 points, each pairing the x
            // formula's value with the y formula's value at the same t.
            for (float t = -10.0f; t <= 10.0f; t += Convert.ToSingle(.01))
            {
                _points.Add(new GraphPoint(Convert.ToSingle(xEval.evaluate(t)), Convert.ToSingle(yEval.evaluate(t))));
            }
        }

		/// <summary>
		/// Synchronous constructor used for helper curves such as xyTerm, xy2Term and the polar
		/// ray; var names the variable FormatEvalString substitutes. No range is set, so xMin and
		/// xMax stay 0.
		/// </summary>
		public GraphEvaluate(string graphString1, string var = "x")
        {
            _var = var;
            _graphString = graphString1;
            // The graphString getter returns _graphString, just assigned, so graphStringCls equals
            // graphString1 when newSub runs.
            graphStringCls = graphString;
            newSub();
		}

        /// <summary>
        /// Polar input arrives as r in terms of T; any &lt;, &gt;, x or y marks it invalid.
        /// Otherwise r becomes y and T becomes x so setupGraphable treats it as y in terms of x,
        /// and _IsPolar sends createPoints to createPointsPolar.
        /// </summary>
        public void setupPolar(string ins)
        {
            string insValue = null;
            if ((ins.IndexOf("<") >= 0) | (ins.IndexOf(">") >= 0))
            {
                _validGraph = false;
                return;
            }
            if ((ins.IndexOf("x") >= 0) | (ins.IndexOf("y") >= 0))
            {
                _validGraph = false;
                return;
            }
            insValue = ins.Replace("r", "y").Replace("T", "x");
            _IsPolar = true;
            setupGraphable(insValue);
        }

		/// <summary>
		/// Normalizes graphStringCls and dispatches it to setup: function notation for f, g and h
		/// of x becomes y, &lt;Z&gt;T&lt;z&gt; becomes T, exponent markers get parentheses, and a
		/// trig name raised to -1 becomes the arc function.
		/// </summary>
		public void newSub()
        {
            if (Completed.GCompleted == null)
            {
                General.Completed.GCompleted = new CompletedProblems();
            }
            string gs = graphStringCls.Replace("+f(+x)", "y").Replace("<O>g,x<o>", "y").Replace("<O>h,x<o>", "y").Replace("<Z>T<z>", "T");
            gs = gs.Replace("<E>", "<E>(").Replace("<e>", ")<e>");
            // The parentheses in the pattern are optional, so the exponent matches whether or not
            // -1 was already parenthesized.
            gs = System.Text.RegularExpressions.Regex.Replace(gs, @"sin\<E\>\(*-1\)*\<e\>", "arcsin");
            gs = System.Text.RegularExpressions.Regex.Replace(gs, @"cos\<E\>\(*-1\)*\<e\>", "arccos");
            gs = System.Text.RegularExpressions.Regex.Replace(gs, @"tan\<E\>\(*-1\)*\<e\>", "arctan");
            // Radicals are rewritten as powers before the string is stored.
            _graphString = removeRoots(gs);
            // Rearranges @log[base]&(argument) into @log[base](argument)&; the greedy groups make
            // one match span from the first "@log[" to the last "]&(" and the last ")".
            _graphString = System.Text.RegularExpressions.Regex.Replace(_graphString, @"\@log\[(.*)\]\&\((.*)\)", "@log[$1]($2)&");

            // With no power of x but a cube of y, x and y are exchanged through the placeholder q
            // so the cube sits on x; swapXY makes createPoints store each result as (value,
            // input).
            if (!(_graphString.Contains("x^")))
            {
                if ((_graphString.Contains("y^+3^")) | (_graphString.Contains("y^(+3)^")))
                {
                    _graphString = _graphString.Replace("y", "q"); //swap y^3 to x
                    _graphString = _graphString.Replace("x", "y");
                    _graphString = _graphString.Replace("q", "x");
                    swapXY = true;
                }
            }

            // Polar is chosen when "<O>f,T<o>" is absent and either T appears or an r appears
            // outside "<r>" with no "arc" in the string. Otherwise a relation sign after the first
            // character sends the text to setupGraphable with T read as x; text matching neither
            // stays unset and checkValid stays false.
            if ((gs.IndexOf("<O>f,T<o>") < 0) & (((gs.Replace("<r>","").IndexOf("r") >= 0) & (gs.IndexOf("arc") < 0)) | (gs.IndexOf("T") >= 0)))
            {
                setupPolar(_graphString);
            }
            else if ((gs.IndexOf("=") > 0) | (gs.IndexOf(">") > 0) | gs.IndexOf("<") > 0)
            {
                _graphString = _graphString.Replace("<O>f,T<o>", "y").Replace("T", "x");
                setupGraphable(_graphString);
            }
		}

        /// <summary>
        /// Creates an evaluator with no equation; nothing is parsed until the graphString property
        /// is set.
        /// </summary>
        public GraphEvaluate()
        {
            if (Completed.GCompleted == null)
            {
                General.Completed.GCompleted = new CompletedProblems();
            }
        }

        public bool isPolarCoor
        {
            get
            {
                return _IsPolar;
            }
        }

        bool isHyperbola
		{
			get
			{
                return this._isHyperbola;
			}
		}

        bool isCircle
		{
			get
			{
                return this._isCircle;
			}
		}

        bool isEllipse
		{
			get
			{
                return this._isEllipse;
			}
		}

        double vertexOneX
		{
			get
			{
                return this.v1x;
			}
		}

        double vertexOneY
		{
			get
			{
                return this.v1y;
			}
		}

        double vertexTwoX
		{
			get
			{
                return this.v2x;
			}
		}

        double vertexTwoY
		{
			get
			{
                return this.v1y;
			}
		}

        double majorRadius
		{
			get
			{
                return this._majRadius;
			}
		}

        double minorRadius
		{
			get
			{
                return this._minRadius;
			}
		}

        double centerX
		{
			get
			{
                return this._centerX;
			}
		}

        double centerY
		{
			get
			{
                return this._centerY;
			}
		}

        /// <summary>
        /// Stores half of the assigned value and sets _maxStep to twenty times that half: assigning
        /// 0.1 stores 0.05 and 1.0.
        /// </summary>
        public float defaultStepSize
		{
			get
			{
				return this._defaultStepSize;
			}
			set
			{
                this._defaultStepSize = value / 2;
                this._maxStep = this._defaultStepSize * 20;
			}
		}

        /// <summary>
        /// True only after setupLine found a slope that is a plain number or fraction.
        /// </summary>
        public bool hasSlope
		{
			get
			{
				return _isLine;
			}
		}

        public float Rise
		{
			get
			{
				return this._Rise;
			}
		}

        public float Run
		{
			get
			{
				return this._Run;
			}
		}

        /// <summary>
        /// A run of 1 gives the rise alone, such as "3"; otherwise fraction markup, so rise 3 and
        /// run 4 give "&lt;F&gt;3/4&lt;f&gt;". The initial "m=" is always replaced.
        /// </summary>
        public string slopeText
		{
			get
			{
				string txt = "m=";
				if (Run == 1)
				{
					txt = Convert.ToString(Rise);
				}
				else
				{
					txt = "<F>" + Convert.ToString(Rise) + "/" + Convert.ToString(Run) + "<f>";
				}
				return txt;
			}
		}

        /// <summary>
        /// Fills Rise and Run when the equation is a line with a plain slope. Equations with logs,
        /// radicals, imaginary parts, trig or x in a right-side denominator are never treated as
        /// lines.
        /// </summary>
        void setupLine()
        {
            Solver.Equations.LinearEquationOper lo = new Solver.Equations.LinearEquationOper(_graphString, new ProblemInfo(), "y");
            Solver.Equations.EquationStr leq = new Solver.Equations.EquationStr(_graphString);
            bool r = leq.hasLog | leq.hasRadical;
            bool i = leq.hasImag();
            bool tr = leq.hasTrig;
            bool rr = leq.RightSide.hasVarInDenom("x");
            if (!(r | i | tr | rr))
            {
                StepHolder sh = lo.FindSlopeYIntercept("", false, false, false, "");
                // The solver reports missing or undefined slopes as text, so these words in the
                // last step leave _isLine false.
                if (sh.last.IndexOf("No slope") >= 0)
                {
                    _isLine = false;
                    return;
                }
                else if (sh.last.IndexOf("Undefined") >= 0)
                {
                    _isLine = false;
                    return;
                }
                else if ((sh.last != "") & (sh.last.IndexOf("The") < 0) & (sh.last.IndexOf("No") < 0))
                {
                    // The last step is read as a list separated by <N>; the text after the first
                    // colon of the first entry is the slope, and a compound slope leaves _isLine
                    // false.
                    ExprStr ro = new ExprStr(sh.last.Replace("<N>", ",").Split(',')[0].Split(':')[1]);
                    if (!ro.IsCompound)
                    {
                        // A slope of 3/4 gives rise 3 and run 4; a slope of -2 gives rise -2 and
                        // run 1.
                        if (ro.IsFraction)
                        {
                            _Rise = ro.numerator.valu.ToSingle();
                            _Run = ro.denominator.valu.ToSingle();
                        }
                        else
                        {
                            _Rise = ro.numerator.valu.ToSingle();
                            _Run = 1;
                        }
                        _isLine = true;
                        return;
                    }
                }
            }
            _isLine = false;
            return;
        }

        /// <summary>
        /// Samples a polar curve, with evaluate taking the angle through x. A constant-angle
        /// equation is drawn as a ray; otherwise the angle is swept in windows of 2π until the
        /// curve closes or leaves the view.
        /// </summary>
        void createPointsPolar()
        {
            double rCoor = 0;
            double ini = 0;
            double Full = 0;
            int count = 0;
            double x1 = 0;
            double y1 = 0;
            bool go = false;
            ini = 0;
            Full = 2 * Math.PI;

            // For angle c within 4 decimals of π/2 the ray is x = 0 from y = 0 to _yMax in steps
            // of 0.1; other angles use y = tan(c)·x over half of the x range chosen by the
            // quadrant of c.
            if (isXeq())
            {
                if (Math.Round(Double.Parse(_rightSide), 4) == Math.Round(Math.PI / 2, 4))
                {
                    for (float y = 0; y <= _yMax; y += Convert.ToSingle(.1))
                    {
                        _points.Add(new GraphPoint(0, y));
                    }
                    return;
                }
                double x1Eval = 0;
                double x2Eval = 0;
                double theta = Double.Parse(_rightSide);
                // Angles in [0, π/2) and from 3π/2 on keep x from 0 to xMax, angles in [π/2, 3π/2)
                // keep x from xMin to 0; for c = π/4 the line y = x is sampled from 0 to xMax.
                if ((theta >= 0) & (theta < Math.PI / 2))
                {
                    x1Eval = 0;
                    x2Eval = this.xMax;
                }
                else if ((theta >= Math.PI / 2) & (theta < Math.PI))
                {
                    x1Eval = this.xMin;
                    x2Eval = 0;
                }
                else if ((theta >= Math.PI) & (theta < 3 * Math.PI / 2))
                {
                    x1Eval = this.xMin;
                    x2Eval = 0;
                }
                else
                {
                    x1Eval = 0;
                    x2Eval = xMax;
                }
                GraphEvaluate ge = new GraphEvaluate("y=" + Convert.ToString(Math.Tan(Double.Parse(_rightSide))) + "x");
                for (double x = x1Eval; x <= x2Eval; x += .1)
                {
                    _points.Add(new GraphPoint(x, ge.evaluate(x)));
                }
                return;
            }

			// Each pass adds one 2π window sampled every 0.005, about 1257 points, then shifts to
			// the next window. The loop stops when r at the window's start and end agree to 4
			// decimals, when no point of the window lay strictly inside the view, or after 41
			// passes; r = 2cos θ stops after the first window.
			do
			{
				if (count > 0)
				{
					ini = ini + (2 * Math.PI);
					Full = Full + (2 * Math.PI);
				}
				go = false;
				for (double r = ini; r <= Full; r +=.005)
				{
                    rCoor = evaluate(r);
                    x1 = convertToX(rCoor, r);
                    y1 = convertToY(rCoor, r);
					if ((x1 > xMin) & (x1 < xMax) & (y1 > _yMin) & (y1 < _yMax))
					{
						go = true;
					}
					_points.Add(new GraphPoint(x1, y1));
				}
				count = count + 1;
			} while (!((Math.Round(evaluate(ini), 4) == Math.Round(evaluate(Full), 4)) | (go == false) | (count > 40)));
			// For curves with two r values per angle, a second sweep from 0 to 2π uses the other
			// root with getPlus false.
			if (hasMultipleYForX)
			{
				getPlus = false;
				for (double r = 0; r <= 2 * Math.PI; r +=.005)
				{
					rCoor = evaluate(r);
					_points.Add(new GraphPoint(convertToX(rCoor, r), convertToY(rCoor, r)));
				}
			}
		}

		/// <summary>
		/// Polar to Cartesian: x = r·cos θ, and convertToY gives r·sin θ.
		/// </summary>
		double convertToX(double r, double t)
		{
			return r * Math.Cos(t);
		}

		double convertToY(double r, double t)
		{
			return r * Math.Sin(t);
		}

        public float xMax
		{
			get
			{
				return _xMax;
			}
			set
			{
				_xMax = value;
			}
		}

        public float xMin
		{
			get
			{
				return _xMin;
			}
			set
			{
				_xMin = value;
			}
		}

        /// <summary>
        /// Returns the halved value stored by the defaultStepSize setter.
        /// </summary>
        public float nextXStep
		{
			get
			{
				return _defaultStepSize;
			}
		}

		/// <summary>
		/// Applies newSub's exponent and arc-function rewriting plus initial plus signs and radical
		/// removal; a changed result replaces _graphString and returns true. Setup is not rerun,
		/// and an empty string returns false with no change.
		/// </summary>
		public bool isNewGraphString(string newGraphString)
		{
			if (newGraphString != "")
			{
                string newGraphStringCopy = newGraphString.Replace("+f(+x)", "y");
                newGraphStringCopy = newGraphStringCopy.Replace("<E>", "<E>(").Replace("<e>", ")<e>");
                newGraphStringCopy = System.Text.RegularExpressions.Regex.Replace(newGraphStringCopy, @"sin\<E\>\(*-1\)*\<e\>", "arcsin");
                newGraphStringCopy = System.Text.RegularExpressions.Regex.Replace(newGraphStringCopy, @"cos\<E\>\(*-1\)*\<e\>", "arccos");
                newGraphStringCopy = System.Text.RegularExpressions.Regex.Replace(newGraphStringCopy, @"tan\<E\>\(*-1\)*\<e\>", "arctan");
                string newGraphString1 = removeRoots(Problem.addInitialPlusSigns(newGraphStringCopy, null));
                EquationStr ff = new EquationStr(newGraphString1);
				if (newGraphString1 != _graphString)
				{
					_graphString = newGraphString1;
					return true;
				}
				return false;
			}
			return false;
		}

        /// <summary>
        /// Function-notation input must reduce to an expression such as +f(+x)=x^2 with nothing on
        /// the left and no y; other function calls, &lt;O&gt; markers or commas reset state and
        /// leave checkValid false. A string that normalizes to the stored one or has no relation
        /// sign changes nothing; otherwise state is reset and setupGraphable runs directly, without
        /// newSub's polar and y-cube handling.
        /// </summary>
        public string graphString
		{
			get
			{
				return _graphString;
			}
			set
			{
				if (value.IndexOf("+f(+x)") >= 0)
				{
					FunctionStr tmpLeft = new FunctionStr(value.Replace("+f(+x)", ""));
					if ((tmpLeft.LeftSide.str != "") | (tmpLeft.hasVariable("y")))
					{
						_validGraph = false;
						reset();
						return;
					}
				}
				else if ((value.IndexOf("f(") >= 0) | (value.IndexOf("<O>") >= 0))
				{
					//the function can't be a multiple eqation system or be a function
					_validGraph = false;
					reset();
					return;
				}
				else if (value.IndexOf(",") >= 0)
				{
					//the function can't be a multiple eqation system or be a function
					_validGraph = false;
					reset();
					return;
				}

				string GString1 = value.Replace("+f(+x)", "y");
				string addPlus = removeRoots(Problem.addInitialPlusSigns(GString1, null));
				EquationStr equa = new EquationStr(addPlus);
				if (addPlus != _graphString & equa.Equal != "")
				{
					reset();
					_graphString = addPlus;
					setupGraphable(_graphString);
				}
			}
		}

        public bool getPlus
		{
			get
			{
				return _getPlus;
			}

			set
			{
				_getPlus = value;
			}
		}

        /// <summary>
        /// Settable by callers; createPointsPolar reads it to decide on the second sweep.
        /// </summary>
        public bool hasMultipleYForX
		{
			get
			{
				return _multx;
			}
			set
			{
				_multx = value;
			}

		}

        public bool checkValid
		{
			get
			{
				return _validGraph;
			}
		}

        /// <summary>
        /// Reflects only the most recent evaluate call, which clears it before computing.
        /// </summary>
        public bool nothingToGraph
		{
			get
			{
				return _nothingToGraph;
			}
		}

        public string inequality
		{
			get
			{
				return _inEqual;
			}
		}

        /// <summary>
        /// True once setupGraphable has stored a second real x solution.
        /// </summary>
        public bool altXEqual
		{
			get
			{
                if (_altXEqual != NullVariable)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

        /// <summary>
        /// True when the left side has no y coefficients or xy terms and neither side mentions y,
        /// as for x = 3 or, after polar renaming, a constant angle.
        /// </summary>
        bool isXeq()
        {
            if ((_leftA == 0) & (_leftB == 0) & (_leftC == 0) & (!_hasXyTerm) & (!_hasXy2Term) & (!new ExprStr(_rightSide).hasVariable("y")) & (!new ExprStr(_leftSide).hasVariable("y")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fixed-x test for callers; also excludes invalid, polar, x-in-terms-of-y and parametric
        /// cases.
        /// </summary>
        public bool isXEqual
		{
			get
			{
                return isXeq() && _validGraph && !_IsPolar && !isdy && paramEquations == "";
            }
		}

        /// <summary>
        /// A comma-separated pair with no =, &lt; or &gt; and the comma not first is a point, not
        /// an equation.
        /// </summary>
        public bool isPoint
		{
			get
			{
				if ((_graphString.IndexOf("=") < 0) & (_graphString.IndexOf("<") < 0) & (_graphString.IndexOf(">") < 0) & (_graphString.IndexOf(",") > 0))
				{
					return true;
				}
				return false;
			}
		}

        /// <summary>
        /// True for shapes createPoints samples itself: x in terms of y, polar, circle, ellipse, a
        /// hyperbola with both vertices at one height, sideways parabola, parametric input and the
        /// swapped y-cube case. createPoints also requires the relation to be "=".
        /// </summary>
        public bool hasPoints
		{
			get
			{
				if (isdy | isPolarCoor | isCircle | (isHyperbola & v2y == v1y) | isEllipse | _IsSpecialParab | paramEquations != "" | swapXY)
				{
					return true;
				}
				return false;
			}
		}

        /// <summary>
        /// Clears parse results before a new string is set up. _getPlus becomes false rather than
        /// its initial true, while _validGraph, _IsPolar, _isLine, _IsSpecialParab, paramEquations,
        /// the ranges and _intPoints keep their values.
        /// </summary>
        void reset()
        {
            
            _graphString = "";
            _getPlus = false;
            _leftSide = "";
            _multx = false;
            _rightSide = "";
            _inEqual = "";

            _negBOver2A = 0;
            _leftA = 0;
            _leftB = 0;
            _leftC = 0;
            leftVar = false;

            _isHyperbola = false;
            _isCircle = false;
            _isEllipse = false;
            _nothingToGraph = false;
            isdy = false;
            swapXY = false;
            _hasXyTerm = false;
            _hasXy2Term = false;
            _altYEqual = Convert.ToSingle(NullVariable);

            specialCases.Clear();
            v1x = 0;
            v2x = 0;
            v1y = 0;
            v2y = 0;
            _centerX = 0;
            _centerY = 0;

            // The alternate x value is reset to NullVariable, so altXEqual reports false after a
            // reset.
            _altXEqual = NullVariable;
            _majRadius = 0;
            _minRadius = 0;
            _points.Clear();
        }

        /// <summary>
        /// Each occurrence of the variable is wrapped in parentheses before the number goes in, so
        /// "3*x" at -2 becomes "3*(-2)". If the result contains an E after its first character, as
        /// with 1E-05, the substitution is redone in fixed 32-decimal format; then ÷ becomes /, and
        /// "(+" and "[+" become "(".
        /// </summary>
        public string FormatEvalString(string GetEvalString, double GetX)
        {
            GetEvalString = GetEvalString.Replace(_var, "(" + _var + ")");
            string tst = GetEvalString;
            GetEvalString = GetEvalString.Replace(_var, Convert.ToString(GetX));
            if (GetEvalString.IndexOf("E") > 0)
            {
                //we need to convert large/tiny doubles to normal notation.
                GetEvalString = tst.Replace(_var, String.Format("{0:0.00000000000000000000000000000000}", GetX));
            }

            GetEvalString = GetEvalString.Replace("÷", "/");
            GetEvalString = GetEvalString.Replace("(+", "(").Replace("[+", "(");
            return GetEvalString;
        }

        double evaluatePolar()
        {
            return 0;
        }

        public double evaluate(double x)
        {
            return evaluate(x, false);
        }

        /// <summary>
        /// Substitutes x into _rightSide, evaluates it and solves A·y² + B·y + C for that value.
        /// Inequalities in y², undefined or infinite values, a negative discriminant and evaluator
        /// errors all return 0 with nothingToGraph set.
        /// </summary>
        public double evaluate(double x, bool noRecursive)
        {
            double retVal = 0;

            string rightSide3 = FormatEvalString(_rightSide, x);
            
            _nothingToGraph = false;
            if (rightSide3.IndexOf("E") > 0)
            {
                rightSide3 = rightSide3.Replace(_var, String.Format("{0:0.00000000000000000000000000000000}", x));
            }

            // Coefficients are recomputed on every call from the helper evaluators, so a helper
            // worth 6 at x = 2 raises B by 6.
            _tmpLeftA = _leftA;
            _tmpLeftB = _leftB;

            if (_hasXy2Term)
            {
                _tmpLeftA = _leftA + xy2Term.evaluate(x);
            }
            if (_hasXyTerm)
            {
                _tmpLeftB = _leftB + xyTerm.evaluate(x);
            }

            try
            {
                // Two stored solutions of an equation in y alone: getPlus true returns the first
                // (_rightSide parsed as a number), otherwise the second, whatever x is. The x-only
                // case below works the same with _altXEqual.
                if (_altYEqual != Convert.ToSingle(NullVariable))
                {
                    if (_getPlus)
                    {
                        return Double.Parse(_rightSide);
                    }
                    return _altYEqual;
                }
                if (_altXEqual != NullVariable)
                {
                    if (_getPlus)
                    {
                        return Double.Parse(_rightSide);
                    }
                    else
                    {
                        return _altXEqual;
                    }
                }
                else if ((_leftA != 0) && (_inEqual != "="))
                {
                    _nothingToGraph = true;
                    return 0;
                }
                
                retVal = ExprEval.EvaluateExpression(rightSide3.ToLower());

                if (double.IsNaN(retVal) | double.IsNegativeInfinity(retVal) | double.IsPositiveInfinity(retVal))
                {
                    _nothingToGraph = true;
                    return 0;
                }
                else if ((_leftA != 0) & (!isdy))
                {
                    if (_inEqual != "=")
                    {
                        _nextXStep = _defaultStepSize;
                        _nothingToGraph = true;
                        return 0;
                    }
                    // Real roots exist when B² ≥ 4A(C − value). With A = 1, B = 0, C = 0 and value
                    // 4 the test is 0 ≥ −16, and getQuadraticVal returns 2 or −2 depending on
                    // getPlus.
                    if (Math.Pow(_tmpLeftB, 2) >= (4 * _leftA * (_leftC - retVal)))
                    {
                        return getQuadraticVal(retVal);
                    }
                    else
                    {
                        _nothingToGraph = true;
                        return 0;
                    }
                }
                else if (_tmpLeftB != 0)
                {                    
                    // Linear in y: the value is divided by B, so 2y = 6 gives 3. A negative B was
                    // already met by flipping the relation in setupGraphable.
                    retVal = retVal / _tmpLeftB;
                }
                else
                {
                    // With B = 0 the right side is evaluated again from the text without
                    // lower-casing and returned as the value.
                    retVal = ExprEval.EvaluateExpression(rightSide3);
                }
                if (double.IsNaN(retVal) | double.IsNegativeInfinity(retVal) | double.IsPositiveInfinity(retVal))
                {
                    _nothingToGraph = true;
                    return 0;
                }
                return retVal;
            }
            catch (System.Threading.ThreadAbortException tae)
            {
                throw tae;
            }
            catch (Exception e)
            {
                _nothingToGraph = true;
                _exception = e.ToString();
                return 0; 
            }
        }

		double findRoot(float leftX, float rightX)
		{			
			float tempLeftX = 0;
			float tempRightX = 0;

			double retVal = 0;

			float midPoint = 0;
			int maxLoops = 0;
			tempLeftX = leftX;
			tempRightX = rightX;

			if (evaluate(rightX, true) == Convert.ToDouble(null))
			{
				midPoint = leftX;
			}
			else
			{
				midPoint = rightX;
			}
			do
			{
                retVal = evaluate(midPoint, true);


				if (retVal != Convert.ToDouble(null))
				{
					tempRightX = midPoint;
				}
				else
				{
					tempLeftX = midPoint;
				}
				midPoint = (tempLeftX + tempRightX) / 2;
				maxLoops++;
            } while (!((Math.Abs(tempLeftX - tempRightX) < (_defaultStepSize / 5)) & !(retVal == Convert.ToDouble(null)) | (maxLoops > 50)));
            return retVal;
		}

		/// <summary>
		/// Turns brackets into parentheses, cleans the text and makes multiplication explicit
		/// around digits, the variable, y and parentheses: "2x(3)" becomes "2x*(3)" and then
		/// "2*x*(3)".
		/// </summary>
		string PreFormatEvalString(string GetEvalString)
		{
			string retVal = null;
            retVal = GetEvalString.Replace("[", "(").Replace("]", ")");
            retVal = ExprEval.CleanExpression(retVal);
            
            retVal = retVal.Replace("(+", "(");
            retVal = retVal.Replace(_var + "(", _var + "*(");
            retVal = retVal.Replace(")" + _var, ")*" + _var);
            retVal = retVal.Replace("y(", "y*(");
            retVal = retVal.Replace(")y", ")*y");
            for (int i = 0; i <= 9; i++)
            {
                retVal = retVal.Replace(i + "(", i + "*(");
                retVal = retVal.Replace(i + "y", i + "*y");
                retVal = retVal.Replace(i + _var, i + "*" + _var);
            }
			return retVal;
		}

		/// <summary>
		/// Quadratic formula in string form, −B/(2A) ± sqr(B² − 4A(C − value))/(2A), with B the
		/// effective coefficient. Every E in the built text, as in 1E-05 from Convert.ToString,
		/// becomes "*10^"; non-finite results give 0 without setting nothingToGraph.
		/// </summary>
		double getQuadraticVal(double cRight)
		{
            double retVal = 0;
            
            _negBOver2A = ExprEval.EvaluateExpression("(-1*(" + _tmpLeftB + "))/(2*(" + _leftA + "))");

			if (_getPlus)
			{
                retVal = ExprEval.EvaluateExpression((Convert.ToString(_negBOver2A) + "+(sqr((" + Convert.ToString(_tmpLeftB) + ")^2-4*(" + Convert.ToString(_leftA) + ")*(-1*(" + Convert.ToString(cRight) + ")+" + Convert.ToString(_leftC) + "))/(2*(" + Convert.ToString(_leftA) + ")))").Replace("E", "*10^"));
			}
			else
			{
                retVal = ExprEval.EvaluateExpression((Convert.ToString(_negBOver2A) + "-(sqr((" + Convert.ToString(_tmpLeftB) + ")^2-4*(" + Convert.ToString(_leftA) + ")*(-1*(" + Convert.ToString(cRight) + ")+" + Convert.ToString(_leftC) + "))/(2*(" + Convert.ToString(_leftA) + ")))").Replace("E", "*10^"));
			}
            if (Double.IsNaN(retVal) | Double.IsNegativeInfinity(retVal) | Double.IsPositiveInfinity(retVal))
            {
                return 0;
            }
			return retVal;  
		}

		/// <summary>
		/// Converts stored notation to evaluator text: drops @ and &amp;, rewrites radicals as
		/// powers, replaces ` with π, converts to input format, lower-cases S, C, T and L, and
		/// rebuilds each term as numerator or numerator/(denominator) before cleaning and making
		/// multiplication explicit.
		/// </summary>
		public string formatForEval(string ins)
		{
			string retVal = ins;
			retVal = retVal.Replace("@", "").Replace("&", "");
            retVal = removeRoots(retVal);
			
			retVal = retVal.Replace("`", "(" + Convert.ToString(Math.PI) + ")");
			retVal = changeToInputString(retVal);
            retVal = retVal.Replace("S", "s").Replace("C", "c").Replace("T", "t").Replace("L", "l");
            
            CompoundPolyStr polyValues = new CompoundPolyStr(retVal);
			
			retVal = "";
            foreach (CompoundExprStr part in polyValues.getExprAll())
            {
                retVal += part.numerator.str;
                if (part.IsFraction)
                {
                    retVal += "/(" + part.denominator.str + ")";                    
                }
            }
			retVal = ExprEval.CleanExpression(retVal);
			retVal = PreFormatEvalString(retVal);
			return retVal;
		}

        bool checkNotLinear(string str, string var)
        {
            return false;
        }

		/// <summary>
		/// Parses inTxt into the fields evaluate reads: it solves or rearranges toward y,
		/// classifies the curve by the powers of x and y on each side, converts the right side to
		/// evaluator text, reads A, B and C from the left side, and calls setupLine and setupConic.
		/// Failures other than a thread abort only mark the graph invalid.
		/// </summary>
		void setupGraphable(string inTxt) //does setup for adding x and y
		{
            string leftForm = "";
            PolyStr tmpEvalRight = null;
            string newRight = null;
            int round6 = 0;
            inTxt = Problem.addStar(inTxt);
			try
			{
                // The global rounding setting is saved here and restored at the end and before an
                // abort is rethrown, because setup sets it to 10 while the solver runs.
                round6 = Variables.GRoundVar;
				points.Clear();
				_validGraph = true;

                string tmpEvalLeft = inTxt;
                EquationStr eq = new EquationStr(tmpEvalLeft);
                // Logs on each side become natural logs; the equation is parsed again before the
                // left side is handled so the right-side change is kept.
                if (eq.hasLog)
                {
                    if (eq.RightSide.hasLog)
                    {
                        StepHolder sh1 = new LogPolyOper(eq.RightSide.str, probInfo).convertToLn();
                        if (sh1.last != "")
                        {
                            tmpEvalLeft = eq.LeftSide.str + eq.Equal + sh1.last;
                        }
                    }
                    eq = new EquationStr(tmpEvalLeft);
                    if (eq.LeftSide.hasLog)
                    {
                        StepHolder sh1 = new LogPolyOper(eq.LeftSide.str, probInfo).convertToLn();
                        if (sh1.last != "")
                        {
                            tmpEvalLeft = sh1.last + eq.Equal + eq.RightSide.str;
                        }
                    }
                }
                // Natural-log markup becomes ln, every e becomes (2.718…) with the broken "sec"
                // restored afterwards, and ` becomes (π).
                tmpEvalLeft = tmpEvalLeft.Replace("log" + ProbChr.OPENBASE + "e" + ProbChr.CLOSEBASE, "ln");
                tmpEvalLeft = tmpEvalLeft.Replace("e", "(" + Math.E + ")").Replace("s(" + Math.E + ")c", "sec");
                tmpEvalLeft = tmpEvalLeft.Replace("`", "(" + Math.PI + ")");
                
                Variables.GRoundVar = 10;
                StepHolder sh = new StepHolder();
                // A missing relation sign, or a second relation as in 1 < y < 3, marks the graph
                // invalid but setup continues.
                if (new EquationStr(tmpEvalLeft).Equal == "")
                {
                    _validGraph = false;
                }
                MultiIneqStr ss = new MultiIneqStr(tmpEvalLeft);
                if ((ss.Equal2 != "") | (ss.charCount("=") > 1))
                {
                    _validGraph = false;
                }
                bool isGrtLess = false;
                // isGrtLess ends true only when a value mentioning y comes before the first value
                // that mentions x without y.
                foreach (string part in specialCases.Keys)
                {
                    if (new ExprStr(Convert.ToString(specialCases[part])).hasVariable("y"))
                    {
                        isGrtLess = true;
                    }
                    else if (new ExprStr(Convert.ToString(specialCases[part])).hasVariable("x"))
                    {
                        isGrtLess = false; //unknown situation                        
                        break;
                    }
                }
                EquationStr eqq = new EquationStr(tmpEvalLeft);
                // An equation not yet solved for y is simplified, and a result that is empty or
                // holds a comma or backslash is replaced by the original text. Without y powers
                // and not already "+x=…", a non-conic equation is then solved for y; otherwise
                // terms are only moved between sides.
                if (!eqq.get_equationComplete("y"))
                {
                    sh = new EquationOperCore(tmpEvalLeft, new ProblemInfo(), "y", true, false, false, false, false, false).Simplify(true, true);
                    if ((sh.last != "") & (sh.last.IndexOf(",") < 0) & (sh.last.IndexOf("\\") < 0))
                    {
                        leftForm = sh.last;
                    }
                    else
                    {
                        leftForm = tmpEvalLeft;
                    }
                    checkNotLinear(leftForm, "y");
                    if ((leftForm.IndexOf("y^") < 0) & (!leftForm.StartsWith("+x=")))
                    {
                        ConicStr csd = new ConicStr(leftForm);
                        if (!csd.IsConic)
                        {
                            sh = new EquationOperCore(leftForm, new ProblemInfo(), "y").Solve();
                            if ((sh.last != "") & (sh.last.IndexOf(",") < 0) & (sh.last.IndexOf("\\") < 0))
                            {
                                leftForm = sh.last;
                            }
                            else
                            {
                                leftForm = tmpEvalLeft;
                            }
                        }
                    }
                    else
                    {
                        sh = new EquationOperCore(leftForm, new ProblemInfo(), "y", false, false, false, false, false, false).MoveSides();
                        if ((sh.last != "") & (sh.last.IndexOf(",") < 0) & (sh.last.IndexOf("\\") < 0))
                        {
                            leftForm = sh.last;
                        }
                        else
                        {
                            leftForm = tmpEvalLeft;
                        }
                    }
                }
                else
                {
                    leftForm = tmpEvalLeft;
                }
                
				// Radicals introduced by the solver are turned back into powers before the powers
				// are read.
				leftForm = removeRoots(leftForm);
                EquationStr ds = new EquationStr(leftForm);
                // xDeg is the x power on the right, yDeg the y power on the left, xDeg2 the y
                // power on the right and yDeg2 the x power on the left.
                float xDeg = float.Parse(new PolyStr(ds.RightSide.str).get_order("x"));
                float yDeg = float.Parse(new PolyStr(ds.LeftSide.str).get_order("y"));
                float xDeg2 = float.Parse(new PolyStr(ds.RightSide.str).get_order("y"));
                float yDeg2 = float.Parse(new PolyStr(ds.LeftSide.str).get_order("x"));
                // An even nonzero y power, as in y² = x, means two y values per x.
                if (((yDeg % 2) == 0) & (yDeg != 0))
                {
                    _multx = true;
                }
                int countVars = ds.VarListNoConstantsA().Count;
                // First match wins: y² or higher on the left with linear x on the right (y² = x),
                // linear x on the left with y on the right, or a special-case y condition with
                // linear x, are drawn as x in terms of y; squares of both on the left give a
                // circle; inequalities with squares, and cubic y mixed with x, are not graphable.
                if ((yDeg >= 2) & (xDeg == 1))
                {
                    isdy = true;
                }
                else if ((yDeg2 == 1) & (xDeg2 >= 1) & (xDeg2 != 1000))
                {
                    isdy = true;
                }
                else if ((yDeg2 == 2) & (yDeg == 2))
                {
                    _isCircle = true;
                }
                else if (isGrtLess & xDeg == 1)
                {
                    isdy = true;
                }
                else if ((ds.Equal != "=") & (yDeg2 != 1000) & (xDeg != 1000) & ((yDeg >= 2)|(countVars == 1 & (yDeg2 >= 2|xDeg >= 2))))
                { //x^2<x+2 is too complecated
                    _validGraph = false;
                }
                else if ((yDeg > 2) & (countVars > 1))
                { //can't have y^3  and x or y mixed ineq
                    _validGraph = false;
                }
				// The right side becomes evaluator text: front plus removed, special cases and
				// letter codes expanded, π inserted, S, C, T and L lower-cased, and each term
				// rebuilt as numerator over a parenthesized denominator.
				newRight = ds.RightSide.replaceFrontPlus();
                newRight = replaceSpecialCases(newRight);              
                newRight = newRight.Replace("`", "(" + Math.PI + ")");
                newRight = newRight.Replace("S", "s").Replace("C", "c").Replace("T", "t").Replace("L", "l");
                
                CompoundPolyStr ipoly = new CompoundPolyStr(newRight);
                newRight = "";
                foreach (CompoundExprStr ps in ipoly.getExprAll())
                {
                    // A term whose denominator is itself a fraction keeps its sign and is written
                    // as (numerator/denominator's numerator)/(denominator's denominator).
                    if (ps.isMultiLevel && ps.isMiddleDivision())
                    {
                        CompoundExprStr up = new CompoundExprStr(ps.denominator.str);
                        newRight = newRight + ps.numerator.oper + "(" + ps.numerator.removeFrontOper() + "/" + up.numerator.str + ")/(" + up.denominator.str + ")";
                    }
                    else if (ps.isMultiLevel)
                    {
                        newRight = newRight + ps.str;
                    }
                    else
                    {
                        newRight = newRight + ps.numerator.str;
                        if (ps.IsFraction)
                        {
                            newRight = newRight + "/(" + ps.denominator.str + ")";

                        }
                    }
                }
                
                newRight = changeToInputString(newRight);
                newRight = ExprEval.CleanExpression(newRight);
                newRight = PreFormatEvalString(newRight);
				_rightSide = newRight;
				// The left side is kept as a polynomial for reading A, B and C; terms mixing x and
				// y become helper evaluators.
				tmpEvalRight = new PolyStr(ds.LeftSide.str);
				_leftSide = tmpEvalRight.str;
                leftVar = tmpEvalRight.hasVariable("x");
                if (tmpEvalRight.hasVariable("x"))
                {
                    foreach (ExprStr ist in tmpEvalRight.getExprAll())
                    {
                        if (ist.hasVariable("x"))
                        {
                            // A term with y to the first power feeds B and one with y² feeds A;
                            // each helper is built from getExprExceptVar("y") of the term with var
                            // "x".
                            if (float.Parse(ist.numerator.getPower("y").str) == 1)
                            {
                                _hasXyTerm = true;
                                xyTerm = new GraphEvaluate(("y=" + ist.getExprExceptVar("y")), "x");
                            }
                            else if (float.Parse(ist.numerator.getPower("y").str) == 2)
                            {
                                _hasXy2Term = true;
                                xy2Term = new GraphEvaluate(("y=" + ist.getExprExceptVar("y")), "x");
                            }
                        }
                    }
                }
				// Fractional coefficients become decimals: y/2 becomes +0.5y, and a variable
				// denominator is kept as "/vars".
				if (tmpEvalRight.hasFraction)
				{
					double isd = 0;
					_leftSide = "";
					foreach (ExprStr expr in tmpEvalRight.getExprAll())
					{
						isd = expr.numerator.valu.ToDouble() / expr.denominator.valu.ToDouble();
						if (expr.denominator.hasVariable())
						{
							_leftSide = _leftSide + (new ExprStr(Convert.ToString(isd))).addplus() + "/" + expr.denominator.vars;
						}
						else
						{
							_leftSide = _leftSide + (new ExprStr(Convert.ToString(isd))).addplus() + expr.numerator.vars;
						}
					}
					tmpEvalRight = new PolyStr(_leftSide);
				}
				if ((_leftA != 0) & (_inEqual != "="))
				{
					_validGraph = false;
					//Cannot graph convex/concave parabola
				}
				// For y² on the left, A comes from the first term when there is one term or it is
				// the square, else from the second of two terms; get_b and get_c give B and C only
				// when the second term has y and the first has no x. Terms are read by position.
				if (Double.Parse(tmpEvalRight.get_order("y")) == 2)
				{
					if ((tmpEvalRight.numberOfTerms == 1) | (tmpEvalRight.getExpr(0).numerator.getPower("y").isSquared()))
					{
						_leftA = tmpEvalRight.getExpr(0).numerator.valu.ToDouble() / tmpEvalRight.getExpr(0).denominator.valu.ToDouble();
					}
					else if (tmpEvalRight.numberOfTerms == 2)
					{
						_leftA = tmpEvalRight.getExpr(1).numerator.valu.ToDouble() / tmpEvalRight.getExpr(1).denominator.valu.ToDouble();
					}
					if (tmpEvalRight.getExpr(1).hasVariable("y") & !(tmpEvalRight.getExpr(0).hasVariable("x")))
					{
						_leftB = Double.Parse(tmpEvalRight.get_b("y"));
						_leftC = Double.Parse(tmpEvalRight.get_c("y"));
					}
					else
					{
						_leftB = 0;
						_leftC = Double.Parse(tmpEvalRight.get_c("y"));
					}
				}
				else
				{
					// Linear case: B is the coefficient of a leading pure y term and C the
					// constant; otherwise both are 0.
					_leftA = 0;
					if (tmpEvalRight.getExpr(0).hasVariable("y") & !(tmpEvalRight.getExpr(0).hasVariable("x")))
					{
						_leftB = tmpEvalRight.getExpr(0).numerator.valu.ToDouble() / tmpEvalRight.getExpr(0).denominator.valu.ToDouble();
						_leftC = Double.Parse(tmpEvalRight.get_c("y"));
					}
					else
					{
						_leftB = 0;
						_leftC = 0;
					}
				}
				// Lines are only detected with no y² and no exponents on either side.
				if ((_leftA == 0) & (!ds.RightSide.hasExponent() & !ds.LeftSide.hasExponent()))
				{
					setupLine();
				}
				setupConic(ds.RightSide.str);
                // Dividing by a negative B reverses the relation: −2y < 4 is stored as ">" and
                // evaluate returns 4/−2 = −2.
                if (_leftB < 0)
                {
                    _inEqual = ds.FlipEqual();
                }
                else
                {
                    _inEqual = ds.Equal;
                }
				// The swapped y-cube case is sampled right away.
				if (hasPoints & swapXY)
				{
					createPoints();
				}
				else if (isdy)
				{
                    StepHolder sh2 = new EquationOperCore(ds.str, new ProblemInfo(), "x").Solve();
					if (sh2.last != "")
					{
						_rightSide = formatItForEvaluate((new EquationStr(sh2.last)).RightSide.replaceFrontPlus());
                        _leftSide = formatItForEvaluate((new EquationStr(sh2.last)).LeftSide.replaceFrontPlus());
						_leftB = 1;
						_leftA = 0;
						_leftC = 0;
					}
				}
                else if (!ds.hasVariable("y"))
                {
                    StepHolder sh2 = new EquationOperCore(ds.str, new ProblemInfo(), "x", false, false, false, false, false, false){IsGraphAlready = true}.Solve();
                    if (sh2.last != "")
                    {
                        _rightSide = formatItForEvaluate((new EquationStr(sh2.last)).RightSide.replaceFrontPlus());
                        if (sh2.last.IndexOf(",") >= 0)
                        {
                            int c = 0;
                            foreach (string smt in (new EquationStr(sh2.last)).RightSide.replaceFrontPlus().Split(Convert.ToChar(",")))
                            {
                                string smtf = formatItForEvaluate(smt).Replace("S", "s").Replace("C", "c").Replace("T", "t").Replace("L", "l");
                                if (smtf.IndexOf("i") < 0)
                                {
                                    if (c == 0)
                                    {
                                        _rightSide = Convert.ToString(ExprEval.EvaluateExpression(formatItForEvaluate(smtf)));
                                    }
                                    else
                                    {
                                        _altXEqual = Convert.ToSingle(ExprEval.EvaluateExpression(formatItForEvaluate(smtf)));
                                    }
                                    c++;
                                }
                            }
                            if (c == 0)
                            {
                                _validGraph = false;
                            }
                            else
                            {
                                _multx = true;
                            }
                        }
                    }
                }
                else if (ds.VarListNoConstantsA().Count == 1)
                {
                    StepHolder sh2 = new StepHolder();
                    if (ds.RightSide.hasVariable())
                    {
                        sh2 = new EquationOperCore(ds.str, new ProblemInfo(), "y").Solve();
                    }
                    if (sh2.last != "")
                    {
                        _rightSide = formatItForEvaluate((new EquationStr(sh2.last)).RightSide.replaceFrontPlus());
                        if (sh2.last.IndexOf(",") >= 0)
                        {
                            int c = 0;
                            foreach (string smt in (new EquationStr(sh2.last)).RightSide.replaceFrontPlus().Split(Convert.ToChar(",")))
                            {
                                string smtf = smt;
                                smtf = formatItForEvaluate(smtf).Replace("S", "s").Replace("C", "c").Replace("T", "t").Replace("L", "l");
                                if (smtf.IndexOf("i") < 0)
                                {
                                    if (c == 0)
                                    {
                                        _rightSide = Convert.ToString(ExprEval.EvaluateExpression(smtf));
                                    }
                                    else
                                    {
                                        _altYEqual=Convert.ToSingle(ExprEval.EvaluateExpression(smtf));
                                    }
                                    c++;
                                }
                            }
                            _multx = true;
                            if (c == 0)
                            {
                                _validGraph = false;
                            }
                            else
                            {
                                _multx = true;
                            }
                        }
                    }
                }
			}
            catch (System.Threading.ThreadAbortException tae)
            {
                Variables.GRoundVar = round6;
                throw tae;
            }
			catch
			{
				_validGraph = false;
			}
            Variables.GRoundVar = round6;
		}

        /// <summary>
        /// Same conversion as the right side in setupGraphable without rebuilding fractions:
        /// radicals to powers, input format, special cases, lower-cased function letters, cleaning
        /// and explicit multiplication.
        /// </summary>
        string formatItForEvaluate(string ins)
        {
            string retVal = null; ;
            EquationStr leftSideFrac = new EquationStr(ins);

            retVal = changeToInputString(removeRoots(ins));
            retVal = replaceSpecialCases(retVal);
            retVal = retVal.Replace("S", "s").Replace("C", "c").Replace("T", "t").Replace("L", "l");
            retVal = ExprEval.CleanExpression(retVal);
            retVal = PreFormatEvalString(retVal);

            return retVal;
        }

        /// <summary>
        /// Reads the conic from the left side's y coefficients and the right side's x terms,
        /// normalizes signs and completes the square. Compound right sides, xy terms and variable
        /// exponents are skipped.
        /// </summary>
        void setupConic(string intxt)
        {
            PolyStr ddd = new PolyStr(intxt);
            double ca = 0;
            double cc = 0;
            double cb = 0;
            double ce = 0;
            double cf = 0;
            if (ddd.IsCompound | _hasXyTerm | _hasXy2Term | ddd.hasVarInExp())
            {
                return;
            }
            cc = _leftA;
            ce = _leftB;
            cf = _leftC;
            // Right-side terms are read by position: x², then x, then a constant subtracted from
            // cf; when x is only linear the same order starts at x.
            if (Double.Parse(ddd.get_order("x")) == 2)
            {
                ca = ddd.getExpr(0).numerator.valu.ToDouble() / ddd.getExpr(0).denominator.valu.ToDouble();
                if (ddd.getExpr(1).hasVariable("x"))
                {
                    cb = ddd.getExpr(1).numerator.valu.ToDouble() / ddd.getExpr(1).denominator.valu.ToDouble();
                    if (ddd.numberOfTerms > 2)
                    {
                        cf = cf - (ddd.getExpr(2).numerator.valu.ToDouble() / ddd.getExpr(2).denominator.valu.ToDouble());
                    }
                }
                else
                {
                    cb = 0;
                    cf = cf - Double.Parse(ddd.get_c("x"));
                }
            }
            else
            {
                ca = 0;
                if (ddd.getExpr(0).hasVariable("x"))
                {
                    cb = ddd.getExpr(0).numerator.valu.ToDouble() / ddd.getExpr(0).denominator.valu.ToDouble();
                    if (ddd.numberOfTerms > 1)
                    {
                        cf = cf - (ddd.getExpr(1).numerator.valu.ToDouble() / ddd.getExpr(1).denominator.valu.ToDouble());
                    }
                }
                else
                {
                    cb = 0;
                }
            }
            // Moving the x terms left gives ca·x² + cb·x + cc·y² + ce·y + cf = 0. All signs are
            // flipped when cf is positive, and again when both squared coefficients are negative.
            ca = -1 * ca;
            cb = -1 * cb;
            if (cf > 0)
            {
                ca = -1 * ca;
                cb = -1 * cb;
                ce = -1 * ce;
                cc = -1 * cc;
                cf = -1 * cf;
            }
            if ((ca < 0) & (cc < 0))
            {
                ca = -1 * ca;
                cb = -1 * cb;
                ce = -1 * ce;
                cc = -1 * cc;
                cf = -1 * cf;
            }
            // Completing the square gives ca(x + cb/2ca)² + cc(y + ce/2cc)² = ccd. For x² + y² −
            // 25 = 0, ccd = 25 and the result is a circle of radius 5 at the origin; a negative
            // ccd is clamped to 0.
            double ccd = -cf + (Math.Pow(cb, 2) / (4 * ca)) + (Math.Pow(ce, 2) / (4 * cc));
            if (ccd < 0)
            {
                ccd = 0;
            }
            if ((ca * cc) != 0)
            {
                // Only cc < 0 with ca > 0 counts as a hyperbola, with vertices at x = −cb/(2ca) ±
                // √(ccd/ca) on y = −ce/(2cc); ca < 0 with cc > 0 fits neither branch and sets
                // nothing.
                if ((cc < 0) & !(ca < 0) & (ca * cc != 0))
                {
                    _isHyperbola = true;
                    v1x = (-(cb / (2 * ca))) + Math.Pow(ccd / ca, .5);
                    v1y = (-(ce / (2 * cc)));
                    v2x = (-(cb / (2 * ca))) - Math.Pow(ccd / ca, .5);
                    v2y = (-(ce / (2 * cc)));
                    _multx = true;
                    return;
                }
                else if (!((ca > 0) ^ (cc > 0)))
                {
                    _centerX = (-(cb / (2 * ca)));
                    _centerY = (-(ce / (2 * cc)));
                    // Equal coefficients give a circle of radius √(ccd/ca); otherwise an ellipse
                    // with radius √(ccd/ca) along x and √(ccd/cc) along y, both centred at
                    // (−cb/2ca, −ce/2cc).
                    if (ca == cc)
                    {
                        _isCircle = true;
                        _majRadius = Math.Pow(ccd / ca, .5);
                    }
                    else
                    {
                        _isEllipse = true;
                        _majRadius = Math.Pow(ccd / ca, .5);
                        _minRadius = Math.Pow(ccd / cc, .5);
                    }
                    _multx = true;
                    return;
                }
            }
            else if (cc != 0 & ca == 0 & cb != 0)
            {
                _IsSpecialParab = true;
                v2y = (-(ce / (2 * cc)));
                v2x = -1 * ((((cc * Math.Pow(v2y, 2))) + (ce * v2y) + (cf)) / cb);
            }
        }

		string changeToInputString(string ins)
		{
			return Example.changeToInputFormat(ins);
		}

		/// <summary>
		/// Expands the special-case table and single-letter function codes into names, then turns
		/// pairs of | into "abs(" and ")", so "|x|" becomes "abs(x)". Order matters: h becomes sqr
		/// before z, a and g produce names ending in h, and f and g come after a, so their a is not
		/// rewritten.
		/// </summary>
		string replaceSpecialCases(string ins)
		{
			string prev = "";
			string onevale = "";
			bool first = false;
			string ss = "";

			prev = ins;
            foreach (string dkey in specialCases.Keys)
            {
                prev = prev.Replace(dkey, Convert.ToString(specialCases[dkey]));
            }
			prev = prev.Replace("h", "sqr");

			prev = prev.Replace("b", "sin");
			prev = prev.Replace("z", "sinh");
			prev = prev.Replace("d", "cos");
			prev = prev.Replace("a", "cosh");
			prev = prev.Replace("f", "tan");
			prev = prev.Replace("g", "tanh");

			prev = prev.Replace("j", "log");
			prev = prev.Replace("k", "logtn");
			prev = prev.Replace("v", "cot");
			prev = prev.Replace("m", "csc");
			prev = prev.Replace("w", "cot");
			prev = prev.Replace("A", "asi");
			prev = prev.Replace("B", "aco");
			prev = prev.Replace("C", "ata");
			for (int c = 0; c <= prev.Length - 1; c++)
			{
				onevale = Convert.ToString(prev[c]);
				if (onevale == "|")
				{
					if (first)
					{
						ss = ss + ")";
					}
					else
					{
						ss = ss + "abs(";
					}
					if (first)
					{
						first = false;
					}
					else
					{
						first = true;
					}
				}
				else
				{
					ss = ss + onevale;
				}
			}
			return ss;
		}

        /// <summary>
        /// Character code of a one-character string; Convert.ToChar throws for any other length.
        /// </summary>
        int cci(string st)
        {
            return Convert.ToInt32(Convert.ToChar(st));
        }

        /// <summary>
        /// Each span between two ~ characters is parsed as a radical and written as
        /// "(radicand)^(1/index)^"; an unclosed span runs to the end. When the right side's
        /// radicand itself holds a radical, the whole right side is instead converted to exponents
        /// and the left side kept.
        /// </summary>
        string removeRoots(string ins)
        {
            string tmpOneValue = "";
            string tmpValString = "";
            string retVal2 = ins;
            System.Text.StringBuilder retVal = new System.Text.StringBuilder();
            int nextPlace = 0;
            if (retVal2.Contains("~") && new RadicalExprStr(new EquationStr(retVal2).RightSide.str).insideRadical().hasRadical)
            {
                /* This is a higher radical and should only be evaluated when calling the convert to exponents routine. */
                EquationStr eqs = new EquationStr(retVal2);
                return eqs.LeftSide.str + "=" + new PolyOper(eqs.RightSide.str, probInfo).convertToExp().last;               
            }
            
            for (int ii = 0; ii <= ins.Length - 1; ii++)
            {
                tmpOneValue = System.Convert.ToString(ins[ii]);
                if (tmpOneValue == "~")
                {
                    nextPlace = ii + 1;
                    tmpValString = "";
                    do
                    {
                        tmpValString = tmpValString + tmpOneValue;
                        tmpOneValue = System.Convert.ToString(ins[nextPlace]);
                        nextPlace = nextPlace + 1;

                    } while (!((tmpOneValue == "~") | (nextPlace == ins.Length)));

                    tmpValString = tmpValString + tmpOneValue;
                    RadicalExprStr sg = new RadicalExprStr(tmpValString);
                    retVal.Append("(" + sg.insideRadicalParen + ")^(1/" + sg.index + ")^");
                    // The scan resumes after the closing ~.
                    ii = nextPlace - 1;
                }
                else
                {
                    retVal.Append(tmpOneValue);
                }
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Stores all four bounds before sampling; the y bounds are set only here and are used by
        /// x-in-terms-of-y, polar and parametric sampling.
        /// </summary>
        public void createPoints(float xMin, float xMax, float yMin, float yMax)
        {
            _xMin = xMin;
            _xMax = xMax;
            _yMin = yMin;
            _yMax = yMax;
            createPoints();
        }

		/// <summary>
		/// Rebuilds points and integerPoints for shapes that need them; lines and plain curves y =
		/// f(x) are left for callers to sample through evaluate, and inequalities get no points
		/// here.
		/// </summary>
		public void createPoints()
        {
            var xVal = 0d;
            var yVal = 0d;

            if (paramEquations != "")
            {
                _validGraph = true;
                doParametric();
                return;
            }

            if (hasPoints & _inEqual == "=")
            {
                _points.Clear();
                _intPoints.Clear();

                if (isPolarCoor)
                {
                    createPointsPolar();
                    return;
                }

                if (isdy)
                {
                    // The y range is split into 1000 steps, 0.02 each for −10 to 10. Letters are
                    // swapped so the solved right side, written in y, receives the y value through
                    // the x substitution.
                    float stepll = Math.Abs(_yMin - _yMax) / 1000;
                    _rightSide = _rightSide.Replace("y", "x");
                    _leftSide = _leftSide.Replace("x", "y");
                    yVal = _yMin;                    
                    for(; yVal<=(_yMax-stepll/2);yVal+=stepll)
                    {
                        var temp = evaluate(yVal, true);
                        points.Add(new GraphPoint(temp, yVal));
                    }
                    // Integer y values get their own points, skipped where nothing could be
                    // evaluated.
                    for (int yValHack = Convert.ToInt32(_yMin); yValHack <= Convert.ToInt32(_yMax); yValHack += 1)
                    {
                        var temp = evaluate(yValHack, true);
                        if (!nothingToGraph)
                        {
                            _intPoints.Add(new GraphPoint(temp, yValHack));
                        }
                    }
                }
                else if (isCircle)
                {
                    // About 629 angles from 0 to 2π at a step of 0.01 trace the circle.
                    for (float ij = 0; ij <= Convert.ToSingle(Math.PI*2); ij += Convert.ToSingle(.01))
                    {
                        xVal = majorRadius * Math.Cos(ij) + centerX;
                        yVal = majorRadius * Math.Sin(ij) + centerY;
                        points.Add(new GraphPoint(xVal, yVal));
                    }
                }
                else if (isEllipse)
                {
                    for (float ij = 0; ij <= Convert.ToSingle(Math.PI*2); ij += Convert.ToSingle(.01))
                    {
                        // Polar radius of an ellipse about its centre: r = 1/√(cos²θ/a² +
                        // sin²θ/b²), with a and b the major and minor radii.
                        double radius = Math.Sqrt(1 / ( Math.Pow(Math.Cos(ij), 2) / Math.Pow(majorRadius,2) + Math.Pow(Math.Sin(ij), 2) / Math.Pow(minorRadius, 2)));
                        xVal = radius * Math.Cos(ij) + centerX;
                        yVal = radius * Math.Sin(ij) + centerY;                        
                        points.Add(new GraphPoint(xVal, yVal));
                    } 
                }
                else if (isHyperbola)
                {
                    // Each branch is drawn out and back: the left one from xMin to its vertex with
                    // the minus root and back with the plus root, then the right one from xMax
                    // down and back up, so each branch forms one path. The step is a thousandth of
                    // the x range.
                    double ax1 = 0;
                    double ax2 = 0;
                    if (vertexOneX < vertexTwoX)
                    {
                        ax1 = vertexOneX;
                        ax2 = vertexTwoX;
                    }
                    else
                    {
                        ax1 = vertexTwoX;
                        ax2 = vertexOneX;
                    }
                    float stepll = Math.Abs(xMin - xMax) / 1000;
                    getPlus = false;
                    for (xVal=_xMin; xVal <= ax1 - (stepll / 2); xVal += stepll)
                    {
                        points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                    }
                    getPlus = true;
                    for (xVal = ax1 - (stepll / 2); xVal >= _xMin; xVal += -stepll)
                    {
                        points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                    }
                    if (points.Count > 0)
                    {
                        // The last point of the left branch is added twice before the right branch
                        // starts.
                        points.Add(points[points.Count - 1]);
                    }
                    getPlus = false;
                    for (xVal = xMax; xVal >= ax2 + (stepll / 2); xVal += -stepll)
                    {
                        points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                    }
                    getPlus = true;
                    for (xVal = ax2 + (stepll / 2); xVal <= _xMax; xVal += stepll)
                    {
                        points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                    }
                }
                else if (_IsSpecialParab)
                {
                    getPlus = false;
                    float stepll = Math.Abs(xMin - xMax) / 1000;
                    // A positive y² coefficient draws the branches left of the vertex; otherwise
                    // both roots are sampled from the vertex to xMax.
                    if (_leftA > 0)
                    {
                        for (xVal = _xMin; xVal <= v2x - stepll / 2; xVal += stepll)
                        {
                            points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                        }
                        getPlus = true;
                        for (xVal = v2x - stepll / 2; xVal >= _xMin; xVal += -stepll)
                        {
                            points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                        }
                    }
                    else
                    {
                        getPlus = true;
                        for (xVal = v2x; xVal <= _xMax; xVal += stepll)
                        {
                            points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                        }
                        getPlus = false;
                        for (xVal = v2x; xVal <= _xMax; xVal += stepll)
                        {
                            points.Add(new GraphPoint(xVal, evaluate(xVal, true)));
                        }
                    }
                    getPlus = false;
                }
                else if (swapXY)
                {
                    // After the swap the loop value is the original y and evaluate returns the
                    // original x, so points are stored as (result, loop value).
                    float stepll = Math.Abs(xMin - xMax) / 1000;
                    for (xVal = _xMin; xVal <= _xMax; xVal += stepll)
                    {
                        points.Add(new GraphPoint(evaluate(xVal, true), xVal));
                    }
                }
                // Integer x values are sampled with the current root, getPlus is flipped, and they
                // are sampled again for the other root; the flip below restores it, so here
                // getPlus ends as before, while for isdy only that one flip runs. Convert.ToInt32
                // rounds halves to even, so bounds −10.5 and 10.5 give −10 to 10.
                if (!isdy)
                {
                    for (int i = Convert.ToInt32(xMin); i <= Convert.ToInt32(xMax); i += 1)
                    {
                        xVal = evaluate(i);
                        if (!nothingToGraph)
                        {
                            _intPoints.Add(new GraphPoint(i, xVal));
                        }
                    }
                    if (getPlus)
                    {
                        getPlus = false;
                    }
                    else
                    {
                        getPlus = true;
                    }
                    for (int i = Convert.ToInt32(xMin); i <= Convert.ToInt32(xMax); i += 1)
                    {
                        xVal = evaluate(i);
                        if (!nothingToGraph)
                        {
                            _intPoints.Add(new GraphPoint(i, xVal));
                        }
                    }
                }
                if (getPlus)
                {
                    getPlus = false;
                }
                else
                {
                    getPlus = true;
                }
                _validGraph = true;
            }     
        }

        /// <summary>
        /// Returns the list itself, so callers see later changes and createPoints clears it in
        /// place.
        /// </summary>
        public ArrayList points
        {
            get
            {
                return _points;
            }
        }

        /// <summary>
        /// Returns the integer-point list itself; only createPoints clears it.
        /// </summary>
        public ArrayList integerPoints
        {
            get
            {
                return _intPoints;
            }
        }
	}

}
