using System.Globalization;
using Solver.Core;
using Solver.Input;

namespace Solver
{
    /// <summary>Works on one molecule given by its formula, such as "H「2」O" or "Ca(OH)2".</summary>
    internal class MoleculeOper
    {
        private readonly Molecule cMolecule;
        private readonly ProblemInfo probInfo;

        public MoleculeOper(string ins, ProblemInfo pInfo)
        {
            // The coefficient, as in "2H2O", is not part of the molar mass.
            cMolecule = new Molecule(new Molecule(ins.Replace("「", "").Replace("」", "")).strNoCoef);
            probInfo = pInfo;
        }

        /// <summary>
        /// The molar mass: each element's atomic mass times its number of atoms, added. The last
        /// step is "formula=mass g", so its right side is the mass in grams per mole.
        /// </summary>
        public StepHolder moleMass()
        {
            StepHolder steps = new StepHolder();
            string sum = "";
            foreach (string symbol in cMolecule.getEachElemSym())
                sum += "+" + cMolecule.totalNumberOfElement(symbol) + "*" + new Element(symbol).atomicMass.ToString(CultureInfo.InvariantCulture);
            string formula = cMolecule.strFormatted();
            steps.add(sum, "Multiply the atomic mass of each element in #" + formula + "# by the number of its atoms, and add the products.");
            StepHolder total = new PolyOper(sum, probInfo).simplify(false);
            total.CreateMoreSteps("Add the masses of the elements.");
            steps.merge(total);
            string mass = total.lastOrOriginal(sum).TrimStart('+');
            steps.add(formula + "=" + mass + "g", "The molar mass of #" + formula + "# is #" + mass + "# grams per mole.");
            return steps;
        }
    }
}
