/*
 * Keeps one geometry segment for a proof solver: its two end point names, a display name wrapped
 * in "<U>over," and "<u>", the points lying on it, and every relation to other segments
 * (congruent, parallel, perpendicular, bisector, perpendicular bisector, midpoint), each paired
 * with the proof step id that supports it. init parses a bracketed definition string and fills
 * these stores, creating "Given" proof steps through gD for relations that arrive without a step
 * number. The set…Given methods also create proof steps, while the other setters take an existing
 * step id. When a relation already exists, setBisector, setCongruent and addEquation use
 * identifyShortestUses to decide whether the new step is kept. Most lookups resolve ids to
 * segments through topLevel, so topLevel must be assigned before any of them are called.
 */
using System;
using System.Linq;
using Solver;
using System.Collections;
using Solver.Points;
using Solver.Equations;

namespace Solver
{
    /// <summary>
    /// A segment node. Other segments are referred to by their decorated names (such as
    /// "&lt;U&gt;over,AB&lt;u&gt;") in the relation stores, and by integer ids in method arguments.
    /// </summary>
    internal class SegmentStr : GeomOperBase
    {
        /// <summary>
        /// Raw definition string, saved by init.
        /// </summary>
        private string _str;
        /// <summary>
        /// End point names. init fills them in the order given; the display name may sort them.
        /// </summary>
        private string _end1;
        private string _end2;
        private string _name;
        /// <summary>
        /// Midpoint name and the proof step that established it; overwritten by each midpoint
        /// setter.
        /// </summary>
        private string _mid;
        private int _midStep;
        /// <summary>
        /// Owning drawing; used to resolve segment ids. The first constructor does not set it.
        /// </summary>
        public DrawingStr topLevel;

        /// <summary>
        /// Receives new proof steps through addProofStep.
        /// </summary>
        public DrawingData gD;

        /// <summary>
        /// Congruent segments: key is the other segment's decorated name, value is the step id.
        /// Keys are unique, so each partner has one step.
        /// </summary>
        private readonly System.Collections.Hashtable _con = new Hashtable();

        /// <summary>
        /// Parallel partners as SegStepPair (name, stepId). The same partner can appear several
        /// times with different steps.
        /// </summary>
        private readonly System.Collections.ArrayList _par = new System.Collections.ArrayList();
        
        /// <summary>
        /// Perpendicular partners, in the same form as _par.
        /// </summary>
        private readonly System.Collections.ArrayList _per = new System.Collections.ArrayList();
        

        /// <summary>
        /// Names of points lying on this segment. Containment and intersection tests read it.
        /// </summary>
        private readonly System.Collections.ArrayList _inc = new System.Collections.ArrayList();

        /// <summary>
        /// Bisector entries, one SegStepPair per supporting step.
        /// </summary>
        private readonly System.Collections.ArrayList _bis = new System.Collections.ArrayList();

        private readonly System.Collections.ArrayList _perpBis = new System.Collections.ArrayList();

        private ProofStep _reason = new ProofStep();

        /// <summary>
        /// Point name to PointStr coordinates, used by get_approxAngle.
        /// </summary>
        public Hashtable ends = new Hashtable();        
        
        /// <summary>
        /// MeasureData entries, each numbered 1-based in the order it was added.
        /// </summary>
        public ArrayList _measure = new ArrayList();

        public ArrayList segmentSumsIds = new ArrayList();

        /// <summary>
        /// Step id exposed through reflexiveStep.
        /// </summary>
        public int _refStep = 0;

        /// <summary>
        /// MeasureEquation entries (equation text and step id).
        /// </summary>
        public ArrayList mesEquations = new ArrayList();

        public ArrayList equations()
        {
            return mesEquations;
        }

        /// <summary>
        /// Adds an equation unless an equivalent one already exists with a shorter proof. If no
        /// stored equation is equivalent, it is appended. If one is equivalent and
        /// identifyShortestUses prefers the new stepId over that entry's step, the equation is
        /// appended as well, and the earlier entry stays in the list.
        /// </summary>
        public void addEquation(string equation, int stepId)
        {
            bool cleanAdd = false;
            bool alreadyAdded = false;

            EquationStr newEq = new EquationStr(equation);

            // Every stored equation is checked; one equivalent entry that loses to the new step is
            // enough to set cleanAdd.
            foreach (MeasureEquation e in mesEquations)
            {
                EquationStr eS = new EquationStr(e.equation);

                if (eS.IsEquivalentTo(newEq))
                {
                    alreadyAdded = true;

                    ArrayList steps = new ArrayList();
                    steps.Add(e.stepId);
                    steps.Add(stepId);

                    if (identifyShortestUses(steps, ref topLevel) == stepId)
                    {
                        cleanAdd = true;
                    }
                }
            }

            if ((cleanAdd && alreadyAdded) || (!alreadyAdded))
            {
                mesEquations.Add(new MeasureEquation(equation, stepId));
            }
        }

        /// <summary>
        /// Builds a segment from a two-character string, for example "AB": ends "A" and "B", name
        /// "&lt;U&gt;over,AB&lt;u&gt;". The characters are not reordered, unlike init. The input
        /// must hold at least two characters, and topLevel stays unset here.
        /// </summary>
        public SegmentStr(string ins, ref DrawingData dData)
            : base()
        {
            gD = dData;
            
            //initialise the points based on the stringIn
            _end1 = Convert.ToString(ins[0]);
            _end2 = Convert.ToString(ins[1]);

            _name = "<U>over," + ins + "<u>";
        }

        /// <summary>
        /// Creates an empty segment bound to a drawing. Ends and name stay null until init or the
        /// setters fill them.
        /// </summary>
        public SegmentStr(string segName, ref DrawingStr topDraw, ref DrawingData dData)
            : base()
        {
            //only used where the segment is mentioned but the definition isn't passed
            //only known point is the segment name
            topLevel = topDraw;
            gD = dData;
        }

        /// <summary>
        /// Casts the stored coordinates for point p. A point missing from ends yields null, which
        /// get_approxAngle would then dereference.
        /// </summary>
        public PointStr get_endPointXY(string p)
        {
            return (PointStr)ends[p];
        }

        public void set_endPointXY(string p, PointStr Value)
        {
            ends[p] = Value;
        }

        public string endPoint1
        {
            get 
            {
                return _end1;
            }
        }

        public string endPoint2
        {
            get
            {
                return _end2;
            }
        }

        public ArrayList segmentSums
        {
            get
            {
                return segmentSumsIds;
            }
            set
            {
                segmentSumsIds = value;
            }
        }

        /// <summary>
        /// Appends a measure. The ordinal passed is Count + 1, so the first measure gets 1. The
        /// ",," to "," replacement tidies the compound angle list described below.
        /// </summary>
        public void addNewMeasure(string val, int stepId, string angles, string angleAddition)
        {
            //remove incorrect angle addtions from the compound string list
            //eg , angle ABC ,angle DEF, angle
            _measure.Add(new MeasureData(val, stepId, angles.Replace(",,", ","), _measure.Count + 1, angleAddition));
        }

        /// <summary>
        /// i is a zero-based list index, which differs from the 1-based ordinal stored in each
        /// MeasureData.
        /// </summary>
        public MeasureData get_measure(int i)
        {
            //returns empty MeasureData where i is outside the array, else return value at i
            if (i >= 0 && i < _measure.Count)
            {
                return (MeasureData)_measure[i];
            }
            else
            {
                // Placeholder for an out-of-range index: empty strings and zero numbers, rather
                // than an exception.
                return new MeasureData("", 0, "", 0, "");
            }
        }

        public ArrayList measures
        {
            get { return _measure; }
        }

        /// <summary>
        /// Collects the step ids of every measure whose value is equivalent to the polynomial
        /// parsed from mes, then hands them to identifyShortestUses to choose one.
        /// </summary>
        public int findShortestMeasure(string mes)
        {
            ArrayList steps = new ArrayList();

            foreach (MeasureData m in measures)
            {
                if (m.mval.get_isEquivalentTo(new PolyStr(mes)))
                {
                    steps.Add(m.stepId);
                }
            }

            return identifyShortestUses(steps, ref topLevel);
        }

        public int reflexiveStep
        {
            get { return _refStep; }
            set { _refStep = value; }
        }

        /// <summary>
        /// Direction of the segment in degrees, seen from pivot toward the other end, from the end
        /// point coordinates. If pivot is not endPoint1, endPoint2 is used as the pivot. Example:
        /// pivot (0,0) and other end (-1,-1) give dx = -1 and atan(1 / -1) = -45 degrees. The pivot
        /// lies right of the other end, so pi is subtracted, giving -225 degrees. That is below
        /// -180, so 2pi is added: the result is 135 degrees.
        /// </summary>
        public double get_approxAngle(string pivot)
        {
            float x = 0;
            string ep2 = null;
            string pEP2 = null;

            if (endPoint1 == pivot)
            {
                ep2 = endPoint2;
                pEP2 = endPoint1;
            }
            else
            {
                ep2 = endPoint1;
                pEP2 = endPoint2;
            }

            // Horizontal offset from pivot to the other end. It is a float, so a vertical segment
            // (x = 0) divides to infinity and atan returns plus or minus 90 degrees instead of
            // throwing.
            x = float.Parse(get_endPointXY(ep2).X.str) - float.Parse(get_endPointXY(pEP2).X.str);

            // The vertical difference is negated before the arctangent. The arctangent alone only
            // covers -90 to 90 degrees.
            double y = Math.Atan(-1f * (float.Parse(get_endPointXY(ep2).Y.str) - float.Parse(get_endPointXY(pEP2).Y.str)) / x);


            // The other end lies left of the pivot, so the direction is moved into the left
            // half-plane by subtracting pi.
            if (float.Parse(get_endPointXY(pEP2).X.str) > float.Parse((get_endPointXY(ep2).X.str)))
            {
                y += -Math.PI;
            }

            //brings the angle back above -pi
            if (y < -Math.PI)
            {
                y += (2 * Math.PI);
            }

            //gets the angle between - pi and +pi
            if (y > Math.PI)
            {
                y -= (2 * Math.PI);
            }

            y = (y * 180) / Math.PI;

            return y;
        }

        /// <summary>
        /// Treats this segment and segment id as parallel when their directions differ by under 5
        /// degrees, after folding directions that point opposite ways. This segment is measured
        /// from endPoint1 and the other from its endPoint2. Example: angle1 = -2 and angle2 = 178
        /// meet the first rule, so angle1 becomes 178 and the difference is 0: parallel.
        /// </summary>
        public bool get_approxParallel(int id)
        {
            // angle1 and angle2 both keep their sign.
            double angle1 = get_approxAngle(endPoint1);
            double angle2 = topLevel.get_segment(id).get_approxAngle(topLevel.get_segment(id).endPoint2);
            

            //may be pointing in opposite directions but parallel
            if (angle1 < 0 && angle2 > 170)
            {
                angle1 += 180;
            }
            if (angle1 > 180 && angle2 < 10)
            {
                angle1 -= 180;
            }
            // Near-zero against near-180 is folded by bringing angle2 down. Example: 3 and 177
            // become 3 and -3, a difference of 6, so not parallel.
            if (angle1 < 5 && angle2 < 180 && angle2 > 175)
            {
                angle2 -= 180;
            }
            if (angle2 < 5 && angle1 < 180 && angle1 > 175)
            {
                angle1 -= 180;
            }
            
            if(Math.Abs(angle1 - angle2) < 5)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string name
        {
            get
            {
                return _name; 
            } 
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Plain endpoint letters without the over-bar markup, for example "AB" from
        /// "&lt;U&gt;over,AB&lt;u&gt;".
        /// </summary>
        public string nameMes
        {
            get
            {
                return _name.Replace("<U>over,", "").Replace("<u>", "");
            }
        }

        /// <summary>
        /// Gathers every parallel step recorded against segment id, matched by its name, and lets
        /// identifyShortestUses pick one. Several entries arise when both a stated relation and
        /// transitivity produce the same claim.
        /// </summary>
        public int parallelStepMin(int id)
        {
            //parallel_to and parallel transitivity can result in multiple proofs
            //identify the shortest proof to make a parallel claim
            ArrayList steps = new ArrayList();
            foreach (SegStepPair p in _par)
            {
                if (topLevel.get_segment(id).name == p.name)
                {
                    steps.Add(p.stepId);
                }
            }

            return identifyShortestUses(steps, ref topLevel);            
        }

        /// <summary>
        /// Same selection as parallelStepMin, over the perpendicular entries.
        /// </summary>
        public int perpStepMin(int id)
        {
            //perp_to and perp transitivity can result in multiple proofs
            //identify the shortest proof to make a perp claim
            ArrayList steps = new ArrayList();
            foreach (SegStepPair p in _per)
            {
                if (topLevel.get_segment(id).name == p.name)
                {
                    steps.Add(p.stepId);
                }
            }

            return identifyShortestUses(steps, ref topLevel);
        }

        /// <summary>
        /// Same selection over the bisector entries.
        /// </summary>
        public int bisectorStepMin(int id)
        {
            //multiple bisector statements for each segment
            //identify the shortest proof to make a bisector claim
            ArrayList steps = new ArrayList();
            foreach (SegStepPair b in _bis)
            {
                if (topLevel.get_segment(id).name == b.name)
                {
                    steps.Add(b.stepId);
                }
            }

            return identifyShortestUses(steps, ref topLevel);
        }

        public ArrayList biSector
        {
            get
            {
                return _bis;
            }
        }

        /// <summary>
        /// Same selection over the perpendicular bisector entries.
        /// </summary>
        public int perpBisectorStepMin(int id)
        {
            //multiple _perpBis for each segment
            //identity the shortest proof to make a perpendicular bisector clim
            ArrayList steps = new ArrayList();
            foreach (SegStepPair p in _perpBis)
            {
                if (topLevel.get_segment(id).name == p.name)
                {
                    steps.Add(p.stepId);
                }
            }

            return identifyShortestUses(steps, ref topLevel);
        }

        public ArrayList parallelTo()
        {
            return _par;
        }

        /// <summary>
        /// Records a stated parallel relation. It creates a "Given" proof step reading
        /// "thisName&lt;PAR&gt;otherName" and stores the partner with that step id. Only this
        /// segment's list is updated; segment id is not told of the relation.
        /// </summary>
        public void setParallelGiven(int id)
        {
            SegStepPair step = new SegStepPair();
            int stepId = 0;
            string proofStr = null;

            SegmentStr tempS = topLevel.get_segment(id);

            proofStr = name + "<PAR>" + tempS.name;

            stepId = gD.addProofStep(proofStr, "Given", "Given", "");

            step.name = tempS.name;
            step.stepId = stepId;

            _par.Add(step);
        }

        public ArrayList perpBiSector()
        {
            return _perpBis;
            
        }

        /// <summary>
        /// Records a stated perpendicular relation with a new "Given" proof step, on this segment
        /// only.
        /// </summary>
        public void setPerpGiven(int id)
        {
            int stepId = 0;
            string proofStr = null;

            SegmentStr tempS = topLevel.get_segment(id);
            proofStr = name + "<PERP>" + tempS.name;

            SegStepPair step = new SegStepPair();
            stepId = gD.addProofStep(proofStr, "Given", "Given", "");

            step.name = tempS.name;
            step.stepId = stepId;

            _per.Add(step);
        }

        /// <summary>
        /// Records that segment id is a stated perpendicular bisector of this segment, with a new
        /// "Given" proof step.
        /// </summary>
        public void setPerpBisectorGiven(int id)
        {
            int stepId = 0;
            string proofStr = null;

            SegmentStr tempS = topLevel.get_segment(id);
            proofStr = tempS.name + "is the perpendicular bisector of " + _name;

            //Add a step to the drawDisplay table
            SegStepPair step = new SegStepPair();
            stepId = gD.addProofStep(proofStr, "Given", "Given", "");

            step.name = tempS.name;
            step.stepId = stepId;

            _perpBis.Add(step);
        }

        public string midPoint
        {
            get
            {
                return _mid;
            }
            set
            {
                _mid = value;
            }
        }

        public int midStep
        {
            get
            {
                return _midStep;
            }
            set
            {
                _midStep = value;
            }
        }

        /// <summary>
        /// Stores p as the midpoint backed by a new "Given" step, replacing any earlier midpoint
        /// and step.
        /// </summary>
        public void setMidpointGiven(string p)
        {
            int stepId = 0;
            string proofStr = null;

            proofStr = p + " is the midpoint of " + name;

            stepId = gD.addProofStep(proofStr, "Given", "Given", "");

            midPoint = p;
            midStep = stepId;
        }

        /// <summary>
        /// Like setMidpointGiven, but the proof step carries the caller's reason, explanation and
        /// uses text.
        /// </summary>
        public void setMidpoint(string p, string reason, string expl, string uses)
        {
            int stepId = 0;
            string proofStr = null;

            proofStr = p + " is the midpoint of " + name;

            stepId = gD.addProofStep(proofStr, reason, expl, uses);

            midPoint = p;
            midStep = stepId;
        }

        /// <summary>
        /// Records that segment id is a stated bisector of this segment, with a new "Given" proof
        /// step.
        /// </summary>
        public void setBisectorGiven(int id)
        {
            int stepId = 0;
            string proofStr = null;

            SegmentStr tempS = topLevel.get_segment(id);
            proofStr = tempS.name + " bisects " + _name;

            SegStepPair step = new SegStepPair();
            stepId = gD.addProofStep(proofStr, "Given", "Given", "");

            step.name = tempS.name;
            step.stepId = stepId;

            _bis.Add(step);
        }

        /// <summary>
        /// Keeps a derived bisector claim only if its step is chosen over every step already stored
        /// for the same partner. Otherwise the last proof step in the drawing data is removed. The
        /// caller must therefore have just added stepId as the most recent proof step. Returns true
        /// when the entry is stored.
        /// </summary>
        public bool setBisector(int id, int stepId)
        {
            SegmentStr tempS = topLevel.get_segment(id);

            SegStepPair newStep = new SegStepPair();

            ArrayList steps = new ArrayList();

            newStep.name = tempS.name;
            newStep.stepId = stepId;

            //Identify bis that currently exist on this segment
            foreach(SegStepPair b in _bis)
            {
                if(b.name == tempS.name)
                {
                    steps.Add(b.stepId);
                }
            }

            // The new step joins the existing ones, so an empty history always selects it.
            steps.Add(stepId);

            if (identifyShortestUses(steps, ref topLevel) == stepId)
            {
                _bis.Add(newStep);

                return true;
            }
            else
            {
                topLevel.gD.removeLastProofStep();
                
                return false;
            }
        }

        /// <summary>
        /// Turns each stored bisector name back into an id through the drawing data, and returns
        /// true on the first match with id.
        /// </summary>
        public bool checkBis(int id)
        {
            foreach(SegStepPair b in _bis)
            {
                if(topLevel.gD.getSegmentId(b.name) == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the partner unless the exact same partner and step pair is already stored. Here
        /// add means "duplicate found". The same partner with a different step is still appended.
        /// </summary>
        public void setPerpBisector(int id, int stepId)
        {
            SegmentStr tempS = topLevel.get_segment(id);
            SegStepPair newStep = new SegStepPair();

            bool add = false;

            newStep.name = tempS.name;
            newStep.stepId = stepId;

            foreach(SegStepPair p in _perpBis)
            {
                if (p.name == tempS.name && stepId == p.stepId)
                {
                    add = true;
                }
            }
            if (!add)
            {
                _perpBis.Add(newStep);
            }
        }

        /// <summary>
        /// Duplicate-pair check as in setPerpBisector, applied to the parallel list.
        /// </summary>
        public void setParallel(int id, int stepId)
        {
            SegmentStr tempS = topLevel.get_segment(id);

            SegStepPair newStep = new SegStepPair();

            bool add = false;

            newStep.name = tempS.name;
            newStep.stepId = stepId;

            foreach (SegStepPair p in _par)
            {
                if (p.name == tempS.name && stepId == p.stepId)
                {
                    add = true;
                }
            }

            if (!add)
            {
                _par.Add(newStep);
            }
        }

        /// <summary>
        /// Duplicate-pair check as in setParallel. Returns true when the entry is appended, false
        /// when the same pair was already present.
        /// </summary>
        public bool setPerp(int id, int stepid)
        {
            SegmentStr tempS = topLevel.get_segment(id);
            SegStepPair newStep = new SegStepPair();

            bool add = false;

            newStep.name = tempS.name;
            newStep.stepId = stepid;

            foreach (SegStepPair p in _per)
            {
                if (p.name == tempS.name && stepid == p.stepId)
                {
                    add = true;
                }
            }

            if (!add)
            {
                _per.Add(newStep);
            }

            return !add;
        }

        /// <summary>
        /// Resolves each parallel partner's name to an id and compares it with id.
        /// </summary>
        public bool checkParallel(int id)
        {
            foreach(SegStepPair p in _par)
            {
                if(topLevel.gD.getSegmentId(p.name) == id)
                {
                    return true;
                }
            }
            return false;
        }

        public bool checkPerp(int id)
        {
            foreach(SegStepPair p in _per)
            {
                if(topLevel.gD.getSegmentId(p.name) == id)
                {
                    return true;
                }
            }
            return false;
        }

        public bool checkPerpBis(int id)
        {
            foreach(SegStepPair p in _perpBis)
            {
                if(topLevel.gD.getSegmentId(p.name) == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks every segment in the drawing whether it holds this segment. It returns the ids of
        /// segments for which this one is a piece. This segment is excluded by hasSegment's id
        /// check.
        /// </summary>
        public ArrayList getContainedWithinIds()
        {
            //list all segments that are contained within the segment
            ArrayList containedIds = new ArrayList();

            foreach(SegmentStr seg in topLevel.segments)
            {
                if(seg.hasSegment(topLevel.get_segment(this.id)))
                {
                    containedIds.Add(seg.id);
                }
            }

            return containedIds;

        }

        /// <summary>
        /// True when seg shares an end point with this segment and seg's other end is one of this
        /// segment's included points. Example: this AC including B, and seg AB: the A ends match
        /// and B is on AC, so true. Only the first matching end pair is tested, because the
        /// branches are else-if.
        /// </summary>
        public bool hasSegment(SegmentStr seg)
        {
            bool returnBool = false;

            //check for a shared end point, then check the other end of seg lies on this segment
            if (seg.id != this.id)
            {
                if (this.endPoint1 == seg.endPoint1)
                {
                    if (this.checkIfPointOnSegment(seg.endPoint2))
                    {
                        returnBool = true;
                    }
                }
                else if (this.endPoint1 == seg.endPoint2)
                {
                    if (this.checkIfPointOnSegment(seg.endPoint1))
                    {
                        returnBool = true;
                    }
                }
                else if (this.endPoint2 == seg.endPoint1)
                {
                    if (this.checkIfPointOnSegment(seg.endPoint2))
                    {
                        returnBool = true;
                    }
                }
                else if (this.endPoint2 == seg.endPoint2)
                {
                    if (this.checkIfPointOnSegment(seg.endPoint1))
                    {
                        returnBool = true;
                    }
                }
                
            }

            return returnBool;
        }

        /// <summary>
        /// Reports an intersection through included points only. Either segment may have an end in
        /// the other's included points, or the two may share an included point. Ends that merely
        /// coincide are not counted, unlike insersectsWith. All loops run to the end, with no early
        /// exit.
        /// </summary>
        public bool insersectsWithNoEndPoints(int segId)
        {
            SegmentStr seg = topLevel.get_segment(segId);
            bool intersects = false;

            foreach (string p in includesPoints)
            {
                if (p == seg.endPoint2 || p == seg.endPoint1)
                {
                    intersects = true;
                }
            }
            foreach (string p in seg.includesPoints)
            {
                if (p == endPoint2 || p == endPoint1)
                {
                    intersects = true;
                }
            }

            foreach (string p in seg.includesPoints)
            {
                foreach (string q in includesPoints)
                {
                    if (p == q)
                    {
                        intersects = true;
                    }
                }
            }

            return intersects;

        }

        /// <summary>
        /// Like insersectsWithNoEndPoints, but first counts any shared end point, in either
        /// orientation, as an intersection.
        /// </summary>
        public bool insersectsWith(int segId)
        {
            SegmentStr seg = topLevel.get_segment(segId); 
            bool intersects = false;
            //matching ends
            if (seg.endPoint1 == endPoint1 || seg.endPoint2 == endPoint2)
            {
                intersects = true;
            }
            else if (seg.endPoint1 == endPoint2 || seg.endPoint2 == endPoint1)
            {
                intersects = true;
            }
            
            //intersects at an endpoint
            foreach (string p in includesPoints)
            {
                if(p == seg.endPoint2 || p == seg.endPoint1)
                {
                    intersects = true;
                }
            }
            //intersects at an endpoint
            foreach (string p in seg.includesPoints)
            {
                if(p == endPoint2 || p == endPoint1)
                {
                    intersects = true;
                }
            }

            foreach (string p in seg.includesPoints)
            {
                foreach (string q in includesPoints)
                {
                    if (p == q)
                    {
                        intersects = true;
                    }
                }
            }

            return intersects;
            
        }

        /// <summary>
        /// Returns the step id recorded for the midpoint.
        /// </summary>
        public int getMidPointStep()
        {
            return _midStep;
        }

        public Hashtable congruentTo()
        {
            return _con;
        }

        /// <summary>
        /// Congruence keys are decorated names, so each key is turned into an id before it is
        /// compared with conId.
        /// </summary>
        public bool checkCongruent(int conId)
        {
            foreach(string c in _con.Keys)
            {
                if(conId == gD.getSegmentId(c))
                {
                    return true;
                }
            }
            return false;
        }

        public ArrayList perpTo()
        {
            return _per;
        }

        /// <summary>
        /// Parses a definition of the form "[segment,E1,E2,kind:name[:step],...]". The first two
        /// fields are the ends. The name puts them in ordinal order: "[segment,B,A]" gives ends B
        /// and A but the name "&lt;U&gt;over,AB&lt;u&gt;". The remaining fields add relations.
        /// Coordinates must not contain commas, because commas split the fields.
        /// </summary>
        public void init(string ins)
        {
            _str = ins;
            // Strips the wrapper and any "+" characters, then splits on commas. At least two
            // fields are needed, or the end assignments below throw.
            string[] segments = ins.Replace("[segment,", "").Replace("]", "").Replace("+", "").Split(',');

            string tempS = null;

            //base end 1 and end 2
            _end1 = segments[0];
            _end2 = segments[1];

            //base name swap it round if end1 is > end2
            if (string.CompareOrdinal(_end1, _end2) > 0)
            {
                _name = "<U>over," + _end2 + _end1 + "<u>";
            }
            else
            {
                _name = "<U>over," + _end1 + _end2 + "<u>";
            }

            int cStep = 0;

            string calc = null;
            string temp = null;

            //break down all the inputted segment info and break out onto the members
            //will always be at least two values in the string
            //con'd to name , name = step
            for (int i = 2; i <= segments.Length - 1; i++)
            {

                // Each relation field needs a colon, or index 1 is out of range. An optional third
                // part is the step id, and a non-numeric value throws FormatException.
                tempS = segments[i];
                calc = tempS.Split(':')[0];
                temp = tempS.Split(':')[1];

                if (tempS.Split(':').Length == 3)
                {
                    cStep = Int32.Parse(tempS.Split(':')[2]);
                }
                else
                {
                    // -1 marks a relation with no step yet. Each branch below creates a "Given"
                    // proof step for it before storing it.
                    cStep = -1;
                }

                //pad it
                temp = "<U>over," + temp + "<u>";

                string calcString = null;

                // Example: "con:CD" with no step on segment AB creates the step
                // "<U>over,CD<u>@<U>over,AB<u>" and stores its id under key "<U>over,CD<u>". A
                // second con field for the same partner makes Hashtable.Add throw.
                if (calc == "con")
                {
                    if (cStep == -1)
                    {
                        calcString = temp + "@" + _name;
                        cStep = gD.addProofStep(calcString, "Given", "Given", "");
                    }
                    _con.Add(temp, cStep);
                }
                else if (calc == "per")
                {
                    if (cStep == -1)
                    {
                        calcString = _name + "<PERP>" + temp;
                        cStep = gD.addProofStep(calcString, "Given", "Given", "");
                    }
                    _per.Add(new SegStepPair { name = temp, stepId = cStep });
                }
                else if (calc == "bis")
                {
                    if (cStep == -1)
                    {
                        calcString = temp + "is the bisector of " + _name;
                        cStep = gD.addProofStep(calcString, "Given", "Given", "");
                    }
                    _bis.Add(new SegStepPair { name = temp, stepId = cStep });
                }
                else if (calc == "perpbis")
                {
                    if (cStep == -1)
                    {
                        calcString = temp + "is the perpendicular bisector of " + _name;
                        cStep = gD.addProofStep(calcString, "Given", "Given", "");
                    }
                    _perpBis.Add(new SegStepPair { name = temp, stepId = cStep });
                }
                else if (calc == "par")
                {
                    if (cStep == -1)
                    {
                        calcString = temp + "<PAR>" + _name;
                        cStep = gD.addProofStep(calcString, "Given", "Given", "");
                    }
                    _par.Add(new SegStepPair { name = temp, stepId = cStep });
                }
                else if (calc == "inc")
                {
                    _inc.Add(temp.Replace("_", ""));
                }
                else if (calc == "mid")
                {
                    //remove special _ characters fro spawning in PATH()s
                    temp = temp.Replace("_", "");
                    _mid = temp;

                    //check if step exists, if not, create just now
                    //needed in PATH case where mid is mentioned but step not created
                    if (cStep == -1)
                    {
                        calcString = temp + " is the midpoint of " + _name;
                        cStep = gD.addProofStep(calcString, "Given", "Given", "");
                    }

                    _midStep = cStep;
                    
                }
                else if (calc == "end")
                {
                    //save segment starting and ending points
                    string pName = null;
                    string pXY = null;

                    //remove special _ characters for spawning PATH()s
                    temp = temp.Replace("_", "");

                    //first character is name, substring is XY, replace ; with ,
                    pName = Convert.ToString(temp[0]);
                    pXY = temp.Substring(1).Replace(";", ",");

                    //ref starting and ending points
                    ends.Add(pName, new Points.PointStr(pXY));

                }
            }
        }

        public ArrayList includesPoints
        {
            get
            {
                return (_inc); 
            }
        }

        /// <summary>
        /// Stores the character as a one-character string, so char and string callers share one
        /// duplicate check.
        /// </summary>
        public void addPoint(char p)
        {
            addPoint(Convert.ToString(p));
        }

        /// <summary>
        /// Ignores a point that is already listed, so _inc holds each name once.
        /// </summary>
        public void addPoint(string p)
        {
            if (!_inc.Contains(p))
            {
                _inc.Add(p);
            }
        }

        public bool checkIfPointOnSegment(string p)
        {
            foreach (object o in _inc)
            {
                if ((string)o == p)
                {
                    return true;
                }
            }
            return false;
        }

        public string cleanSeg(string name)
        {
            return name.Replace("<U>over,", "").Replace("<u>", "");
        }

        /// <summary>
        /// Compares ends in stored order only, so AB and BA count as different here. The string
        /// overload accepts both orders.
        /// </summary>
        public bool isSameSegment(SegmentStr seg)
        {
            bool same = false;

            if (endPoint1 == seg.endPoint1 && endPoint2 == seg.endPoint2)
            {
                same = true;
            }
            else
            {
                same = false;
            }

            return same;
        }

        /// <summary>
        /// Strips the over-bar markup and accepts either order. Example:
        /// "&lt;U&gt;over,BA&lt;u&gt;" matches ends A and B through endPoint2 + endPoint1.
        /// </summary>
        public bool isSameSegment(string seg)
        {
            seg = seg.Replace("<U>over,", "").Replace("<u>", "");
            if (endPoint1 + endPoint2 == seg || endPoint2 + endPoint1 == seg)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the congruence step by segment id's decorated name. A missing entry gives null,
        /// which Convert.ToInt32 turns into 0.
        /// </summary>
        public int getCongruentStep(int id)
        {
            return Convert.ToInt32(_con[topLevel.get_segment(id).name]);
        }

        public int id
        {
            get;
            set;
        }

        public ProofStep reason
        {
            get
            {
                return _reason;
            }
            set
            {
                _reason = value;
            }
        }

        /// <summary>
        /// Records a congruence with segment id, backed by stepId. Step 0 is rejected, and the
        /// method returns false. A new partner is stored and returns true. For an existing partner,
        /// the stored step is replaced by whichever of the old and new steps identifyShortestUses
        /// selects, and the method returns true only when the new one is chosen. The topLevel
        /// parameter hides the field of the same name.
        /// </summary>
        public bool setCongruent(int id, int stepId, ref DrawingStr topLevel)
        {
            bool alreadyAdded = false;
            bool returnValue = false;

            if (stepId != 0)
            {
                // The keys are copied first because a Hashtable cannot be changed while its Keys
                // collection is being enumerated. _con[currentKey] is written inside the loop
                // below.
                ArrayList keys = new ArrayList();
                string currentKey;
                foreach (string s in _con.Keys)
                {
                    keys.Add(s);
                }

                currentKey = topLevel.get_segment(id).name;

                foreach (string k in keys)
                {
                    if (currentKey == k)
                    {
                        //already added
                        //check for efficiency
                        ArrayList steps = new ArrayList();
                        steps.Add(_con[k]);
                        steps.Add(stepId);
                        
                        int temporaryStep = identifyShortestUses(steps, ref topLevel);
                        
                        _con[currentKey] = temporaryStep;

                        if (temporaryStep == stepId)
                        {
                            returnValue = true;
                        }

                        alreadyAdded = true;
                    }
                }
                
                if (!alreadyAdded)
                {
                    _con.Add(currentKey, stepId);
                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Adds a "Given" step reading "thisName@otherName" and passes it to setCongruent. If an
        /// existing entry is kept instead, the new step is still in the proof, because nothing is
        /// removed here, unlike in setBisector.
        /// </summary>
        public void setCongruentGiven(int id)
        {
            int stepId = topLevel.gD.addProofStep(name + "@" + topLevel.get_segment(id).name, "Given", "Given", "");

            setCongruent(id, stepId, ref topLevel);
        }
    }
}
