/*
 * Reads per-element totals out of one side of a chemical equation. The side is parsed as a
 * compound expression whose top-level terms become Molecule objects, and each query walks those
 * molecules again. The queries give the set of element symbols, the atoms of each element and the
 * number of molecules holding each element. ChemEquationOper compares the two sides with the atom
 * totals and orders elements for balancing with the molecule counts.
 */
using System.Collections;
using System;
using System.Collections.Generic;

namespace Solver
{
    class ChemExpr : CompoundPolyStr
    {
        /// <summary>
        /// Text carrying 「 」 marks parses the same as the text without them.
        /// </summary>
        public ChemExpr(String str)
            : base(str.Replace("「", "").Replace("」", ""))
        { }

        /// <summary>
        /// Builds a new list of new Molecule objects on each call, one per top-level term, so a
        /// caller may keep the list after the source equation is replaced.
        /// </summary>
        public ArrayList getMolecules()
        {
            ArrayList molecules = new ArrayList();
            foreach(CompoundExprStr c in this.getExprAll()){
                molecules.Add(new Molecule(c.str));
            }
            return molecules;
        }

        public Boolean hasElement(String sym)
        {
            foreach (Object symbol in getEachSymbol())
            {
                if ((String)symbol == sym) return true;
            }
            return false;
        }
        
        /// <summary>
        /// Distinct symbols in the order first met, across every element group of every molecule.
        /// </summary>
        public ArrayList getEachSymbol()
        {
            ArrayList result = new ArrayList();
            foreach (Molecule m in getMolecules())
            {
                foreach (ElemMolecule em in m.getEachElemMolecule())
                {
                    if (!result.Contains(em.elem.symbol)) 
                    {
                        result.Add(em.elem.symbol);
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Sums, per element, the count inside each group times the molecule's coefficient times
        /// the group's number. Example: a count of 2 in a group with number 1, inside a molecule
        /// with coefficient 2, adds 4.
        /// </summary>
        public Hashtable getEachElement()
        {
            ArrayList result = new ArrayList();
            Hashtable numOfElems =new Hashtable();
            foreach (Molecule m in getMolecules())
            {
                
                foreach(MoleculeGroup mg in m.groups)
                {
                    foreach (String tempSym in mg.moleculeInside.getEachElemSym())
                    {
                        
                        // A symbol not yet in the table reads as null, which Convert.ToInt32 turns
                        // into 0.
                        numOfElems[tempSym] = Convert.ToInt32(numOfElems[tempSym]) + (mg.moleculeInside.totalNumberOfElement(tempSym) * double.Parse(m.coefficient()) * double.Parse(mg.number));
                    }
                }
            }
            return numOfElems;
        }

        /// <summary>
        /// The same totals, kept as doubles in a Dictionary.
        /// </summary>
        public Dictionary<string, double> getEachElementNew()
        {
            Dictionary<string, double> numOfElems = new Dictionary<string, double>();
            foreach (Molecule m in getMolecules())
            {

                foreach (MoleculeGroup mg in m.groups)
                {
                    foreach (String tempSym in mg.moleculeInside.getEachElemSym())
                    {
                        if (numOfElems.ContainsKey(tempSym))
                        {
                            numOfElems[tempSym] = Convert.ToDouble(numOfElems[tempSym]) + (mg.moleculeInside.totalNumberOfElement(tempSym) * double.Parse(m.coefficient()) * double.Parse(mg.number));
                        }
                        else
                        {
                            numOfElems.Add(tempSym, (mg.moleculeInside.totalNumberOfElement(tempSym) * (double.Parse(m.coefficient())) * double.Parse(mg.number)));
                        }
                    }
                }
            }
            return numOfElems;
        }

        /// <summary>
        /// Counts the molecules on this side that contain each element. The per-molecule locations
        /// table makes an element found in several groups of one molecule count once. Example:
        /// H2O+H2 gives H 2 and O 1.
        /// </summary>
        public Hashtable getNumOfLocOfElem()
        {
            ArrayList result = new ArrayList();
            Hashtable numOfEachElement =new Hashtable();
            foreach (Molecule m in getMolecules())
            {
                Hashtable locations = new Hashtable();
                foreach (MoleculeGroup mg in m.groups)
                {
                    foreach (String tempSym in mg.moleculeInside.getEachElemSym())
                    {
                        Boolean alreadyAdded;
                        if (locations.ContainsKey(tempSym))
                        {
                            alreadyAdded = true;
                        }
                        else
                        {
                            alreadyAdded = false;
                        }

                        if (!alreadyAdded)
                        {
                            if (numOfEachElement.ContainsKey(tempSym))
                            {
                                numOfEachElement[tempSym] = Convert.ToInt32(numOfEachElement[tempSym]) + 1;
                                locations[tempSym] = true;
                            }
                            else
                            {
                                numOfEachElement[tempSym] = 1;
                                locations[tempSym] = true;
                            }
                        }
                    }
                }
            }
            return numOfEachElement;
        }

    }
}
