using System;
using System.Collections;

namespace Solver
{
    /// <summary>
    /// An angle of a drawing: the vertex (pivotPoint) and the points on its two sides, the
    /// user's name for it and its single-letter name.
    /// </summary>
    internal class AngleStr
    {
        public int id;
        public string name = "";
        public string altname = "";
        public string pivotPoint = "";
        public string leftPoint = "";
        public string rightPoint = "";
        public DrawingStr topDraw;

        /// <summary>
        /// True when a ray from the vertex at direction degrees (as SegmentStr.get_approxAngle
        /// gives it, -180 to 180) lies strictly inside this angle. Needs topDraw and the segments of
        /// both sides in the drawing.
        /// </summary>
        public bool angIsInBetween(double direction)
        {
            double left = sideDirection(leftPoint);
            double right = sideDirection(rightPoint);
            double span = normalize(right - left);
            double toRay = normalize(direction - left);
            // The angle is the turn of less than 180 degrees between its sides.
            if (span > 180)
            {
                span = 360 - span;
                toRay = normalize(left - direction);
            }
            return toRay > 0 && toRay < span;
        }

        private double sideDirection(string point)
        {
            SegmentStr side = topDraw.get_segment(topDraw.gD.getSegmentId(point + pivotPoint));
            return side.get_approxAngle(pivotPoint);
        }

        private static double normalize(double degrees)
        {
            degrees %= 360;
            return degrees < 0 ? degrees + 360 : degrees;
        }
    }

    /// <summary>
    /// One numbered line of a drawing's proof, with the ids (as text) of the lines it uses.
    /// </summary>
    internal class ProofStep
    {
        public int id;
        public string statement = "";
        public string reason = "";
        public string explanation = "";
        public ArrayList uses = new ArrayList();

        public void addUse(string stepId)
        {
            uses.Add(stepId);
        }
    }

    /// <summary>
    /// A segment related to another (parallel, perpendicular, bisector), by name, with the proof
    /// step that shows it.
    /// </summary>
    internal class SegStepPair
    {
        public string name = "";
        public int stepId;
    }

    /// <summary>
    /// A measure of a segment or angle found at a proof step, with the angles that add up to it.
    /// </summary>
    internal class MeasureData
    {
        public PolyStr mval;
        public int stepId;
        public string angles;
        public int index;
        public string angleAddition;

        public MeasureData(string val, int stepId, string angles, int index, string angleAddition)
        {
            this.mval = new PolyStr(val);
            this.stepId = stepId;
            this.angles = angles;
            this.index = index;
            this.angleAddition = angleAddition;
        }
    }

    /// <summary>
    /// An equation about a measure, with the proof step it comes from.
    /// </summary>
    internal class MeasureEquation
    {
        public string equation;
        public int stepId;

        public MeasureEquation(string equation, int stepId)
        {
            this.equation = equation;
            this.stepId = stepId;
        }
    }

    /// <summary>
    /// A side of a TriangleStr: its name (two vertex names) and length; "" when unknown.
    /// </summary>
    internal class TriangleSide
    {
        public string sideName;
        public string length;

        public TriangleSide(string sideName, string length)
        {
            this.sideName = sideName;
            this.length = length;
        }
    }

    /// <summary>
    /// An angle of a TriangleStr: its vertex name and value in degrees; "" when unknown.
    /// </summary>
    internal class TriangleAngle
    {
        public string angleName;
        public string value;

        public TriangleAngle(string angleName, string value)
        {
            this.angleName = angleName;
            this.value = value;
        }
    }
}
