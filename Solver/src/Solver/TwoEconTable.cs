/*
 * Holds the problem text and a DataTable built from it, for questions with two economics tables.
 * It follows the same construction as EconTable.
 */
using System;


namespace Solver
{
    class TwoEconTable
    {
        public Input.ProblemInfo _probInfo;
        public DataTable data;
        public string _str = "";

        public TwoEconTable(string str, Input.ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;

            //#table*q, 5, -5p+250,0, 30, -5p+200,0# C=(Fixed Cost/Number of Units)-110+q^2+4q^3

            //#table^x, 1, Q=-5p+250, 3, Q=-5p+200# 


            string cleaned = _str.Replace("<Z>table,","").Replace("<z>","");
            EquationSystemStr esEcon = new EquationSystemStr(cleaned);
            string fromDataStr = "";
            for (int i = 1; i <= esEcon.getAllEq().Count - 1; i++)
            {
                Equations.EquationStr eq = esEcon.get_equation(i);
                fromDataStr = fromDataStr + eq.str + ",";
            }
            fromDataStr = fromDataStr.TrimEnd(',');

            // The DataTable receives the unmodified str, not the cleaned text.
            data = new DataTable(str, _probInfo);
        }

        public StepHolder marginalBenefit()
        {
            return new StepHolder();
        }
    }
}
