/*
 * Holds one triangle parsed from a comma-separated markup string and answers geometry lookups on
 * it. The constructor strips the markers, splits on commas and stores three angle values, three
 * side lengths and three vertex names in Hashtables keyed by fixed letters (A, B, C) and side keys
 * (AC, CB, AB). str() writes them back in the same field order. The right-triangle helpers find
 * the hypotenuse from which angle value is the string "90", and choose legs and angles relative to
 * it through hypotenuseKey. Values stay strings throughout, with an empty string marking an
 * unknown, and setAngle and setSide change the tables in place, so later lookups see the new
 * values.
 */
namespace Solver
{
    using System.Collections;
    using System;
    using System.Collections.Generic;
    using Solver.Solver2.Explanations;

    internal class TriangleStr
    {
        /// <summary>
        /// The lookups read these tables through Convert.ToString, so a missing key or a null value
        /// reads as an empty string, i.e. unknown.
        /// </summary>
        private readonly Hashtable _angles = new Hashtable();
        private readonly Hashtable _angleName = new Hashtable();
        private readonly Hashtable _len = new Hashtable();
        /// <summary>
        /// Maps each angle and side key, plus A2, B2 and C2, to a fixed string set in the
        /// constructor; inside this class only the ids property reads it.
        /// </summary>
        private readonly Hashtable _ids = new Hashtable();

        /// <summary>
        /// A field containing "&lt;P&gt;" anywhere is stored as empty, i.e. unknown; any other
        /// field is kept as is, including surrounding spaces.
        /// </summary>
        private string cleanIn(string ins) {
            if (ins.IndexOf("<P>") >= 0) {
                return "";
            } else {
                return ins;
            }

        }

        public TriangleStr(string ins)
        {
            // Because "triangle" is removed first, input of the form "<G>triangle,..." leaves a
            // leading comma, so field 0 is empty and the data starts at index 1. TrimStart only
            // removes a '+' at the very start of what remains.
            string triangleStr =
                ins.Replace("triangle", "").TrimStart('+').Replace("<G>", "").Replace("<g>", "").Replace("^+o^", "").Replace(
                    "^o^", "").Replace("^(o)^", "");
            // E.g. "<G>triangle,30,90,60,,,5,P,Q,R,<g>" becomes ",30,90,60,,,5,P,Q,R," and splits
            // into 11 parts: angles A=30, C=90, B=60, lengths AC and CB empty, AB=5, names P, Q,
            // R. With fewer than ten parts the indexing below throws.
            var strSplit = triangleStr.Split(',');
            // Angle values are keyed by the letters A, C and B, the same keys get_angle and str()
            // look up, whatever the vertex-name fields read.
            _angles.Add("A", cleanIn(strSplit[1]));
            _angles.Add("C", cleanIn(strSplit[2]));
            _angles.Add("B", cleanIn(strSplit[3]));
            // Side keys are the fixed pairs AC, CB and AB; CB is written with C first and must be
            // looked up exactly that way, since "BC" finds nothing.
            _len.Add("AC", cleanIn(strSplit[4]));
            _len.Add("CB", cleanIn(strSplit[5]));
            _len.Add("AB", cleanIn(strSplit[6]));
            _angleName.Add("A", cleanIn(strSplit[7]));
            _angleName.Add("C", cleanIn(strSplit[8]));
            _angleName.Add("B", cleanIn(strSplit[9]));
            _ids.Add("A", "387");
            _ids.Add("B", "388");
            _ids.Add("C", "1114");
            _ids.Add("AC", "389");
            _ids.Add("CB", "390");
            _ids.Add("AB", "391");
            _ids.Add("A2", "1156");
            _ids.Add("B2", "1157");
            _ids.Add("C2", "1158");
        }

        public bool isRight
        {
            get
            {
                // Compares strings, so only exactly "90" counts; "90.0" or " 90" does not make the
                // triangle right.
                return get_angle("C").value == "90" || get_angle("B").value == "90" || get_angle("A").value == "90";
            }
        }

        public string str()
        {
            // Writes fields in the constructor's order with a trailing comma before <g>. Fed back
            // to the constructor, this gives an extra empty last part and the same nine values, as
            // long as no value contains a comma or one of the stripped markers.
            return
                "<G>triangle," +
                Convert.ToString(_angles["A"]) +
                "," +
                Convert.ToString(_angles["C"]) +
                "," +
                Convert.ToString(_angles["B"]) +
                "," +
                Convert.ToString(_len["AC"]) +
                "," +
                Convert.ToString(_len["CB"]) +
                "," +
                Convert.ToString(_len["AB"]) +
                "," +
                Convert.ToString(_angleName["A"]) +
                "," +
                Convert.ToString(_angleName["C"]) +
                "," +
                Convert.ToString(_angleName["B"]) +
                "," +
                "<g>";
        }

        /// <summary>
        /// Side a is the one opposite angle A, so a takes the CB length, b the AC length and c the
        /// AB length.
        /// </summary>
        public List<Explanation> angleSideList()
        {
            var a = new List<Explanation>();
            a.Add(new Explanation("{0}", new object[] { "A=" + get_angle("A").value }));
            a.Add(new Explanation("{0}", new object[] { "B=" + get_angle("B").value }));
            a.Add(new Explanation("{0}", new object[] { "C=" + get_angle("C").value }));
            a.Add(new Explanation("{0}", new object[] { "a=" + get_opposite("A").length }));
            a.Add(new Explanation("{0}", new object[] { "b=" + get_opposite("B").length }));
            a.Add(new Explanation("{0}", new object[] { "c=" + get_opposite("C").length }));
            return a;
        }
        public int knownSideCount()
        {
            int r = 0;
            // Counts every entry in _len, including keys added through setSide; a null value
            // counts as unknown because Convert.ToString turns it into an empty string.
            foreach (string k in _len.Keys)
            {
                if (Convert.ToString(_len[k]) != "")
                    r++;
            }
            return r;
        }

        /// <summary>
        /// Iterates the stored angle keys, i.e. the letters, and looks each one up again
        /// through get_angle.
        /// </summary>
        public int knownAngleCount()
        {
            int r = 0;
            foreach (string k in _angles.Keys)
            {
                if (get_angle(k).value != "")
                    r++;
            }
            return r;

        }

        /// <summary>
        /// Returns the leg that touches the given vertex but is not the hypotenuse, named by its
        /// fixed side key. E.g. with C = 90, hypotenuseKey is AB, so angle A gives AC and angle B
        /// gives CB. Any key other than A, B or C gives an empty side.
        /// </summary>
        public TriangleSide get_adjacent(string angleKey)
        {
            if (angleKey == "A")
            {
                if (hypotenuseKey == "AC")
                {
                    return new TriangleSide("AB", Convert.ToString(_len["AB"]));
                }
                return new TriangleSide("AC", Convert.ToString(_len["AC"]));
            }
            if (angleKey == "B")
            {
                if (hypotenuseKey == "AB")
                {
                    return new TriangleSide("CB", Convert.ToString(_len["CB"]));
                }
                return new TriangleSide("AB", Convert.ToString(_len["AB"]));
            }
            if (angleKey == "C")
            {
                if (hypotenuseKey == "AC")
                {
                    return new TriangleSide("CB", Convert.ToString(_len["CB"]));
                }
                return new TriangleSide("AC", Convert.ToString(_len["AC"]));
            }
            return new TriangleSide("", "");
        }

        /// <summary>
        /// The name is built from the stored vertex names, so with names P (A), Q (C) and R (B),
        /// angle A gives "QR", while the length always comes from the fixed key CB.
        /// </summary>
        public TriangleSide get_opposite(string angleKey)
        {
            if (angleKey == "A")
            {
                return new TriangleSide(angleNameStr("C") + angleNameStr("B"), len("CB"));
            }
            if (angleKey == "B")
            {
                return new TriangleSide(angleNameStr("A") + angleNameStr("C"), len("AC"));
            }
            if (angleKey == "C")
            {
                return new TriangleSide(angleNameStr("A") + angleNameStr("B"), len("AB"));
            }
            return new TriangleSide("", "");
        }

        public TriangleSide hypotenuse
        {
            // Checks A before B and falls back to AB, so AB is returned both when C is 90 and when
            // no angle is 90.
            get
            {
                if (get_angle("A").value == "90")
                {
                    return new TriangleSide(angleNameStr("C") + angleNameStr("B"), len("CB"));
                }
                if (get_angle("B").value == "90")
                {
                    return new TriangleSide(angleNameStr("A") + angleNameStr("C"), len("AC"));
                }
                return new TriangleSide(angleNameStr("A") + angleNameStr("B"), len("AB"));
            }
        }

        /// <summary>
        /// The hypotenuse under its fixed side key (CB, AC or AB), chosen as in hypotenuse; the
        /// leg lookups compare this key, which does not depend on the vertex names.
        /// </summary>
        private string hypotenuseKey
        {
            get
            {
                if (get_angle("A").value == "90")
                {
                    return "CB";
                }
                if (get_angle("B").value == "90")
                {
                    return "AC";
                }
                return "AB";
            }
        }

        /// <summary>
        /// These accessors read through Convert.ToString, so an unknown letter or side key returns
        /// an empty string instead of throwing. A null key throws, because the Hashtable indexer
        /// rejects it.
        /// </summary>
        public string angleNameStr(string letter)
        {
            return Convert.ToString(_angleName[letter]);
        }

        public string anglesStr(string letter)
        {
            return Convert.ToString(_angles[letter]);
        }

        public string len(string side)
        {
            return Convert.ToString(_len[side]);
        }

        /// <summary>
        /// Maps a side key to the angle at the vertex that the side does not touch; the angle's
        /// name is the stored vertex name.
        /// </summary>
        public TriangleAngle get_oppAngle(string side)
        {
            if (side == "CB")
            {
                return new TriangleAngle(angleNameStr("A"), anglesStr("A"));
            }
            if (side == "AC")
            {
                return new TriangleAngle(angleNameStr("B"), anglesStr("B"));
            }
            if (side == "AB")
            {
                return new TriangleAngle(angleNameStr("C"), anglesStr("C"));
            }
            return new TriangleAngle("", "");
        }

        /// <summary>
        /// For a leg, the acute angle at its other end, i.e. the one that is not the right angle.
        /// The choice depends on the hypotenuse key in the same way as get_adjacent.
        /// </summary>
        public TriangleAngle get_adjAngle(string side)
        {
            // E.g. with C = 90 (hypotenuseKey AB), leg CB gives angle B and leg AC gives angle A.
            if (side == "CB")
            {
                if (hypotenuseKey == "AC")
                {
                    return new TriangleAngle(angleNameStr("C"), anglesStr("C"));
                }
                return new TriangleAngle(angleNameStr("B"), anglesStr("B"));
            }
            if (side == "AC")
            {
                if (hypotenuseKey == "AB")
                {
                    return new TriangleAngle(angleNameStr("A"), anglesStr("A"));
                }
                return new TriangleAngle(angleNameStr("C"), anglesStr("C"));
            }
            if (side == "AB")
            {
                if (hypotenuseKey == "AC")
                {
                    return new TriangleAngle(angleNameStr("A"), anglesStr("A"));
                }
                return new TriangleAngle(angleNameStr("B"), anglesStr("B"));
            }
            return new TriangleAngle("", "");
        }

        /// <summary>
        /// For "A" this returns angle B; every other key, including "B" and "C", returns angle A.
        /// </summary>
        public TriangleAngle get_otherAngle(string angleKey)
        {
            if (angleKey == "A")
            {
                return get_angle("B");
            }
            return get_angle("A");
        }

        /// <summary>
        /// Given one leg, returns the other leg. It relies on the same hypotenuse key comparison
        /// as get_adjacent.
        /// </summary>
        public TriangleSide get_otherSide(string side)
        {
            // With C = 90, CB gives AC and AC gives CB. An unknown side gives an empty name and
            // length, since len("") finds no entry.
            if (side == "CB")
            {
                if (hypotenuseKey == "AC")
                {
                    return new TriangleSide("AB", len("AB"));
                }
                return new TriangleSide("AC", len("AC"));
            }
            if (side == "AC")
            {
                if (hypotenuseKey == "AB")
                {
                    return new TriangleSide("CB", len("CB"));
                }
                return new TriangleSide("AB", len("AB"));
            }
            if (side == "AB")
            {
                if (hypotenuseKey == "AC")
                {
                    return new TriangleSide("CB", len("CB"));
                }
                return new TriangleSide("AC", len("AC"));
            }
            return new TriangleSide("", len(""));
        }

        public TriangleSide get_sides(string sideKey)
        {
            // Any key is accepted; one absent from _len gives an empty length.
            return new TriangleSide(sideKey, len(sideKey));
        }

        public bool hasAngleDefined
        {
            get
            {
                bool any = false;
                // Iterates the live key set, so an angle key added through setAngle counts too.
                foreach (var key in _angles.Keys)
                {
                    if (anglesStr(Convert.ToString(key)) != "")
                    {
                        any = true;
                    }
                }
                return any;
            }
        }

        public bool hasOneAngleDefined
        {
            get
            {
                int count = 0;
                foreach (var key in _angles.Keys)
                {
                    if (anglesStr(Convert.ToString(key)) != "")
                    {
                        count = count+1 ;
                    }
                }
                // True only for exactly one non-empty angle; zero, two or three give false.
                return count == 1;
            }
        }

        public bool hasSideDefined
        {
            get
            {
                bool any = false;
                foreach (var key in _len.Keys)
                {
                    if (len(Convert.ToString(key)) != "")
                    {
                        any = true;
                    }
                }
                return any;
            }
        }

        public bool hasOneSideDefined
        {
            get
            {
                int count = 0;
                foreach (var key in _len.Keys)
                {
                    if (len(Convert.ToString(key)) != "")
                    {
                        count=count+1;
                    }
                }
                // True only for exactly one non-empty length, counting any side keys added through
                // setSide.
                return count == 1;
            }
        }

        public TriangleAngle get_angle(string angleKey)
        {
            return new TriangleAngle(angleNameStr(angleKey), anglesStr(angleKey));
        }

        public Hashtable ids
        {
            get
            {
                // Returns the stored table itself, not a copy, so changes made through it affect
                // this instance; the same holds for lengths, angles and angleName.
                return _ids;
            }
        }

        public Hashtable lengths
        {
            get
            {
                return _len;
            }
        }

        public void setAngle(string ang, string value)
        {
            // Assigning through the indexer overwrites an existing letter and adds an unknown one,
            // and vertex names stay unchanged. An added key is counted by knownAngleCount and
            // hasAngleDefined, but str() never writes it.
            _angles[ang] = value;
        }

        public void setSide(string side, string value)
        {
            // As with setAngle, a new side key is added rather than rejected, and str() only
            // writes AC, CB and AB.
            _len[side] = value;
        }

        public Hashtable angles
        {
            get
            {
                return _angles;
            }
            set
            {
            }
        }

        public Hashtable angleName
        {
            get
            {
                return _angleName;
            }
        }

        public TriangleAngle getRightAngle()
        {
            // Checks A, then B, then C and keeps the last match, so if several angles read "90", C
            // wins over B and B over A, the reverse of the priority in hypotenuse. The name is the
            // letter key, not the stored vertex name, and with no match both name and value are
            // empty.
            var ra = new TriangleAngle("", "");
            if (get_angle("A").value == "90")
            {
                ra = new TriangleAngle("A", "90");
            }
            if (get_angle("B").value == "90")
            {
                ra = new TriangleAngle("B", "90");
            }
            if (get_angle("C").value == "90")
            {
                ra = new TriangleAngle("C", "90");
            }
            return ra;
        }
    }
}
