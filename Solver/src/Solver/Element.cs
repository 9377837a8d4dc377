/*
 * Looks up a chemical element by its symbol in a table of semicolon-separated rows with
 * comma-separated fields, and keeps its name, atomic number, mass and electronegativity in public
 * fields. The constructor fills those fields once, and the atomic number comes from the row's
 * position, so the table's order is what gives it. electronConfig derives the ground-state
 * configuration from atomicNumber and symbol: it fills subshells in FillOrder, then applies
 * ConfigExceptions. GetElementProbStep turns the fields into explanation lines, and ElemMolecule
 * builds one Element for each element token of a formula.
 */
using System;
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver
{
    /// <summary>
    /// A chemical element looked up by its symbol in the periodic table below. An unknown symbol
    /// gives atomic number and mass 0, which is how callers tell it is not an element.
    /// </summary>
    internal class Element
    {
        /// <summary>
        /// symbol,name,standard atomic weight,Pauling electronegativity (0 where none is defined),
        /// in order of atomic number.
        /// </summary>
        private const string PeriodicTable =
            "H,Hydrogen,1.008,2.20;He,Helium,4.0026,0;Li,Lithium,6.94,0.98;Be,Beryllium,9.0122,1.57;B,Boron,10.81,2.04;" +
            "C,Carbon,12.011,2.55;N,Nitrogen,14.007,3.04;O,Oxygen,15.999,3.44;F,Fluorine,18.998,3.98;Ne,Neon,20.180,0;" +
            "Na,Sodium,22.990,0.93;Mg,Magnesium,24.305,1.31;Al,Aluminum,26.982,1.61;Si,Silicon,28.085,1.90;P,Phosphorus,30.974,2.19;" +
            "S,Sulfur,32.06,2.58;Cl,Chlorine,35.45,3.16;Ar,Argon,39.948,0;K,Potassium,39.098,0.82;Ca,Calcium,40.078,1.00;" +
            "Sc,Scandium,44.956,1.36;Ti,Titanium,47.867,1.54;V,Vanadium,50.942,1.63;Cr,Chromium,51.996,1.66;Mn,Manganese,54.938,1.55;" +
            "Fe,Iron,55.845,1.83;Co,Cobalt,58.933,1.88;Ni,Nickel,58.693,1.91;Cu,Copper,63.546,1.90;Zn,Zinc,65.38,1.65;" +
            "Ga,Gallium,69.723,1.81;Ge,Germanium,72.630,2.01;As,Arsenic,74.922,2.18;Se,Selenium,78.971,2.55;Br,Bromine,79.904,2.96;" +
            "Kr,Krypton,83.798,3.00;Rb,Rubidium,85.468,0.82;Sr,Strontium,87.62,0.95;Y,Yttrium,88.906,1.22;Zr,Zirconium,91.224,1.33;" +
            "Nb,Niobium,92.906,1.6;Mo,Molybdenum,95.95,2.16;Tc,Technetium,98,1.9;Ru,Ruthenium,101.07,2.2;Rh,Rhodium,102.91,2.28;" +
            "Pd,Palladium,106.42,2.20;Ag,Silver,107.87,1.93;Cd,Cadmium,112.41,1.69;In,Indium,114.82,1.78;Sn,Tin,118.71,1.96;" +
            "Sb,Antimony,121.76,2.05;Te,Tellurium,127.60,2.1;I,Iodine,126.90,2.66;Xe,Xenon,131.29,2.60;Cs,Cesium,132.91,0.79;" +
            "Ba,Barium,137.33,0.89;La,Lanthanum,138.91,1.10;Ce,Cerium,140.12,1.12;Pr,Praseodymium,140.91,1.13;Nd,Neodymium,144.24,1.14;" +
            "Pm,Promethium,145,1.13;Sm,Samarium,150.36,1.17;Eu,Europium,151.96,1.2;Gd,Gadolinium,157.25,1.2;Tb,Terbium,158.93,1.1;" +
            "Dy,Dysprosium,162.50,1.22;Ho,Holmium,164.93,1.23;Er,Erbium,167.26,1.24;Tm,Thulium,168.93,1.25;Yb,Ytterbium,173.05,1.1;" +
            "Lu,Lutetium,174.97,1.27;Hf,Hafnium,178.49,1.3;Ta,Tantalum,180.95,1.5;W,Tungsten,183.84,2.36;Re,Rhenium,186.21,1.9;" +
            "Os,Osmium,190.23,2.2;Ir,Iridium,192.22,2.20;Pt,Platinum,195.08,2.28;Au,Gold,196.97,2.54;Hg,Mercury,200.59,2.00;" +
            "Tl,Thallium,204.38,1.62;Pb,Lead,207.2,2.33;Bi,Bismuth,208.98,2.02;Po,Polonium,209,2.0;At,Astatine,210,2.2;" +
            "Rn,Radon,222,2.2;Fr,Francium,223,0.7;Ra,Radium,226,0.9;Ac,Actinium,227,1.1;Th,Thorium,232.04,1.3;" +
            "Pa,Protactinium,231.04,1.5;U,Uranium,238.03,1.38;Np,Neptunium,237,1.36;Pu,Plutonium,244,1.28;Am,Americium,243,1.3;" +
            "Cm,Curium,247,1.3;Bk,Berkelium,247,1.3;Cf,Californium,251,1.3;Es,Einsteinium,252,1.3;Fm,Fermium,257,1.3;" +
            "Md,Mendelevium,258,1.3;No,Nobelium,259,1.3;Lr,Lawrencium,266,1.3;Rf,Rutherfordium,267,0;Db,Dubnium,268,0;" +
            "Sg,Seaborgium,269,0;Bh,Bohrium,270,0;Hs,Hassium,269,0;Mt,Meitnerium,278,0;Ds,Darmstadtium,281,0;" +
            "Rg,Roentgenium,282,0;Cn,Copernicium,285,0;Nh,Nihonium,286,0;Fl,Flerovium,289,0;Mc,Moscovium,290,0;" +
            "Lv,Livermorium,293,0;Ts,Tennessine,294,0;Og,Oganesson,294,0";

        /// <summary>Subshells in the order they fill (Madelung rule).</summary>
        private static readonly string[] FillOrder = { "1s", "2s", "2p", "3s", "3p", "4s", "3d", "4p", "5s", "4d", "5p", "6s", "4f", "5d", "6p", "7s", "5f", "6d", "7p" };

        /// <summary>Ground states that differ from the filling order: electrons moved between subshells.</summary>
        private static readonly Dictionary<string, string> ConfigExceptions = new Dictionary<string, string>
        {
            { "Cr", "4s-1,3d+1" }, { "Cu", "4s-1,3d+1" }, { "Nb", "5s-1,4d+1" }, { "Mo", "5s-1,4d+1" }, { "Ru", "5s-1,4d+1" },
            { "Rh", "5s-1,4d+1" }, { "Pd", "5s-2,4d+2" }, { "Ag", "5s-1,4d+1" }, { "Pt", "6s-1,5d+1" }, { "Au", "6s-1,5d+1" },
            { "La", "4f-1,5d+1" }, { "Ce", "4f-1,5d+1" }, { "Gd", "4f-1,5d+1" }, { "Ac", "5f-1,6d+1" }, { "Th", "5f-2,6d+2" },
            { "Pa", "5f-1,6d+1" }, { "U", "5f-1,6d+1" }, { "Np", "5f-1,6d+1" }, { "Cm", "5f-1,6d+1" }, { "Lr", "6d-1,7p+1" }
        };

        /// <summary>
        /// An empty symbol and name, with all numbers zero, remain when the constructor finds no
        /// matching row.
        /// </summary>
        public string symbol = "";
        public string name = "";
        public int atomicNumber;
        public double atomicMass;
        public double electroNegativity;

        /// <summary>
        /// Scans the rows in order and stops at the first row whose symbol matches exactly, case
        /// included, so "CL" or "cl" finds nothing.
        /// </summary>
        public Element(string symbol)
        {
            string[] rows = PeriodicTable.Split(';');
            for (int i = 0; i < rows.Length; i++)
            {
                string[] fields = rows[i].Split(',');
                if (fields[0] == symbol)
                {
                    this.symbol = symbol;
                    name = fields[1];
                    // The row index plus one is the atomic number: the first row, H, gives 1, so
                    // reordering or dropping a row shifts every later element.
                    atomicNumber = i + 1;
                    // The invariant culture keeps "." as the decimal point, so "1.008" parses the
                    // same under any regional setting.
                    atomicMass = double.Parse(fields[2], System.Globalization.CultureInfo.InvariantCulture);
                    electroNegativity = double.Parse(fields[3], System.Globalization.CultureInfo.InvariantCulture);
                    return;
                }
            }
        }

        public int atomicMassRound()
        {
            // Halves round away from zero, so a mass of exactly x.5 goes up rather than to the
            // nearest even number; 35.45 gives 35 and 1.008 gives 1.
            return (int)Math.Round(atomicMass, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The ground-state electron configuration in solver format, e.g. "1s^2^2s^2^2p^2^" for carbon.
        /// A single electron is written "^{1}^", since a step's text loses an exponent of 1 (ProbStep.cleanStep).
        /// </summary>
        public string electronConfig
        {
            get
            {
                Dictionary<string, int> count = new Dictionary<string, int>();
                // Electrons still to place; it starts at the atomic number and each subshell takes
                // its share in turn.
                int left = atomicNumber;
                foreach (string shell in FillOrder)
                {
                    // Capacity is 2(2l+1), with l the position of the subshell's letter in "spdf":
                    // s holds 2, p 6, d 10 and f 14. Carbon, with 6 electrons, gets 1s 2, 2s 2, 2p
                    // 2 and 0 for every later subshell.
                    int capacity = 2 * (2 * "spdf".IndexOf(shell[1]) + 1);
                    // Each subshell takes what fits of what is left, so once the electrons run out
                    // every later count is 0 and left never goes below zero.
                    count[shell] = Math.Min(capacity, left);
                    left -= count[shell];
                }
                string moves;
                // Each move is a two-character subshell name followed by a signed count. For Cr,
                // 24 electrons fill to 4s 2 and 3d 4, and "4s-1,3d+1" turns that into 4s 1 and 3d
                // 5, keeping the total at 24.
                if (ConfigExceptions.TryGetValue(symbol, out moves))
                    foreach (string move in moves.Split(','))
                        count[move.Substring(0, 2)] += int.Parse(move.Substring(2));
                string config = "";
                // Subshells are written in filling order, not by shell number, so 4s comes before
                // 3d. Empty ones are skipped, which means an unknown symbol with atomic number 0
                // gives "".
                foreach (string shell in FillOrder)
                    if (count[shell] > 0)
                        config += shell + "^" + (count[shell] == 1 ? "{1}" : count[shell].ToString()) + "^";
                return config;
            }
        }

        /// <summary>The element as found on the periodic table, the first step of each element fact.</summary>
        public ProbStep GetElementProbStep()
        {
            // Two lines: where to find the element, then its symbol with its atomic number and
            // mass; for an unknown symbol they show an empty name and zeros.
            return new ProbStep
            {
                new Explanation("Locate {0} on the periodic table.", name),
                new Explanation("{0}: atomic number {1}, atomic mass {2}", new Variable(symbol), atomicNumber, atomicMass)
            };
        }
    }
}
