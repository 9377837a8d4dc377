/*
 * Splits the input into list items and one equation, solves the equation, and builds a grouped
 * frequency table from the list using the equation's solved right side.
 */
using System;
using Solver.Equations;
using Solver.Input;

namespace Solver.Lists
{
    internal class ListAndEquationOper
    {
        ListStr list;
        EquationStr equation;
        ProblemInfo pInfo;

        string listStr = "";
        public ListAndEquationOper(string str, ProblemInfo probInfo)
        {
            str = str.Replace("<N>", ",").Replace("<n>", "").Replace("ENDMIXED", "}").Replace("MIXED", "{");
            foreach (var item in str.Split(','))
            {
                if (item.Contains("="))
                {
                    equation = new EquationStr(item);
                    // Solves for the equation's first variable and re-parses the result; if
                    // several items contain '=', the last one wins.
                    equation = new EquationStr(new EquationOper(item, probInfo, equation.getVar(0)).Solve().lastOrOriginal(item));
                }
                else
                {
                    listStr += listStr == "" ? item : "," + item;
                }

            }

            list = new ListStr(listStr);
            pInfo = probInfo;
        }

        public StepHolder CreateGroupedFreqDistTable()
        {
            // Needs an '=' item in the input, or equation is still null; the right side must parse
            // as a 16-bit integer, or Convert.ToInt16 throws.
            return new DataListOper(listStr, pInfo).CreateGroupedFreqDistTable(false, Convert.ToInt16(equation.RightSide.str));
        }
    }
}
