/*
 * Builds step lists explaining facts about one chemical element, looked up by symbol in the
 * constructor and kept in CElem. Most methods start with the element's own problem step and then
 * add a value with its explanation. NumberOfNeutrons chains the rounded atomic mass, the
 * NumberOfProtons steps and an equation solved for N, while MassOfSingleAtom divides the atomic
 * mass by Avogadro's number and has PolyOper simplify it. ProbInfo is only passed on to those two
 * solver calls.
 */
using System;
using System.Linq;
using Solver.Chemistry;
using Solver2.Factors;
using Solver.Solver2.Explanations;

namespace Solver.Chemistry
{
    class ElementOper
    {
        public Element CElem;
        public Solver.Input.ProblemInfo ProbInfo;

        public ElementOper(string symbol, Solver.Input.ProblemInfo pInfo)
        {
            CElem = new Element(symbol);
            ProbInfo = pInfo;
        }

        public StepHolder AtomicMass()
        {
            StepHolder sHolder = new StepHolder() {CElem.GetElementProbStep()};

            sHolder.add(Convert.ToString(CElem.atomicMass),
                    "Find the atomic mass which is located near the element's symbol.  This number represents the number of grams in one mole of the element.");

            return sHolder;
        }
        public StepHolder AtomicNumber()
        {
            StepHolder sHolder = new StepHolder() {CElem.GetElementProbStep()};

            sHolder.add(Convert.ToString(CElem.atomicNumber),
                    "Find the atomic number which is located above the element's symbol.  This number is equal to the number of protons and electrons in the atom.");

            return sHolder;
        }

        public StepHolder NumberOfProtons()
        {
            StepHolder sHolder = new StepHolder();
            sHolder.Add(CElem.GetElementProbStep());
            
            // In the template {0} is filled with the atomic number and {1} with the symbol wrapped
            // as a Variable; the element name is lower-cased into the sentence.
            var explanation = new Explanation(
                "To find the number of protons in " + CElem.name.ToLower() + ", first locate the element on the periodic table. " +
                "Next, find the atomic number which is located above the element's symbol. " +
                "Since  " + CElem.name.ToLower() + "'s atomic number is {0}, {1} has {0} protons.",
                CElem.atomicNumber, new Variable(CElem.symbol));
            
            // Only an atomic number of exactly 1 takes the singular word; any other value, 0
            // included, takes the plural.
            if (CElem.atomicNumber == 1)
                sHolder.Add(new ProbStep {explanation, new Explanation("{0} proton", CElem.atomicNumber) });
            else
                sHolder.Add(new ProbStep {explanation, new Explanation("{0} protons", CElem.atomicNumber) });


            return sHolder;
        }

        public StepHolder NumberOfElectrons()
        {
            StepHolder sHolder = new StepHolder();
            sHolder.Add(CElem.GetElementProbStep());
            
            var explanation = new Explanation(
                "To find the number of electrons in " + CElem.name.ToLower() + ", first locate the element on the periodic table. " + 
                "Next, find the atomic number which is located above the element's symbol. " +
                "Since  " + CElem.name.ToLower() + "'s atomic number is {0}, {1} has {0} electrons.",
                CElem.atomicNumber, new Variable(CElem.symbol));

            // Same singular/plural choice as for protons.
            if (CElem.atomicNumber == 1)
                sHolder.Add(new ProbStep {explanation, new Explanation("{0} electron", CElem.atomicNumber) });
            else
                sHolder.Add(new ProbStep {explanation, new Explanation("{0} electrons", CElem.atomicNumber) });

            return sHolder;
        }

        public StepHolder NumberOfNeutrons()
        {
            StepHolder sHolder = new StepHolder();
            sHolder.Add(CElem.GetElementProbStep());

            string s = "The atomic weight is basically a measurement of the total number of particles in an atom's nucleus " + 
                "including both protons and neutrons.  So the first step is to locate the atomic mass on the periodic table, " + 
                "and round the value to the nearest whole number.";
            // Shows the raw atomic mass beside the rounded value that the neutron equation uses.
            sHolder.add(CElem.atomicMass + " round to " + CElem.atomicMassRound(), s);
            s = "The mass number is the number of particles in an atom's nucleus.  The nucleus is made up of protons and neutrons.";
            sHolder.add("Atomic Mass=Number of Protons+Number of Neutrons", s);

            // Merges the proton steps, which open with the element step again, before the neutron
            // equation is set up.
            sHolder.merge(NumberOfProtons());

            // For a rounded mass of 23 and atomic number 11 this builds "23=11+N", which
            // EquationOperCore solves for the variable N, giving 12.
            string aStr = CElem.atomicMassRound() + "=" + CElem.atomicNumber + "+N";
            sHolder.add(aStr, "Fill in the known values where #N# represents the number of neutrons.");
            sHolder.merge(new Solver.Equations.EquationOperCore(aStr, ProbInfo, "N", false, false, false, false, false, false).Solve());

            return sHolder;
        }

        public StepHolder ElectronConfig()
        {
            StepHolder sHolder = new StepHolder();

            string sS = "The electron configuration is the arrangement of electrons of an atom.  It concerns the way electrons are distributed " +
                "in the orbitals of the atom.  There are #4# orbital types (#s#,#p#,#d#,#f#) and up to #7# different energy levels where an electron may reside.";

            // The configuration text comes straight from the element data; unlike the count
            // methods, no element step precedes it.
            sHolder.add(CElem.electronConfig, sS);

            return sHolder;
        }

        public StepHolder MassOfSingleAtom()
        {
            StepHolder sHolder = new StepHolder();

            string sS = "To calculate the mass of a single atom, first look up the atomic mass of #" + CElem.symbol + "# from the periodic table. " +
                "This is also the mass in grams of 1 mole of #" + CElem.symbol + "#.";

            sHolder.add(Convert.ToString(CElem.atomicMass), sS);

            // Exponents are written between carets in this notation. With an atomic mass of 12 the
            // expression is "12/(6.022*10^23^)", about 1.99e-23 grams.
            string s = CElem.atomicMass + "/(6.022*10^23^)";
            sHolder.add(s, "Use Avogadro's number to find the mass of a single atom.");


            // PolyOper simplifies the quotient and CreateMoreSteps is given the heading text for
            // those steps before they are merged in.
            var subHolder = new Solver.Core.PolyOper(s, ProbInfo).simplify(false);
            subHolder.CreateMoreSteps("Simplify the expression.");
            sHolder.merge(subHolder);


            return sHolder;
        }
    }
}
