/*
 * Models a triangle in a geometry proof drawing. A three-letter string gives three segment ids
 * through DrawingData, and init then takes the SegmentStr sides, either from the linked DrawingStr
 * or passed in directly, to derive the distinct points, three angle keys and the tagged name; init
 * must run before side, point or angle reads. Congruence and similarity are stored as maps from
 * the other triangle's name to a proof step id. Right, isosceles, equilateral and median facts
 * each keep their own step id, and the Given setters first create that step through
 * DrawingData.addProofStep. SpecialStrBase, in the same file, takes apart a compound expression
 * holding a trig or log factor to report its function name, its power and its argument.
 */
using System;
using System.Collections;
using Solver.Equations;
namespace Solver
{
    class TriStr
    {
        /// <summary>
        /// Holds the three SegmentStr sides in the order init received them; get_sides indexes this
        /// list from 0 to 2.
        /// </summary>
        readonly ArrayList _segs = new ArrayList();
        readonly ArrayList _points = new ArrayList();
        /// <summary>
        /// Holds "&lt;ANGLE&gt;" key strings, not AngleStr objects; the angles property resolves
        /// them on each read.
        /// </summary>
        readonly ArrayList _angles = new ArrayList();
        /// <summary>
        /// Maps another triangle's name to the proof step id that set the similarity; checkSimilar,
        /// similar and getSimilarStep read it.
        /// </summary>
        public Hashtable _sim = new Hashtable();
        /// <summary>
        /// Maps another triangle's name to the proof step id that set the congruence.
        /// </summary>
        readonly Hashtable _con = new Hashtable();
        string _str;
        public string name;
        /// <summary>
        /// Segment ids found from the constructor string; only the no-argument init() reads them.
        /// </summary>
        readonly int s1id, s2id, s3id;
        //other properties
        public DrawingStr topLevel; //maintains a link to the drawing object the triangle belongs to.
        public DrawingData gd;
        public int _isoSeg1;
        public int _isoSeg2;
        /// <summary>
        /// -1 means no right-angle step; isRightTriangle tests for a positive value, so a step id
        /// of 0 also reads as not right.
        /// </summary>
        int rightTriStep = -1;
        private int _equilateralstep = 0;
        private bool _equilateral = false;
        readonly ArrayList mesEquations = new ArrayList();
        public ArrayList equations()
        {
            return mesEquations;
        }
        /// <summary>
        /// Adds the equation only if no stored one is equivalent under EquationStr.IsEquivalentTo,
        /// so the first step id seen for an equation is kept and later equivalent ones are dropped;
        /// the loop does not stop at the first match.
        /// </summary>
        public void addEquation(string equation, int stepId)
        {
            bool hsEquation = false;
            EquationStr nEqu = new EquationStr(equation);
            foreach (object tempObj in mesEquations)
            {
                EquationStr tempEqu = new EquationStr(((MeasureEquation)tempObj).equation);
                if (tempEqu.IsEquivalentTo(nEqu))
                {
                    hsEquation = true;
                }
            }
            if (!hsEquation)
            {
                mesEquations.Add(new MeasureEquation(equation, stepId));
            }
        }
        /// <summary>
        /// Expects ins to hold at least three single-character point labels: the sides are the
        /// pairs at positions 0-1, 1-2 and 0-2, so "ABC" looks up "AB", "BC" and "AC".
        /// </summary>
        public TriStr(string ins, ref DrawingData gData, ref DrawingStr topDraw)
        {
            s1id = gData.getSegmentId(Convert.ToString(ins[0]) + ins[1]);
            s2id = gData.getSegmentId(Convert.ToString(ins[1]) + ins[2]);
            s3id = gData.getSegmentId(Convert.ToString(ins[0]) + ins[2]);
            this._str = ins;
            this.name = ins;
            this.gd = gData;
            // Keeps a link to the caller's drawing, so init() can look up the sides.
            this.topLevel = topDraw;
        }
        /// <summary>
        /// Same lookups as the other constructor but leaves topLevel unset, so this form needs the
        /// three-argument init rather than init().
        /// </summary>
        public TriStr(string ins, ref DrawingData gData)
        {
            this._str = ins;
            this.name = ins;
            this.s1id = gData.getSegmentId(Convert.ToString(ins[0]) + ins[1]);
            this.s2id = gData.getSegmentId(Convert.ToString(ins[1]) + ins[2]);
            this.s3id = gData.getSegmentId(Convert.ToString(ins[0]) + ins[2]);
            this.gd = gData;
        }
        public void init()
        {
            this.init(this.topLevel.get_segment(s1id), this.topLevel.get_segment(s2id), this.topLevel.get_segment(s3id));
        }
        /// <summary>
        /// Appends to _segs and _angles, so it is meant to run once per triangle; a second call
        /// adds more entries after the first three.
        /// </summary>
        public void init(SegmentStr seg1, SegmentStr seg2, SegmentStr seg3)
        {
            Hashtable _pt = new Hashtable();
            this._segs.Add(seg1);
            this._segs.Add(seg2);
            this._segs.Add(seg3);
            _pt[seg1.endPoint1] = true;
            _pt[seg1.endPoint2] = true;
            // The name is rebuilt from the distinct point letters collected below, so triName
            // after init can differ in letter order from the constructor string.
            this.name = "";
            // Endpoints are read as single characters; with sides (A,B), (B,C), (A,C) this gives
            // "BACBAC", which yields points B, A, C and the name "<TRIANGLE>BAC".
            string ns = seg1.endPoint2 + seg1.endPoint1 + seg2.endPoint2 + seg2.endPoint1 + seg3.endPoint1 + seg3.endPoint2;
            int numPts = 0;
            bool exist = false;
            // Keeps each character's first occurrence, in order of appearance.
            foreach (char thech in ns)
            {
                String tes = Convert.ToString(thech);
                exist = false;
                foreach (string number in this._points)
                {
                    if (tes == number)
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    _points.Add(tes);
                    name = name + tes;
                    numPts++;
                }
            }
            // One key per vertex, each point taking the middle position once; with points B, A, C
            // the keys are "<ANGLE>BAC", "<ANGLE>ABC" and "<ANGLE>BCA". Fewer than three distinct
            // points leaves index 2 out of range.
            _angles.Add("<ANGLE>" + Convert.ToString(points[0]) + Convert.ToString(this._points[1]) + Convert.ToString(this._points[2]));
            _angles.Add("<ANGLE>" + Convert.ToString(this._points[1]) + Convert.ToString(this._points[0]) + Convert.ToString(this._points[2]));
            _angles.Add("<ANGLE>" + Convert.ToString(this._points[0]) + Convert.ToString(this._points[2]) + Convert.ToString(this._points[1]));
            try
            {
                _pt[seg2.endPoint1] = true;
            }
            catch (System.Threading.ThreadAbortException exc)
            {
                throw exc;
            }
            try
            {
                _pt[seg2.endPoint2] = true;
            }
            catch (System.Threading.ThreadAbortException exc)
            {
                throw exc;
            }
            try
            {
                _pt[seg3.endPoint1] = true;
            }
            catch (System.Threading.ThreadAbortException exc)
            {
                throw exc;
            }
            try
            {
                _pt[seg3.endPoint2] = true;
            }
            catch (System.Threading.ThreadAbortException exc)
            {
                throw exc;
            }
            // Adds the kind tag; isSameTriangle, congruent and similar compare these full tagged
            // names.
            this.name = "<TRIANGLE>" + name;
            return;
        }

        public int id
        {
            get;
            set;
        }

        public int rightAngeId { get; set; }

        public bool isRightTriangle
        {
            get {
                if (rightTriStep > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public int rightTriangleStep
        {
            get
            {
                return rightTriStep;
            }
            set
            {
                rightTriStep = value;
            }
        }

        /// <summary>
        /// Resolves each stored congruent name to an id through DrawingData and returns true at the
        /// first match; false when none is recorded.
        /// </summary>
        public bool checkCongruent(int conId)
        {
            foreach (String conKey in this._con.Keys)
            {
                if (conId == gd.getTriangleId(conKey))
                {
                    return true;
                }
            }
            return false;
        }
        public bool checkSimilar(int conId)
        {
            foreach (String conKey in this._sim.Keys)
            {
                if (conId == gd.getTriangleId(conKey))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns stored names that match a triangle in topLevel.triangles; a name matching
        /// several entries there is added once per match.
        /// </summary>
        public ArrayList congruent
        {
            get
            {
                ArrayList conTemp = new ArrayList();

                foreach (String conKey in this._con.Keys)
                {

                    foreach (Object triKey in this.topLevel.triangles)
                    {
                        if (((TriStr)triKey).triName == conKey)
                        {
                            conTemp.Add(conKey);
                        }
                    }
                }
                return conTemp;
            }
        }
        public ArrayList similar
        {
            get
            {
                ArrayList conTemp = new ArrayList();

                foreach (String conKey in this._sim.Keys)
                {

                    foreach (Object triKey in this.topLevel.triangles)
                    {
                        if (((TriStr)triKey).triName == conKey)
                        {
                            conTemp.Add(conKey);
                        }
                    }
                }
                return conTemp;
            }
        }
        public ArrayList points
        {
            get
            {
                return this._points;
            }
        }
        /// <summary>
        /// Casts the resolved slot, so i must be 0 to 2 and point to an angle DrawingData knows; an
        /// empty-string slot cannot be cast to AngleStr.
        /// </summary>
        public AngleStr get_angle(int i)
        {
            return (AngleStr)angles[i];
        }
        /// <summary>
        /// Builds a new list on every read: each key is looked up in DrawingData, and an id of 0
        /// puts an empty string in that slot, so slot order always follows _angles.
        /// </summary>
        public ArrayList angles
        {
            get
            {
                ArrayList anTemp = new ArrayList();
                foreach (String angkey in this._angles)
                {
                    int angId = gd.getAngleId(Convert.ToString(angkey));
                    if (angId == 0)
                    {
                        anTemp.Add("");
                    }
                    else
                    {
                        anTemp.Add(this.topLevel.get_angle(angId));
                    }
                }
                return anTemp;
            }
        }
        public SegmentStr get_sides(int sideNum)
        {
            return (SegmentStr)this._segs[sideNum];
        }
        public ArrayList sidesArr
        {
            get
            {
                return this._segs;
            }
        }
        public String triName
        {
            get
            {
                return name;
            }
        }
        /// <summary>
        /// Returns the first angle whose pivot is neither endpoint of the segment, the vertex
        /// across from that side, or null if none. Iterating with an AngleStr variable needs all
        /// three angles resolved.
        /// </summary>
        public AngleStr get_oppAngle(int segId)
        {
            SegmentStr targ = this.topLevel.get_segment(segId);
            foreach (AngleStr tempAngl in this.angles)
            {
                if (tempAngl.pivotPoint != targ.endPoint1 &
                    tempAngl.pivotPoint != targ.endPoint2)
                {
                    return tempAngl;
                }
            }
            return null;
        }
        /// <summary>
        /// Mirror of get_oppAngle: the first side with neither endpoint at the angle's pivot, or
        /// null.
        /// </summary>
        public SegmentStr get_oppSide(int angId)
        {
            AngleStr targ = this.topLevel.get_angle(angId);
            foreach (SegmentStr tempSeg in this.sidesArr)
            {
                if (targ.pivotPoint != tempSeg.endPoint1 &
                    targ.pivotPoint != tempSeg.endPoint2)
                {
                    return tempSeg;
                }
            }
            return null;
        }

        public bool isIsosceles
        {
            get;
            set;
        }

        public int isIsoscelesStep
        {
            get;
            set;
        }

        public bool isEquilateral
        {
            get {
                return _equilateral;
            }
            set
            {
                _equilateral = value;
            }
        }
        
        public int isEquilateralStep
        {
            get
            {
                return _equilateralstep;
            }
            set
            {
                _equilateralstep = value;
            }
        }

        public int isoSeg1
        {
            get
            {
                return this._isoSeg1;
            }
            set
            {
                this._isoSeg1 = value;
            }
        }

        public int isoSeg2
        {
            get
            {
                return this._isoSeg2;
            }
            set
            {
                this._isoSeg2 = value;
            }
        }
        /// <summary>
        /// Looks up the step by the other triangle's name; Convert.ToInt32 turns a missing entry
        /// (null) into 0.
        /// </summary>
        public int getCongruentStep(int id)
        {
            return Convert.ToInt32(this._con[topLevel.get_triangle(id).name]);
        }
        public int getSimilarStep(int id)
        {
            return Convert.ToInt32(this._sim[topLevel.get_triangle(id).name]);
        }
        
        /// <summary>
        /// Stores the segment id as the median together with the id of the new "Given" proof step.
        /// </summary>
        public void setMedianGiven(int id)
        {
            int stepId = 0;
            stepId = this.gd.addProofStep(this.topLevel.get_segment(id).name + " is a median of " + this.triName, "Given", "Given", "");
            this.median = id;
            this.medianStep = stepId;
        }        
        public int median
        {
            get;
            set;
        }

        public int medianStep
        {
            get;
            set;
        }

        /// <summary>
        /// The topLevel parameter shadows the field, so the name comes from the caller's drawing.
        /// Hashtable.Add throws ArgumentException if that name is already stored, so each pair is
        /// set once.
        /// </summary>
        public void setCongruent(int id, int stepId, ref DrawingStr topLevel)
        {

            this._con.Add(topLevel.get_triangle(id).name, stepId);
        }
        public void setCongruentGiven(int id, ref DrawingStr topLevel)
        {
            int stepId = 0;
            // Step text joins the other triangle's name and this one with "@"; the returned step
            // id becomes the stored value.
            stepId = this.gd.addProofStep(topLevel.get_triangle(id).name + "@" + this.triName, "Given", "Given", "");
            setCongruent(id, stepId, ref topLevel);
        }

        /// <summary>
        /// The step text names the triangle looked up by id, while the equilateral flag and step
        /// are set on this instance.
        /// </summary>
        public void setEquilateralGiven(int id, ref DrawingStr topLevel)
        {
            int stepId = 0;
            stepId = this.gd.addProofStep(topLevel.get_triangle(id).name + " is equaliateral", "Given", "Given", "");
            this._equilateralstep = stepId;
            this._equilateral = true;
        }

        public void setSimilar(int id, int stepId, ref DrawingStr topLevel)
        {

            this._sim.Add(topLevel.get_triangle(id).name, stepId);
        }

        /// <summary>
        /// Identity is by full name string only, so two instances with the same name compare equal.
        /// </summary>
        public bool isSameTriangle(TriStr tri)
        {
            if (this.triName == tri.triName)
            {
                return true;

            }
            else
            {

                return false;
            }
        }
    }


    #region SpecialStrBase String Class
    /// <summary>
    /// Reads a compound expression holding a trig or log factor: type gives the function name,
    /// power its exponent and inside its argument.
    /// </summary>
    class SpecialStrBase : CompoundExprStr
    {
		/// <summary>
		/// Returns the text from four characters past the first "@" through the last "&amp;", with
		/// that "&amp;" removed. With "@" at 0 and the last "&amp;" at 10, parLen is 11,
		/// Substring(4, 7) takes indices 4 to 10, and the trailing "&amp;" is dropped. Returns ""
		/// when there is no "@".
		/// </summary>
		private string replaceSpecial(string startStr, string replaceWith)
		{
			string insideStr = null;
			ExprStr argTrigFun = new Solver.ExprStr(startStr);
			int startPar = startStr.IndexOf("@");
			if (startPar >= 0)
			{
				int parLen = (startStr.LastIndexOf("&")) - startPar + 1;
				insideStr = startStr.Substring(startPar + 4, parLen - 4);
				if (insideStr.IndexOf("&") >= 0)
				{
					insideStr = insideStr.Remove(insideStr.LastIndexOf("&"), 1);
				}
			}
			else
			{
				return "";
			}
			return insideStr;    	
		}
    	public CompoundPolyStr inside
    	{
    		get
    		{
    			// Picks the string to search: for a fraction the numerator wins over the
    			// denominator; if neither has a trig or log factor it stays empty and
    			// replaceSpecial yields "".
    			string toFindStr = "";
    			
    			if (this.IsFraction)
    			{
    				if (this.numerator.hasTrigFactor() || this.numerator.hasLogFactor())
    				{
    					toFindStr = this.numerator.str;
    				}
    				else if (this.denominator.hasTrigFactor() || this.denominator.hasLogFactor())
    				{
    					toFindStr = this.denominator.str;
    				}
    			}
    			else
    			{
    				if (this.numerator.hasTrigFactor() || this.numerator.hasLogFactor())
    				{
    					toFindStr = this.str;
    				}
    				else
    				{
    					return (new CompoundPolyStr(""));
    				}
    			}
    			// tmpVar is used at the end to leave that variable out when the factor parse finds
    			// no factors.
    			string tmpVar = this.getTempUnusedVar();
    			string replaceStr = replaceSpecial(toFindStr, tmpVar);
    			// Outside log, removes everything from the first base-open marker to the last
    			// base-close marker, since the match is greedy.
    			if (replaceStr.IndexOf("log") < 0)
    			{
	    			System.Text.RegularExpressions.Regex testRe = new System.Text.RegularExpressions.Regex((@"\" + ProbChr.OPENBASE + ".*\\" + ProbChr.CLOSEBASE));
	    			replaceStr = testRe.Replace(replaceStr, "");
    			}
    			// Strips a leading exponent wrapped in "^" marks when it holds only digits,
    			// parentheses, slash, plus and minus.
    			System.Text.RegularExpressions.Regex testRe2 = new System.Text.RegularExpressions.Regex((@"^\^[\(\)\/\+\-0-9]*\^"));
    			replaceStr = testRe2.Replace(replaceStr, "");
    			CompoundFactorStr trigFactor = new CompoundFactorStr(replaceStr);
    			
    			// With one factor, special or radical factors are kept whole, an absolute value is
    			// unwrapped, and anything else gives its parenthesised part; with more than one
    			// factor the string is used as is.
    			if (trigFactor.FactorCount == 1)
	            {
	            	if (trigFactor.getFactor(0).isSpecialFactor() | trigFactor.getFactor(0).isRadicalFactor())
	            	{
	            		replaceStr = trigFactor.getFactor(0).str;
	            	}
	            	else if (trigFactor.getFactor(0).isAbsFactor())
	            	{
	            		replaceStr = (new Solver.AbsoluteValue.AbsExprStr(trigFactor.getFactor(0).str)).InsideAbs.str;
	            	}
	            	else
	            	{
	            		replaceStr = trigFactor.getFactor(0).insideParen.str;
	            	}
	            }
	            else if (trigFactor.FactorCount == 0)
	            {
	            	replaceStr = trigFactor.frontTerm.getExprExceptVar(tmpVar);
	            }
				return (new CompoundPolyStr(replaceStr));
    		}
    	}
    	public string type
    	{
    		get
    		{
    			// Checks run in a fixed order and the first match wins, so a string holding
    			// several names returns the earliest one checked; the single-letter tests only
    			// gate each group. Returns "" when nothing matches.
    			if (this.str.Contains("n"))
    			{
    				if (this.str.Contains("sin"))
    				{
    					return "sin";
    				}
    				else if (this.str.Contains("tan"))
    				{
    					return "tan";
    				}
    			}
    			if (this.str.Contains("c"))
    			{
    				if (this.str.Contains("cos"))
    				{
    					return "cos";
    				}
    				else if (this.str.Contains("cot"))
    				{
    					return "cot";
    				}
    				else if (this.str.Contains("csc"))
    				{
    					return "csc";    					
    				}
					else if (this.str.Contains("cis"))
					{
						return "cis";
					}
    				else if (this.str.Contains("sec"))
    				{
    					return "sec";
    				}
    			}
    			if (this.str.Contains("h"))
				{
    				if (this.str.Contains("sih"))
    				{
						return "sih";
					}
					else if (this.str.Contains("coh"))
					{
						return "coh";
					}
					else if (this.str.Contains("tah"))
					{
						return "tah";
					}
					else if (this.str.Contains("cth"))
					{
						return "cth";
					}
					else if (this.str.Contains("seh"))
					{
						return "seh";
					}
					else if (this.str.Contains("csh"))
					{
						return "csh";
					}
				}
    			if (this.str.Contains("log"))
    			{
    				return "log";
    			}
    			if (this.str.Contains("a"))
    			{
    				if (this.str.Contains("asi"))
    				{
    					return "asi";
    				}
					else if (this.str.Contains("aco"))
					{
						return "aco";
					}
					else if (this.str.Contains("ata"))
					{
						return "ata";
					}
					else if (this.str.Contains("act"))
					{
						return "act";
					}
					else if (this.str.Contains("ase"))
					{
						return "ase";
					}
					else if (this.str.Contains("acs"))
					{
						return "acs";
					}
				}
    			return "";
    		}
    	}
    	
    	/// <summary>
    	/// Replaces every occurrence of the function name with "r", drops "@" and "&amp;", and
    	/// reads r's power from the front term. type must be non-empty, since String.Replace
    	/// rejects an empty search string.
    	/// </summary>
    	public TrigPowerStr power
		{
			get
			{
				return (new TrigPowerStr(new CompoundFactorStr(this.str.Replace(this.type, "r").Replace("@","").Replace("&", "")).frontTerm.getPower("r",1).str));			
			}
		}
        public SpecialStrBase(string instr) : base(instr)
        {
        }
        public SpecialStrBase()
        {
        }
    }
    #endregion
}
