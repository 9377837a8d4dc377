/*
 * Wraps a parsed point list with conversions used in point and table problems. SortPoints orders
 * the stored points by the numeric value of x. ChangeToXyTable builds on that order to emit a
 * two-row table string, and ChangeTableToPoints reads such a table back into a point string.
 * graphPoints works on a list passed in rather than the stored one, writing plotting steps and the
 * input for a graph. It uses the stored ProblemInfo when it simplifies mixed coordinates.
 */
using System;
using System.Collections.Generic;
using Solver.Core;
using Solver.Input;

namespace Solver.Points
{
    class PointListOper
    {
        private readonly PointListStr _cPointListStr;
        private readonly ProblemInfo _cProbInfo;

        internal PointListOper(string initStr, ProblemInfo probInfo)
        {
           
            _cPointListStr = new PointListStr(initStr);
            _cProbInfo = probInfo;
        }
        public string ChangeToXyTable()
        {
            return ChangeToXyTable("", "");
        }

        public PointListStr SortPoints()
        {
            // Keys are x values as decimals, so points sort by value, and points sharing an x are
            // joined into one entry in input order. Example: (3,1),(1,2),(3,5) gives keys 1 and 3
            // and the string "(1,2),(3,1),(3,5)", which is reparsed into a new PointListStr.
            var sortedDict = new SortedDictionary<double, string>();

            string temp = "";
            foreach (PointStr pStr in _cPointListStr.GetAllPoints)
            {
                if (!(sortedDict.ContainsKey((new ExprStr(pStr.X.str)).toDecimal())))
                {
                    sortedDict.Add((new ExprStr(pStr.X.str)).toDecimal(), pStr.Str);
                }
                else
                {
                    sortedDict[(new ExprStr(pStr.X.str)).toDecimal()] = sortedDict[(new ExprStr(pStr.X.str)).toDecimal()] + "," + pStr.Str;
                }
            }

            foreach (var key in sortedDict.Keys)
            {
                temp += sortedDict[key] + ",";
            }
            temp = temp.TrimEnd(',');

            return new PointListStr(temp);
        }
        /// <summary>
        /// Coordinates for which hasDecimal holds are rounded to three places; others are copied as
        /// written. With no variable or function name the result reads
        /// "&lt;Z&gt;table,x,1,3:y,2,5&lt;z&gt;"; with var "t" and funcName "f" it reads
        /// "&lt;Z&gt;table,t,1,3:f(t),2,5&lt;z&gt;".
        /// </summary>
        public string ChangeToXyTable(string var, string funcName)
        {
            var result = "";
            var xVal = "";
            var yVal = "";

            foreach (PointStr pStr in SortPoints().GetAllPoints)
            {
                if (pStr.X.hasDecimal())
                {
                    xVal += Math.Round(new ExprStr(pStr.X.str).toDecimal(), 3) + ",";
                }
                else
                {
                    xVal = xVal + pStr.X.str + ",";
                }

                if (pStr.Y.hasDecimal())
                {
                    yVal += Math.Round(new ExprStr(pStr.Y.str).toDecimal(), 3) + ",";
                }
                else
                {
                    yVal = yVal + pStr.Y.str + ",";
                }
            }

            xVal = xVal.TrimEnd(',');
            yVal = yVal.TrimEnd(',');

            if (var == "" || funcName == "")
            {
                result = "<Z>table,x," + xVal + ":y," + yVal + "<z>";
            }
            else
            {
                result = "<Z>table," + var + "," + xVal + ":" + funcName + "(" + var + ")," + yVal + "<z>";
            }

            return result;
        }
        public string ChangeTableToPoints(string table)
        {
            var result = "";
            // Turning "table," into ":" makes "<Z>table,x,1,3:y,2,5<z>" split into "<Z>", "x,1,3"
            // and "y,2,5<z>". The labels and closing tag are then stripped, leaving "1,3" and
            // "2,5".
            var xVal = table.Replace("table,", ":").Split(':')[1].Replace("x,", "");
            var yVal = table.Replace("table,", ":").Split(':')[2].Replace("y,", "").Replace("<z>", "");

            var xPoly = new PolyStr(xVal);
            var yPoly = new PolyStr(yVal);
            var xValArray = new System.Collections.ObjectModel.Collection<string>();
            var yValArray = new System.Collections.ObjectModel.Collection<string>();

            foreach (var item in xVal.Split(','))
            {
                xValArray.Add(item);
            }

            foreach (var item in yVal.Split(','))
            {
                yValArray.Add(item);
            }

            // Values are paired by position and the loop runs over the x count, so "1,3" and "2,5"
            // become "(1,2),(3,5)".
            for (int i = 0; i < xValArray.Count; i++)
            {
                result += ",(" + xValArray[i] + "," + yValArray[i] + ")";
            }

            result = result.TrimStart(',');

            return result;
        }
        public StepHolder graphPoints(PointListStr pList)
        {
            var result = new StepHolder();
            //plot the points
            foreach (PointStr pStr in pList.GetAllPoints)
            {
                // The direction comes from each coordinate's sign and the distance from the
                // coordinate without its leading operator. "unit" stays singular only when isOne
                // holds, so (-2,1) reads "move left #2# units and up #1# unit".
                result.add(pStr.Str, "To plot #" + pStr.Str + "# , start at the origin #(0,0)# and move " +
                    (pStr.X.isNegative ? "left " : "right ") + "#" + pStr.X.removeFrontOper() + "# unit" + (pStr.X.isOne() ? "" : "s") +
                    " and " + (pStr.Y.isNegative ? "down " : "up ") + "#" + pStr.Y.removeFrontOper() + "# unit" + (pStr.Y.isOne() ? "" : "s") + ".");
            }
            //replace mixed coordinates with their simplified values
            string graph = "";
            // graph keeps mixed points as written. Eq holds the same points with mixed coordinates
            // replaced by the last form PolyOper's simplify gives. Eq becomes graphInput with
            // ")_(" between points.
            string Eq = "";
            foreach (PointStr pStr in pList.GetAllPoints)
            {
                if ((new CompoundPolyStr(pStr.X.str)).hasMixed() || (new CompoundPolyStr(pStr.Y.str)).hasMixed())
                {
                    graph = graph + pStr.Str + ",";
                    string simplified = pStr.Str;
                    if ((new CompoundPolyStr(pStr.X.str)).hasMixed())
                    {
                        simplified = simplified.Replace(pStr.X.str, (new PolyOper(pStr.X.str,_cProbInfo)).simplify(false).last);
                    }
                    if ((new CompoundPolyStr(pStr.Y.str)).hasMixed())
                    {
                        simplified = simplified.Replace(pStr.Y.str, (new PolyOper(pStr.Y.str,_cProbInfo)).simplify(false).last);
                    }
                    Eq = Eq + simplified + ",";
                }
                else
                {
                    graph = graph + new PointStr(pStr.Str).Point+ ",";
                    // The plain point is appended to Eq, keeping simplified entries added for
                    // earlier mixed points.
                    Eq = Eq + new PointStr(pStr.Str).Point + ",";
                }

            }
            graph = graph.TrimEnd(',');
            Eq = Eq.TrimEnd(',');
            result.add(graph, "List the points below:");
            result.graphInput = Eq.Replace("),(", ")_(");
            return result;
        }
    }

}
