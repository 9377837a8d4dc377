/*
 * Parses a line segment written as up to two points plus an optional slope equation. The
 * constructor normalizes the separators and lets EquationSystemStr split the text into equations.
 * It then sorts each one: an equation with an equals sign that mentions m supplies the slope, the
 * first other entry becomes P1 and later ones become P2. The properties expose the normalized
 * text, the raw point strings and their PointStr forms.
 */
using System;
using Solver.Equations;

namespace Solver.Points
{
    class LineSegmentStr
    {

        private readonly PointStr _p1Str;
        private readonly PointStr _p2Str;

        private readonly string _str = "";
        private readonly string _p1 = "";
        private readonly string _p2 = "";
        private readonly string _m = "";

        public LineSegmentStr(string initStr)
        {
            // Normalization turns "[1,2]&[3,4]" into "(1,2),(3,4)". Both bracket styles and the
            // joiners "&", "and" and points written side by side all end up as comma-separated
            // points.
            initStr = initStr.Replace("[", "(").Replace("]", ")");
            initStr = initStr.TrimStart("+".ToCharArray());
            initStr = initStr.Replace(")(", "),(");
            initStr = initStr.Replace("&", "");
            initStr = initStr.Replace("and", ",");
            _str = initStr;
			// This runs after _str is saved, so Str and StrNoLabels keep the dash of "(1,2)-(3,4)"
			// while parsing sees two comma-separated points.
			initStr = initStr.Replace(")-(", "),(");
            var tempEqSys = new EquationSystemStr(initStr);
        	System.Collections.ObjectModel.Collection<EquationStr> tempCol = tempEqSys.getAllEq();
            foreach (var j in tempCol)
            {
                if (j.hasEqual & j.hasVariable("m"))
                {
                    _m = j.RightSide.str;
                }
                else if (_p1 == "")
                {
                    _p1Str = new PointStr(j.str);
                     _p1 =j.str ;
                }
                else
                {
                    // Every entry after P1 overwrites P2, so with three points the last one wins.
                    _p2Str = new PointStr(j.str);
                    _p2 = j.str;
                }
            }
        }

        public string StrNoLabels
        {
            get
            {
                var temp = _str;
                // Assumes P1 was parsed; a missing P2 is skipped.
                if (_p1Str.Label != "")
                {
                    temp = temp.Replace(_p1Str.Label, "");
                }
                if (_p2Str != null && _p2Str.Label != "")
                {
                    temp = temp.Replace(_p2Str.Label, "");
                }

                return temp;
            }
        }
        public string M
        {
            get { return _m; }
        }
        public string Str
        {
            get
            {
                return _str;
            }
        }
        public string P1
        {
            get { return _p1; }
        }
        public string P2
        {
            get { return _p2; }
        }
        public PointStr P1Str
        {
            get { return _p1Str; }
        }

        public PointStr P2Str
        {
            get { return _p2Str; }
        }
    }
}
