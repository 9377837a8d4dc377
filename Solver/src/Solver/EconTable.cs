/*
 * Builds step-by-step explanations for economics questions over a table of x and y values. The
 * constructor hands the problem text to a DataTable, which the other methods use to read labels
 * and to look up y for a given x. Opportunity cost and price elasticity are each worked for one
 * range written "a to b", or for every range in a list when the type is "All". Each result is a
 * StepHolder that merges a formula step with the simplification steps produced by Core.PolyOper.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;


namespace Solver
{
    class EconTable
    {
        public Input.ProblemInfo _probInfo;
        public DataTable data;
        public string _str = "";

        public EconTable(string str, Input.ProblemInfo probInfo)
        {
            _str = str;
            _probInfo = probInfo;
//#table>x, 5, P, 30, Q,# y=x^2,20
//#table>x, 1, Q, 2, Q,3,Q# y=2x,20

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
        
        public StepHolder oppCost(string type, System.Collections.ArrayList all)
        {
            StepHolder one = new StepHolder();
            if (type == "All")
            {
                // The bound Count-2 stops one short of the end, so the last entry of all is never
                // worked. Each entry must itself be a range written as "a to b".
                for (int i = 0; i <= all.Count - 2; i++)
                {
                    one.merge(oppCostOnce(Convert.ToString(all[i]), true, i));
                }
            }
            else
            {
                one.merge(oppCostOnce(type, false, -1));
            }
            return one;
        }

        public StepHolder oppCostOnce(string type, bool all, int i)
        {
            StepHolder step = new StepHolder();
            StepHolder two = new StepHolder();

            // For "5 to 30", split holds "5" and "30". Text without " to " leaves a single
            // element, and split[1] then throws IndexOutOfRangeException.
            string[] split = Regex.Split(type, " to ");

            step.startPoly = "Opportunity Cost (" + type+ ")=";
            // The symbolic form uses the table's own labels, for example y(5 x)-y(30 x).
            step.add(data.yLabel+"("+ split[0] + " " + data.xLabel + ")-"+data.yLabel+"(" + split[1] +" "+data.xLabel+ ")", "Opportunity cost is the cost related to the next-best choice available to someone who has picked among several mutually exclusive choices.");
            // If the table gives y=20 at x=5 and y=12 at x=30, this step reads "20-12", which
            // PolyOper then simplifies to 8.
            two.add(data.getYforX(split[0]) + "-" + data.getYforX(split[1]), "Substitute in the values from the table.");
            two.merge(new Core.PolyOper(two.rightSide(), _probInfo).simplify(false));

            // In an "All" run, CreateMoreSteps is applied only from the second range on, so the
            // first range keeps its steps as they are.
            if ((all) && (i != 0))
            {
                two.CreateMoreSteps("Substitute the values and simplify.");
            }

            step.merge(two);


            return step;
        }
        public StepHolder oppCostOnce(string type, bool all)
        {
            return oppCostOnce(type, all, -1);
        }
        #region elasticity

        public StepHolder elasticity(string type, System.Collections.ArrayList all)
        {
            StepHolder one = new StepHolder();
            if (type == "All")
            {
                for (int i = 0; i <= all.Count - 2; i++)
                {
                    one.merge(elasticityOnce(Convert.ToString(all[i]), true, i));
                }
            }
            else
            {
                one.merge(elasticityOnce(type, false, -1));
            }
            return one;
        }

        /// <summary>
        /// Uses the midpoint method: each change is divided by the average of its two end values.
        /// </summary>
        public StepHolder elasticityOnce(string type, bool all, int i)
        {
            StepHolder step = new StepHolder();
            StepHolder two = new StepHolder();

            string[] split = Regex.Split(type, " to ");

            string strYLow = data.getYforX(split[0]);
            string strYHigh = data.getYforX(split[1]);
            string strXLow = split[0];
            string strXHigh = split[1];

            step.startPoly = "Elasticity  (" + type + ")= ";
            step.add("dQ/(%dP) = (dQ/Q「ave」)/(dP/P「ave」)", "The price elasticity of demand is the percentage change in quanitity demanded over the percentage change in price.");
            
            step.startPoly = "Q「ave」=";
            data.allYStr(strYLow, strYHigh); 
            StepHolder aveQStep = new StepHolder();
            aveQStep.add("(" + strYLow + "+" + strYHigh + ")/2", "Find the average quantity.");
            aveQStep.merge(new Core.PolyOper(aveQStep.last, _probInfo).simplify(false));
            aveQStep.CreateMoreSteps("Find the average quantity over the range.");
            step.merge(aveQStep);

            step.startPoly = "P「ave」=";
            // The average price starts from DataListOper.Mean over the x values in the range, and
            // the midpoint formula steps are then added after it.
            Lists.DataListOper dataList = new Lists.DataListOper(data.allXStr(strXLow, strXHigh), _probInfo);
            StepHolder avePStep = dataList.Mean();
            avePStep.add("(" + strXLow + "+" + strXHigh + ")/2", "Find the average price.");
            avePStep.merge(new Core.PolyOper(avePStep.last, _probInfo).simplify(false));
            avePStep.CreateMoreSteps("Find the average price over the range.");
            step.merge(avePStep);

            step.startPoly = "Elasticity  (" + type + ")= ";
            // The price difference is written low minus high, while the quantity difference is
            // high minus low. With x 1 to 3 and y 10 to 6: ((6-10)/8)/((1-3)/2) = -0.5/-1 = 0.5.
            string expr = "((" + strYHigh + "-" + strYLow + ")/" + aveQStep.last + ")/" + "((" + strXLow + "-" + strXHigh + ")/" + avePStep.last + ")";
            step.add(expr, "Substitute in the known value.");

            two = new Core.PolyOper(expr, _probInfo).simplify(false);
            // Adds the decimal form of the simplified result as the final step.
            two.add(two.toPolyStr().toDecimalStr(),"Simplify.");
            two.CreateMoreSteps("Simplify.");

            step.merge(two);

            return step;
        }
        public StepHolder elasticityOnce(string type, bool all)
        {
            return elasticityOnce(type, all, -1);
        }
        #endregion

        public StepHolder marginalCost()
        {
            StepHolder step = new StepHolder();


            return step;
        }
        
        public StepHolder marginalBenefit()
        {
            return new StepHolder();
        }
    }
}
