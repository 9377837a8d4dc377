using Solver.Equations;
using Solver.BasicMath;
using Solver.Input;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Solver
{
    /// <summary>
    /// This class handles all the methods relateing to Dalton's Law. The constructor takes input exactly like
    /// we would see in a problem and turns it into something we can use.
    /// e.g.
    /// 79% N2 21% 02 
    /// 1 atm
    /// </summary>
    class DaltonsLaw {
        public string _str;
        public string pressure;

        public Hashtable percentages = new Hashtable();

        /* Constructor 
        * @param (String) str = string. This must be formatted in the way describe above,
        * i.e "**** Gas, **** Gas, ***** Gas \n ****** Units". */
        public DaltonsLaw(string str) {
            _str = str;

            //To work with the partial pressures and percentages we want,
            //we will make a new equation string array
            EquationSystemStr problemStr = new EquationSystemStr(_str.Replace(" of ", " "));
            IList<EquationStr> eqStrList = problemStr.getAllEq(); 

            //find percentages and save them in the percentages hashtable
            foreach (EquationStr eqStr in eqStrList)
            {
                if (eqStr.hasPercent) {
                    // Each percent entry is split on spaces: the second word becomes the gas name
                    // (key) and the first the share (value), so "79% N2" stores N2 -> "79%". A
                    // repeated gas name makes Hashtable.Add throw.
                    percentages.Add(eqStr.str.Split(" ".ToCharArray())[1], eqStr.str.Split(" ".ToCharArray())[0]);
                }
                else {
                    // Every entry without a percent is taken as the total pressure, so with
                    // several the last one wins. "mm" is wrapped in '#' and spaces are removed, so
                    // "1 atm" becomes "1atm".
                    pressure = eqStr.str.Replace("mm", "#mm#").Replace(" ","");
                }
            }
        }

        /* Method to find the unknown partial pressures
        * @return (string holder) - a set of step that shows all the steps required to find the unknown
        * partial pressure */
        public StepHolder findPartialPressures() {
            StepHolder final = new StepHolder();

            // Hashtable enumeration order is unspecified, so the gases' steps need not follow
            // input order. With no percentages, an empty holder is returned.
            foreach (String name in percentages.Keys) {
                final.endPoly = " pressure of " + name;
                StepHolder adding = new StepHolder();
                StepHolder simplifyTwoPressures = new StepHolder();

                // The expression is share times total, e.g. "79%*1atm".
                adding.add(Convert.ToString(percentages[name]) + "*" + pressure, "Dalton's Law states that when a gas is made up of a mixture of different gases, the total pressure of the mixture is equal to the sum of the partial pressures of the components.");
                final.merge(adding);

                simplifyTwoPressures.merge(new UnitSimplify(Convert.ToString(percentages[name]) + "*" + pressure, new ProblemInfo()).Simplify());
                simplifyTwoPressures.CreateMoreSteps("Simplify the expression.");
                final.merge(simplifyTwoPressures);
            }


            return final;
        }
    }
}
