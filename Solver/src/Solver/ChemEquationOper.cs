/*
 * Balances a chemical equation and records the steps that explain it, by one of two routes.
 * balance() repeatedly picks an unbalanced element and asks checkBestBalance for a multiplier on
 * one molecule. It then rewrites the equation, stopping once the equation is balanced or three
 * passes in a row change nothing. newBalance() instead writes one linear equation per element,
 * with a letter variable for each molecule, solves that system, scales the answers to whole
 * numbers and places them into a tagged copy of the equation; newBalanceSteps then moves cChemEq
 * toward that result and explains each change. cChemEq is the shared state: the system and the
 * tagged copy are both built from it, and newBalanceSteps overwrites it through updateEq, so
 * newBalance reads it before the step pass changes it.
 */
using Solver.Core;
using Solver.Input;
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.Solver2.Explanations;
using System;

namespace Solver
{
    /// <summary>
    /// Holds the equation being worked on and the problem settings, which are handed to each
    /// PolyOper, EquationSystemOper, CompoundPolyOper and EquationOperCore call made here.
    /// </summary>
    class ChemEquationOper
    {
        /// <summary>
        /// updateEq replaces this field with a new ChemEquation, so a reference taken earlier keeps
        /// showing the old coefficients.
        /// </summary>
        public ChemEquation cChemEq;
        public ProblemInfo _probInfo;

        public ChemEquationOper(string str, ProblemInfo probInfo)
        {
            // Spaces are removed before parsing, so "H2 + O2 => H2O" and "H2+O2=>H2O" build the
            // same equation.
            cChemEq = new ChemEquation(str.Replace(" ", ""));
            _probInfo = probInfo;
        }

        /// <summary>
        /// Proposes one coefficient change for sym on the side holding fewer of its atoms, and sets
        /// lside or rside to name that side. When sym sits in exactly one molecule there, a whole
        /// quotient of the larger count by that molecule's count of sym is tried first and returned
        /// at once. c of 1 adds a ratio rule and c of 2 a difference rule. n multiplies the
        /// coefficient of the molecule named by elementsOnly and eqMult scales the rest; balance()
        /// treats an n of 0 as no proposal.
        /// </summary>
        public BalanceResults checkBestBalance(string sym, ChemEquation eq, int c)
        {
            System.Collections.Hashtable LeftH = eq.leftsideC.getEachElement();//How many of each element on left side of eq (could be fractions)
            System.Collections.Hashtable RightH = eq.rightsideC.getEachElement();//How many of each element on right side of eq (could be fractions)

            // Number of molecules on each side containing each element; an element missing from a
            // side reads as 0 through Convert.ToInt32.
            System.Collections.Hashtable LeftH2 = eq.leftsideC.getNumOfLocOfElem();
            System.Collections.Hashtable RightH2 = eq.rightsideC.getNumOfLocOfElem();


            Boolean moveLeft = false;
            float nOfAtomsLeft = Convert.ToSingle(LeftH[sym]);
            float nOfAtomsRight = Convert.ToSingle(RightH[sym]);
            float nOfAtomssLeft = nOfAtomsLeft - nOfAtomsRight;
            // The side with fewer atoms is changed and its target is the larger count. Example: 2
            // oxygen atoms on the left and 1 on the right gives moveLeft false, so the right side
            // is changed toward 2.
            if (nOfAtomsLeft < nOfAtomsRight)
            {
                moveLeft = true;
                nOfAtomssLeft = Math.Abs(nOfAtomsRight);//move to left becomes neutral (+ to -)
            }
            else
            {
                moveLeft = false;
                nOfAtomssLeft = Math.Abs(nOfAtomsLeft);//move to right (+)
            }
           
            BalanceResults result = new BalanceResults();
            ChemExpr cex = null; //side to balance
            if (moveLeft)
            {
                cex = new ChemExpr(eq.leftsideC.str);
                result.lside = true;
            }
            else
            {
                cex = new ChemExpr(eq.rightsideC.str);
                result.rside = true;
            }

            // Example: H2+O2=>H2O for O has target 2 and H2O holds 1 oxygen, so 2/1 is whole and n
            // is 2 for H2O.
            if ((moveLeft && Convert.ToInt32(LeftH2[sym]) == 1) || (!moveLeft && Convert.ToInt32(RightH2[sym]) == 1))
            {//if element only has one atoms attached
                foreach (Molecule m in cex.getMolecules())
                {
                    if (m.hasElement(sym))
                    {
                        float numOfAtoms = Convert.ToSingle(m.totalNumberOfElement(sym));

                        if (nOfAtomssLeft / numOfAtoms == Math.Round(nOfAtomssLeft / numOfAtoms, 0))
                        {
                            result.n = nOfAtomssLeft / numOfAtoms;
                            result.element = sym;
                            result.elementsOnly = m.elementsOnly;
                            return result;
                        }
                    }
                }
            }
            // Ratio rule: larger count over smaller count becomes a fraction whose denominator
            // goes to eqMult and numerator to n. Example: 3 atoms against 2 gives 1.5, that is
            // 3/2, so this molecule is multiplied by 3 and the rest of the equation by 2. When the
            // molecule's coefficient already equals the denominator, eqMult goes back to 1 and n
            // becomes the plain ratio.
            if (c == 1 && (Convert.ToInt32(RightH2[sym]) == 1 && !moveLeft || Convert.ToInt32(LeftH2[sym]) == 1 && moveLeft))
            {//if element only has one atoms attached
                foreach (Molecule m in cex.getMolecules())
                {
                    if (m.hasElement(sym))
                    {
                        float answer = 0;
                        if (moveLeft)
                            answer = nOfAtomsRight / nOfAtomsLeft;
                        else
                            answer = nOfAtomsLeft / nOfAtomsRight;

                        ExprStr fraction = new ExprStr(Convert.ToString(answer)).convertDecFrac();


                        result.eqMult = int.Parse(fraction.denominator.str);
                        result.n = int.Parse(fraction.numerator.str);

                        if (int.Parse(m.coefficient()) == result.eqMult)
                        {
                            result.eqMult = 1;
                            result.n = answer;
                        }
                        result.element = sym;
                        result.elementsOnly = m.elementsOnly;

                    }
                }
            }
            // Difference rule: the gap between the counts is divided by the molecule's count of
            // sym, for every molecule holding sym, and the last whole quotient wins. Example: 4
            // atoms against 2 with 1 atom per molecule gives 2. An empty denominator part is read
            // as eqMult 1.
            if (c == 2)
            {
                float nOfAtomssLeftAlt = 0;

                if (moveLeft)
                    nOfAtomssLeftAlt = nOfAtomsRight - nOfAtomsLeft;
                else
                    nOfAtomssLeftAlt = nOfAtomsLeft - nOfAtomsRight;

                foreach (Molecule m in cex.getMolecules())
                {
                    if (m.hasElement(sym))
                    {
                        float numOfAtoms = Convert.ToSingle(m.totalNumberOfElement(sym));

                        if (nOfAtomssLeftAlt / numOfAtoms == Math.Round(nOfAtomssLeftAlt / numOfAtoms, 0))
                        {
                            float answer = nOfAtomssLeftAlt / numOfAtoms;

                            ExprStr fraction = new ExprStr(Convert.ToString(answer)).convertDecFrac();

                            if (fraction.denominator.str != "") result.eqMult = int.Parse(fraction.denominator.str);
                            else result.eqMult = 1;

                            result.n = int.Parse(fraction.numerator.str);

                            if (int.Parse(m.coefficient()) == result.eqMult)
                            {
                                result.eqMult = 1;
                                result.n = answer;
                            }

                            result.element = sym;
                            result.elementsOnly = m.elementsOnly;

                        }

                    }
                }
            }



            return result;
        }
        /**get list of elements in order of highest to lowest number of atom occurances found in molecules*/
        public System.Collections.ArrayList getSideList(ChemExpr cex)
        {
            System.Collections.ArrayList balanceOrder = new System.Collections.ArrayList();
            MyHashTable HashNoORH = new MyHashTable();
            // The counts sorted here are molecules containing each element, not atom totals.
            System.Collections.Hashtable LeftLocH = cex.getNumOfLocOfElem();
            foreach (string key in LeftLocH.Keys)
            {
                // H and O are held back from the sort and appended after it, H before O, so
                // balance() tries them after every other element.
                if (key != "O" && key != "H")
                {//balance Oxygen & Hydrogen last
                    HashNoORH.Add(key, LeftLocH[key]);
                }
            }

            System.Collections.ArrayList elementOrder = HashNoORH.sortValues(false);
            if (cex.hasElement("H")) elementOrder.Add("H");
            if (cex.hasElement("O")) elementOrder.Add("O");

            return elementOrder;
        }
        /// <summary>
        /// Only the left side's order is returned, so an element that appears only on the right is
        /// never picked by balance().
        /// </summary>
        public System.Collections.ArrayList getBalanceOrder(ChemEquation neweq)
        {
            System.Collections.ArrayList rightSide = getSideList(neweq.rightsideC);
            System.Collections.ArrayList leftSide = getSideList(neweq.leftsideC);
            return leftSide;
        }
        /// <summary>
        /// Multiplies every coefficient by mult to clear a denominator. The molecule named by
        /// except, on the side given by rside, is kept as written because it already carries its
        /// new coefficient and its "+". Each molecule is written with a leading "+", and a
        /// coefficient of 1 is omitted.
        /// </summary>
        public string multiplyWholeEquation(string str, int mult, string except, Boolean rside)
        {
            string newStr = "";
            ChemEquation newEq = new ChemEquation(str);
            foreach (Molecule m in newEq.leftsideC.getMolecules())
            {
                if (!(m.elementsOnly == except && rside == false))
                {
                    // Coefficients go through int.Parse, so whole-number coefficients are
                    // expected. Example: "+H2+O2=>+2H2O" with mult 2, except "H2O" and rside true
                    // gives "+2H2+2O2=>+2H2O".
                    int n = int.Parse(m.coefficient()) * mult;
                    if (n == 1) newStr += "+" + m.elementsOnly;
                    else newStr += "+" + n + m.elementsOnly;
                }
                else
                {
                    newStr += m.str;
                }
            }
            newStr += "=>";
            foreach (Molecule m in newEq.rightsideC.getMolecules())
            {
                if (!(m.elementsOnly == except && rside == true))
                {
                    int n = int.Parse(m.coefficient()) * mult;
                    if (n == 1) newStr += "+" + m.elementsOnly;
                    else newStr += "+" + n + m.elementsOnly;
                }
                else
                {
                    newStr += m.str;
                }
            }
            return newStr;
        }
        /// <summary>
        /// Each pass makes at most one change: the first element in getBalanceOrder whose counts
        /// differ and for which checkBestBalance proposes a multiplier. That change is recorded as
        /// a step. failures counts passes in a row with no change and is passed on as c, so the
        /// ratio rule joins on the second such pass and the difference rule on the third.
        /// </summary>
        public StepHolder balance()
        {
            StepHolder result = new StepHolder();
            ChemEquation balancedEq = new ChemEquation(cChemEq.str);
            string newEquation = null;
            int failures = 0;
            Boolean foundOne = false;
            string newEquation2 = null;
            string newEquation3 = null;
            string newEquation4 = null;
            // The math is one Explanation object: handed to add() as text, the words of its subscript would be cut out of it as text.
            result.add(new ProbStep(new Explanation("To balance an equation of a chemical reaction is to make the number of atoms for each element in the reaction and the total charge are the same for both the reactants and the products."), new Explanation("{0}", "(" + cChemEq.leftsideC.replaceFrontPlus() + ")「number of atoms and total charge」 = (" + cChemEq.rightsideC.replaceFrontPlus() + ")「number of atoms and total charge」")));
            // An equation that is already balanced gets only the intro step and this one.
            if (cChemEq.isBalanced()) result.add(cChemEq.strFormat(), "This equation is balanced.");
            else
            {
                while (true)
                {
                    System.Collections.Hashtable LeftH = balancedEq.leftsideC.getEachElement();//How many of each element on left side of eq (could be fractions)
                    System.Collections.Hashtable RightH = balancedEq.rightsideC.getEachElement();//How many of each element on right side of eq (could be fractions)
                    System.Collections.Hashtable LeftLocH = new System.Collections.Hashtable();//How many times each element shows up

                    foundOne = false;
                    newEquation = "";
                    newEquation2 = "";
                    newEquation3 = "";
                    newEquation4 = "";
                    System.Random rnd = new System.Random();

                    foreach (string sym in getBalanceOrder(balancedEq))
                    {
                        // Counts are compared through their string forms; an element absent from
                        // one side reads as an empty string there.
                        if (Convert.ToString(LeftH[sym]) != Convert.ToString(RightH[sym]))
                        {
                            new ExprStr(new PolyOper("(" + Convert.ToString(LeftH[sym]) + ")/(" + Convert.ToString(RightH[sym]) + ")", _probInfo).simplify(false).last);
                            BalanceResults res = checkBestBalance(sym, balancedEq, failures);
                            // The molecule named by res.elementsOnly on the chosen side gets its
                            // coefficient times n, rounded to a whole number; every other molecule
                            // is copied as written. A product of 1 is written as the bare formula,
                            // e.g. n 2 on H2O with coefficient 1 gives "+2H2O".
                            if (res.n != 0)
                            {
                                foreach (Molecule m in balancedEq.leftsideC.getMolecules())
                                {
                                    if (res.element == sym && res.lside && res.elementsOnly == m.elementsOnly)
                                    {
                                        int newCoef = Convert.ToInt32(float.Parse(m.coefficient()) * res.n);
                                        if (newCoef == 1)
                                        {
                                            newEquation = newEquation + "+" + m.elementsOnly;
                                            newEquation2 = newEquation2 + "+" + rnd.Next(2, 5) + m.elementsOnly;
                                            newEquation3 = newEquation3 + "+" + rnd.Next(2, 5) + m.elementsOnly;
                                            newEquation4 = newEquation4 + "+" + rnd.Next(2, 5) + m.elementsOnly;
                                        }
                                        else
                                        {
                                            newEquation = newEquation + "+" + newCoef + m.elementsOnly;
                                            newEquation2 = newEquation2 + "+" + m.elementsOnly;
                                            newEquation3 = newEquation3 + "+" + m.elementsOnly;
                                            newEquation4 = newEquation4 + "+" + rnd.Next(2, 5) + m.elementsOnly;
                                        }
                                    }
                                    else
                                    {
                                        newEquation += m.str;
                                        newEquation2 += m.str;
                                        newEquation3 += m.str;
                                        newEquation4 += m.str;
                                    }
                                }
                                newEquation += "=>";
                                newEquation2 += "=>";
                                newEquation3 += "=>";
                                newEquation4 += "=>";
                                foreach (Molecule m in balancedEq.rightsideC.getMolecules())
                                {
                                    if (res.element == sym && res.rside && res.elementsOnly == m.elementsOnly)
                                    {
                                        int newCoef = Convert.ToInt32(float.Parse(m.coefficient()) * res.n);
                                        if (newCoef == 1)
                                        {
                                            newEquation = newEquation + "+" + m.elementsOnly;
                                            newEquation2 = newEquation2 + "+" + rnd.Next(2, 5) + m.elementsOnly;
                                            newEquation3 = newEquation3 + "+" + rnd.Next(2, 5) + m.elementsOnly;
                                            newEquation4 = newEquation4 + "+" + rnd.Next(2, 5)  + m.elementsOnly;
                                        }
                                        else
                                        {
                                            newEquation = newEquation + "+" + newCoef + m.elementsOnly;
                                            newEquation2 = newEquation2 + "+" + m.elementsOnly;
                                            newEquation3 = newEquation3 + "+" + m.elementsOnly;
                                            newEquation4 = newEquation4 + "+" + rnd.Next(2, 5) +  m.elementsOnly;
                                        }
                                    }
                                    else
                                    {
                                        newEquation += m.str;
                                        newEquation2 += m.str;
                                        newEquation3 += m.str;
                                        newEquation4 += m.str;
                                    }
                                }

                                // A fractional proposal is cleared by scaling every other molecule
                                // by the denominator, while the changed molecule keeps the value
                                // it just got. Example: eqMult 2 and n 3 on a molecule with
                                // coefficient 1 make it 3 and double the rest.
                                if (res.eqMult != 1)
                                {
                                    newEquation = multiplyWholeEquation(newEquation, res.eqMult, res.elementsOnly, res.rside);
                                }
                                balancedEq = new ChemEquation(newEquation);
                                // A rebuilt right side containing "H(+OH)" is rewritten with "H2O"
                                // in its place before the step is recorded.
                                if (balancedEq.RightSide.str.Contains("H(+OH)")){
                                    balancedEq = new ChemEquation(balancedEq.str.Replace("H(+OH)", "H2O"));
                                }
                                result.add(balancedEq.strFormat(), "Find a coefficient for the molecules containing #" + sym + "# that balances both sides of the reaction.");
                                foundOne = true;
                                // Leaving the element loop after one change makes the next pass
                                // recount every element from the rewritten equation.
                                break;
                            }
                        }
                    }

                    if (!foundOne) failures++;
                    else failures = 0;

                    if (failures >= 3 | balancedEq.isBalanced()) break; //stop the loop
                }
                // On failure every earlier step, the intro included, is discarded and only the
                // failure message is returned.
                if (failures >= 3)
                {
                    result = new StepHolder();
                    result.add("The equation could not be balanced automatically.");
                }
            }

            return result;
        }

        public StepHolder molesEachSide()
        {
            StepHolder result = new StepHolder();

            
            return result;
        }

        public StepHolder gramsEachSide()
        {
            StepHolder result = new StepHolder();

            
            return result;
        }



        /// <summary>
        /// Solves the per-element system from systemOfEquationsToSolve by substitution. Any
        /// multiple of a solution is also a solution, so each pass picks an equation with one
        /// variable per side, fixes a value, re-solves, scales fractions to whole numbers and
        /// writes the values into the tagged copy from setcChemVars. Once no tag is left the copy
        /// is the balanced equation, and newBalanceSteps builds the explanation from it.
        /// </summary>
        public StepHolder newBalance()
        {
            StepHolder result = new StepHolder();
            string matrix = "";
            string eqnToSolve = systemOfEquationsToSolve();
            // The Replace chain drops the solver's display markers and turns the <N> and <n><N>
            // separators into commas, leaving a comma-separated list of equations.
            string answers = new EquationSystemOper(eqnToSolve, _probInfo).SolveSubstitution(false).last.Replace("<C>", "").Replace("<c>", "").Replace("<I>gray<i>", "").Replace("Always True", "").Replace("<n><N>", ",").Replace("<N>", ",").Replace("<n>", "").Replace(",,", ",").Trim(',');
            string variableEq = "";
            string oldeqntoSolve = eqnToSolve;
            Boolean solvingSystem = false; string ans1;
            int n2 = 0;
            // Each pass records its equations, chosen equation and mode, and the loop stops when
            // such a state comes round again, which bounds the number of passes.
            System.Collections.Generic.HashSet<Tuple<string, string, Boolean>> seenStates = new System.Collections.Generic.HashSet<Tuple<string, string, Boolean>>();

            do {
                n2++;

                // After the first pass, the current equation list is searched for the next
                // single-variable equation rather than the first solution.
                if (variableEq != "") answers = eqnToSolve;

                if (!solvingSystem)
                {
                    // Takes the first equation with exactly one variable on each side that differs
                    // from the one chosen last pass, e.g. "s=2z".
                    foreach (string ans in answers.Split(new char[] { ',' }))
                    {
                        EquationStr eqtemp = new EquationStr(ans);
                        if (eqtemp.LeftSide.variableCount == 1 && eqtemp.RightSide.variableCount == 1)
                        {
                            if (ans != variableEq)
                            {
                                variableEq = ans;
                                break;
                            }
                        }
                     }
                    // variableEq keeps its last value when no new equation is found, so this exit
                    // is taken only if none was found on any pass so far.
                    if (variableEq == "")
                    {
                        //No Solution Reached: The chemical equation cannot be balanced
                        ProbStep noSolution = new ProbStep();
                        noSolution.Add(new Explanation("The chemical equation cannot be balanced."));
                        noSolution.Add(new Explanation("No solution"));
                        result.Add(noSolution);
                        return result;
                    }

                    EquationStr EqVar = new EquationStr(variableEq);

                    string putBack = "";
                    string newEq = "";
                    // The variable on the side with the smaller front coefficient is set to the
                    // other side's coefficient, which makes the other variable 1. Example: "s=2z"
                    // compares 1 with 2, so putBack is "s=2", giving s=2 and z=1. "3s=z" compares
                    // 3 with 1, so putBack is "3=z", giving z=3 and s=1.
                    if (EqVar.LeftSide.getExpr(0).numerator.frontTerm.valu.toDecimal() > EqVar.RightSide.getExpr(0).numerator.frontTerm.valu.toDecimal())
                    {
                        putBack = EqVar.LeftSide.getExpr(0).numerator.frontTerm.valu.str + "=" + EqVar.RightSide.str;
                        newEq = EqVar.RightSide.getVarNoConstants(0);
                    }
                    else
                    {
                        putBack = EqVar.LeftSide.str + "=" + EqVar.RightSide.getExpr(0).numerator.frontTerm.valu.str;
                        newEq = EqVar.LeftSide.getVarNoConstants(0);
                    }
                    putBack = new Solver.Equations.EquationOperCore(putBack, _probInfo, newEq).Solve().lastOrOriginal(putBack);

                    // The fixed value joins the list as one more equation, leaving the next solve
                    // one unknown fewer.
                    eqnToSolve = answers + "," + putBack; 

                }
                // An empty piece in the list would otherwise leave a doubled comma.
                eqnToSolve = eqnToSolve.Replace(",,", ",");
                ans1 = new EquationSystemOper(eqnToSolve, _probInfo).SolveSubstitution(false).last.Replace("<C>", "").Replace("<c>", "").Replace("<I>gray<i>", "").Replace("Always True", "").Replace("<n><N>", ",").Replace("<N>", ",").Replace("<n>", "").Replace(",,", ",").Trim(',');
                // Fractional answers are scaled by their common denominator so every coefficient
                // comes out whole.
                String ans3 = getWholeNumberAnswers(ans1);

                // The tagged copy is rebuilt from cChemEq on each pass, so values go into fresh
                // tags each time.
                matrix = setcChemVars();
                string wt = "";
                // Each "var=value" answer acts on its tag. A value of 1, 0 or a negative one
                // removes the tag, leaving the molecule without a coefficient. A value with no
                // variable takes the tag's place. A value still in terms of other variables leaves
                // the tag for a later pass. Example: "t=2" turns "!t!O2" into "2O2".
                foreach (string ans in ans3.Split(new char[] { ',' }))
                {
                    EquationStr eqtemp = new EquationStr(ans);
                    string nuww = "!" + eqtemp.LeftSide.replaceFrontPlus() + "!";
                    if (eqtemp.RightSide.replaceFrontPlus() == "1" || eqtemp.RightSide.replaceFrontPlus() == "0" || eqtemp.RightSide.getExpr(0).isNegative)
                    {
                        matrix = matrix.Replace("!+", "!").Replace(nuww, "");
                    }

                    else if (eqtemp.RightSide.variableCount == 0)
                    {
                        matrix = matrix.Replace("!+", "!").Replace(nuww, eqtemp.RightSide.replaceFrontPlus());
                    }
                    
                }
                // Each tag contributes two '!' characters, so more than one '!' means at least one
                // molecule still has no value.
                if ((matrix.Split(new char[] { '!' }).Length - 1) > 1)
                {
           
                    ChemEquation balancedeq = new ChemEquation(matrix);
                    // Collects the letters of the molecules still tagged, left side then right,
                    // into a comma-separated list such as "u,z".
                    foreach (Molecule m in balancedeq.leftsideC.getMolecules()) {
                        if (m.str.Contains("!"))
                        {
                            wt += m.str.TrimStart('+').TrimStart('!').Split(new char[] { '!' })[0] + ",";
                        }
                       
                    }
                    foreach (Molecule m in balancedeq.rightsideC.getMolecules()){
                         if (m.str.Contains("!")){
                             wt += m.str.TrimStart('+').TrimStart('!').Split(new char[] { '!' })[0] + ",";
                         }
                    }

                    string neweq2 = "";

                    wt = wt.TrimEnd(',');

                    string wt2 = "";
                    // A '!' count of 3 or 4, that is two tags, picks the second letter to fix at
                    // 1; any other count picks the first.
                    if ((matrix.Split(new char[] { '!' }).Length - 1) > 2 && ((matrix.Split(new char[] { '!' }).Length - 1) < 5))
                    {
                        wt2 = wt.Split(new char[] { ',' })[1];
                    }
                    else
                    {
                        wt2 = wt.Split(new char[] { ',' })[0];
                    }

                    // Finds the equation of the original system that mentions every remaining
                    // letter; if several do, the last one wins. Letters are matched as substrings
                    // of the equation text.
                    foreach (string ans in oldeqntoSolve.Split(new char[] { ',' }))
                    {
                      Boolean removeE = true;

                      foreach (string w in wt.Split(new char[] { ',' }))
                      {
                          if (!ans.Contains(w))
                          {
                              removeE = false;
                          }
                      }
                      if (removeE) {
                          neweq2 = ans;
                      }
                    }

                    // With two or more tags left, the next pass adds that equation and sets one
                    // remaining variable to 1 directly, and solvingSystem skips the
                    // single-variable search from then on. With one tag left, only the equation is
                    // added.
                    if ((matrix.Split(new char[] { '!' }).Length - 1) > 2)
                    {
                        eqnToSolve = ans3 + "," + neweq2 + "," + wt2 + "=1";
                        solvingSystem = true;
                    }
                    else
                    {
                        eqnToSolve = ans3 + "," + neweq2;
                    }

                }

            } while (matrix.Contains("!") && seenStates.Add(Tuple.Create(eqnToSolve, variableEq, solvingSystem)));
            // Tags still present after the loop mean no pass found a value for every molecule.
            if (matrix.Contains("!"))
            {
                ProbStep noSolution = new ProbStep();
                noSolution.Add(new Explanation("The chemical equation cannot be balanced."));
                noSolution.Add(new Explanation("No solution"));
                result.Add(noSolution);
                return result;
            }
            // The finished string is parsed and formatted again before it becomes the target for
            // newBalanceSteps.
            matrix = new ChemEquation(matrix).strFormat();
            result.merge(newBalanceSteps(new ChemEquation(matrix)));
            return result;

        }


        /// <summary>
        /// Moves cChemEq step by step toward balancedEq, the target found by newBalance, recording
        /// each change. For every element of every left molecule with unequal counts, factors come
        /// from the least common multiple of the two counts. The left molecule and then right
        /// molecules holding the element are raised without passing their target coefficients, and
        /// each change is written into cChemEq through updateEq. An element with equal counts gets
        /// a "balanced element" step instead. Up to 15 passes run while cChemEq is unbalanced.
        /// </summary>
        public StepHolder newBalanceSteps(ChemEquation balancedEq)
        {
            StepHolder result = new StepHolder();
            ProbStep intro = new ProbStep();
            intro.Add(new Explanation("The law of conservation of mass states that matter cannot be created nor destroyed. There are no more or less atoms at the end of a chemical reaction than there were at the beginning. To balance a chemical equation, every element must have the same number of atoms on each side of the equation."));
            intro.Add(new Explanation("To balance a chemical equation:"));
            intro.Add(new Explanation("1. Every element must have the same number of atoms on each side of the equation (law of conservation of mass)."));
            intro.Add(new Explanation("2. Balancing the equation can be done only by adjusting the coefficients."));
            result.Add(intro);

            int failures = 0;          
            do
            {
                string leftMolecule = "";               
                string strFactorLeft = "";
                string strFactorRight = "";              
                string rightMolecule = "";
                Molecule beingBalanced = new Molecule("");
                Molecule beingBalanced2 = new Molecule("");
                // getMolecules builds a new list on each call, so replacing cChemEq inside this
                // loop leaves the visited molecules as they were at the start of the pass.
                foreach (Molecule m in cChemEq.leftsideC.getMolecules())
                {              
                    System.Collections.ObjectModel.Collection<ExprStr> mol = m.getMoleculesElements();
                    for (int l = 0; l < mol.Count; l++)
                    {
                        rightMolecule = "";
                        
                        // beingBalanced follows the current left molecule and, once changed, holds
                        // its new coefficient, so a later element of the same molecule scales from
                        // the updated value.
                        if (beingBalanced.str == "" || beingBalanced.strNoCoefNoPlus != m.strNoCoefNoPlus)
                        {             
                            beingBalanced = m;
                        }
                        // The symbol is the element part with its atom count and '+' removed, e.g.
                        // "O2" gives "O".
                        string element = mol[l].str.Replace(mol[l].numerator.valu.str, "").Replace("+", "");
                        double numOfAtomsLeft = cChemEq.atomCountLeftSide(element);
                        double numOfAtomsRight = cChemEq.atomCountRightSide(element);
                        if (numOfAtomsLeft != numOfAtomsRight)
                        {
                            leftMolecule = m.str;
                            // Example: 2 atoms on the left and 1 on the right give an LCM of 2, so
                            // strFactorLeft is 1 and strFactorRight is 2.
                            double alt = new ExprStr(new PolyOper(cChemEq.atomCountLeftSide(element) + "," + cChemEq.atomCountRightSide(element), _probInfo).findLCM().last).toDecimal();
                            strFactorLeft = Convert.ToString(alt / numOfAtomsLeft);
                            strFactorRight = Convert.ToString(alt / numOfAtomsRight);

                        
                            Boolean solved = false;
                            double v = 0;
                            // The new left coefficient is the current one times the left factor,
                            // capped at the molecule's coefficient in balancedEq; when capped, the
                            // factor shown in the step becomes that target coefficient. A molecule
                            // missing from balancedEq ends the scan of this molecule's elements.
                            foreach (Molecule ml in balancedEq.leftsideC.getMolecules())
                            {
                                if (ml.strNoCoefNoPlus == beingBalanced.strNoCoefNoPlus)
                                {
                                    ml.coefficientDouble();
                                    v = beingBalanced.coefficientDouble() * Convert.ToDouble(strFactorLeft);
                                    if (v <= ml.coefficientDouble())
                                    {
                                        solved = true;                                     
                                    }    
                                    else 
                                    {
                                        solved = true;
                                        v = ml.coefficientDouble();
                                        strFactorLeft = v.ToString();
                                    }
                                }
                            }
                            if (!solved)
                            {
                                break;
                            }

                            // A coefficient of 1 is written as the bare formula.
                            string strnew2 = Convert.ToString(v) + beingBalanced.strNoCoefNoPlus;
                            if (v == 1) strnew2 = beingBalanced.strNoCoefNoPlus;
                        
                            beingBalanced = new Molecule(strnew2);
                        
                            updateEq(new Molecule(strnew2), true, false);
                                                   
                    
                            // A right molecule is scaled only while the element is still
                            // unbalanced in cChemEq and both it and its balancedEq counterpart
                            // hold the element. The break after an update moves on to the next
                            // right molecule.
                            foreach (Molecule m2 in cChemEq.rightsideC.getMolecules())
                            {

                                if (beingBalanced2.str == "" || beingBalanced2.strNoCoefNoPlus != m2.strNoCoefNoPlus)
                                {
                                    beingBalanced2 = m2;
                                }
                     
                                foreach (Molecule ml in balancedEq.rightsideC.getMolecules())
                                {
                     
                                    if (cChemEq.atomCountLeftSide(element) != cChemEq.atomCountRightSide(element) && ml.hasElement(element) && beingBalanced2.hasElement(element))
                                    {
  
                                        if (beingBalanced2.strNoCoefNoPlus == ml.strNoCoefNoPlus)
                                        {
                                            v = beingBalanced2.coefficientDouble() * Convert.ToDouble(strFactorRight);
                                            if (v > ml.coefficientDouble())
                                            {
                  
                                                 v = ml.coefficientDouble();
                                                 strFactorRight = v.ToString();
                                            }
                                            if (v <= ml.coefficientDouble())
                                            {
                                                string strnew = Convert.ToString(v) + beingBalanced2.strNoCoefNoPlus;
                                                if (v == 1) strnew = beingBalanced2.strNoCoefNoPlus;


                                                
                                                // Keeps the right molecules as they were before
                                                // scaling, for the step text.
                                                rightMolecule += beingBalanced2.str + ",";
                                                 
                                                beingBalanced2 = new Molecule(strnew);
                                                 updateEq(new Molecule(strnew), false, true);
                                                 break;
                                                
                                            }
     
                                            

                                        }

                                    }
                                }
                            }
                            
                            


                            rightMolecule = rightMolecule.TrimEnd(',');
                            rightMolecule = new Molecule(rightMolecule).strFormatted();
                        leftMolecule = new Molecule(leftMolecule).strFormatted();
         
                        // The step names only the side whose factor is not 1; a left factor of 1
                        // means only the right side was scaled.
                        if (strFactorLeft == "1")//no multiple on left
                        {
                            result.add(cChemEq.strFormat() + " ", "#" + element + "# is not a balanced element. To balance #" + element + "# , multiply #" + rightMolecule + "# from the right side by #" + strFactorRight + "#.");
                        }
                        else if (strFactorRight == "1" || strFactorRight == "")//no multiple on right
                        {
                            result.add(cChemEq.strFormat() + " ", "#" + element + "# is not a balanced element. To balance #" + element + "# , multiply #" + leftMolecule + "# from the left side by #" + strFactorLeft + "#.");            
                        }
                        else
                        {
                                result.add(cChemEq.strFormat() + " ", "#" + element + "# is not a balanced element. To balance #" + element + "# , multiply #" + leftMolecule + "# from the left side by #" + strFactorLeft + "# and #" + rightMolecule + "# from the right side by #" + strFactorRight + "#."); 
                        }
    
                        }
                        else
                        {
                            result.add(element + " is a balanced element", "#" + element + "# is a balanced element because there is the same number of atoms of #" + element + "# in each side of the equation.");
                                            
                        }
                    }
                    
                }

                // Counts passes rather than failures, so the loop ends after 15 passes whether or
                // not each one changed anything.
                failures++;
                
   
            } while (!cChemEq.isBalanced() && failures < 15);

            // If cChemEq is still unbalanced the steps are dropped: balancedEq is shown alone when
            // it is balanced, otherwise a cannot-be-balanced message is shown.
            if (!cChemEq.isBalanced())
            {
                result = new StepHolder();
                if (balancedEq.isBalanced())
                {
                    result.add(balancedEq.strFormat(), "All elements must have the same number of atoms in each side of the equation so that the law of conservation of mass is satisfied and the chemical equation is balanced.");
                }
                else {
                    result.add("The equation cannot be balanced", "All elements must have the same number of atoms in each side of the equation so that the law of conservation of mass is satisfied and the chemical equation is balanced.");
            
                }
            }
            else
            {
                result.add(cChemEq.strFormat(), "All elements have the same number of atoms in each side of the equation, which means that the law of conservation of mass is satisfied and the chemical equation is balanced.");
                
            }
            return result;
        }
        /// <summary>
        /// Replaces cChemEq with a copy in which the molecule whose formula matches
        /// BalancedMolecule, ignoring coefficient and '+', is written as BalancedMolecule on the
        /// chosen side or sides. Every other molecule has each '+' removed and is joined with '+'.
        /// Example: "2H2O" on the right of "H2+O2=H2O" gives "H2+O2=2H2O". With neither flag set,
        /// the equation is rebuilt from an empty string.
        /// </summary>
        public void updateEq(Molecule BalancedMolecule, Boolean leftSide, Boolean rightSide)
        {
            string newLeftSide = "";
            string newRightSide = "";
            string newStr = "";

            if (leftSide && !rightSide)
            {
                
                foreach (Molecule m in cChemEq.leftsideC.getMolecules())
                {
                    
                    if (BalancedMolecule.strNoCoefNoPlus == m.strNoCoefNoPlus)
                    {
                        newLeftSide += BalancedMolecule.str + "+";
                    }
                    else
                    {
                        newLeftSide += m.str.Replace("+", "") + "+";
                    }
                }
                newLeftSide = newLeftSide.TrimEnd(new char[] { '+' });
                // The side left alone is copied from its string as it stands.
                newStr = newLeftSide + "=" + cChemEq.RightSide.str;
               
            }
            else if (rightSide && !leftSide)
            {
                
                
                foreach (Molecule m in cChemEq.rightsideC.getMolecules())
                {

                    if (BalancedMolecule.strNoCoefNoPlus == m.strNoCoefNoPlus)
                    {
                        newRightSide += BalancedMolecule.str + "+";
                    }
                    else
                    {
                        newRightSide += m.str.Replace("+", "") + "+";
                    }
                }

                newRightSide = newRightSide.TrimEnd(new char[] { '+' });
                newStr = cChemEq.LeftSide.str + "=" + newRightSide;
              
            }
            else if (leftSide && rightSide)
            {
                foreach (Molecule m in cChemEq.leftsideC.getMolecules())
                {

                    if (BalancedMolecule.strNoCoefNoPlus == m.strNoCoefNoPlus)
                    {
                        newLeftSide += BalancedMolecule.str + "+";
                    }
                    else
                    {
                        newLeftSide += m.str.Replace("+", "") + "+";
                    }
                }
                foreach (Molecule m in cChemEq.rightsideC.getMolecules())
                {

                    if (BalancedMolecule.strNoCoefNoPlus == m.strNoCoefNoPlus)
                    {
                        newRightSide += BalancedMolecule.str + "+";
                    }
                    else
                    {
                        newRightSide += m.str.Replace("+", "") + "+";
                    }
                }
                newLeftSide = newLeftSide.TrimEnd(new char[] { '+' });
                newRightSide = newRightSide.TrimEnd(new char[] { '+' });
                newStr = newLeftSide + "=" + newRightSide;
                
            }
            cChemEq = new ChemEquation(newStr);

        }

        /// <summary>
        /// Builds one equation per distinct element found on the left side, in first-seen order.
        /// Each left molecule holding the element adds its atom count times its letter, and each
        /// right molecule holding it does the same on the other side; a count of 1 is left off.
        /// Example: H2+O2=&gt;H2O yields 2s=2z for H and 2t=z for O. An element found in no right
        /// molecule gets 0 on the right.
        /// </summary>
        public string systemOfEquationsToSolve()
        {
            System.Collections.ObjectModel.Collection<string> varList = new System.Collections.ObjectModel.Collection<string>();
            string eqnRightSide = "";
            foreach (Molecule m in cChemEq.leftsideC.getMolecules())
            {
   
                System.Collections.ObjectModel.Collection<ExprStr> mol = m.getMoleculesElements();
                for (int l = 0; l < mol.Count; l++)
                {
                    string element = mol[l].str.Replace(mol[l].numerator.valu.str, "").Replace("+", "");
                    if (!varList.Contains(element))
                    {
                        varList.Add(element);
                        string nn = mol[l].numerator.valu.str;
                        string strleft2 = "";
                      
                        if (nn.Replace("+", "") == "1")
                        {
                            strleft2 = getVarLeftSide(m);
                        }
                        else
                        {
                            strleft2 = nn + getVarLeftSide(m);
                            
                        }

                        
                        // Another left molecule is added only when its text, with '+' removed,
                        // differs from this molecule's.
                        foreach (Molecule m2 in cChemEq.leftsideC.getMolecules())
                        {
                            
                            if (m.str.Replace("+", "") != m2.str.Replace("+", ""))
                            {
                                
                                System.Collections.ObjectModel.Collection<ExprStr> mol2 = m2.getMoleculesElements();
                                for (int l2 = 0; l2 < mol2.Count; l2++)
                                {
                                   
                                    
                                    string cf = mol2[l2].numerator.valu.str;
                                    string element2 = mol2[l2].str.Replace(cf, "").Replace("+", "");
                                   
                                    if (element == element2)
                                    {
                                        

                                        if (cf.Replace("+", "") == "1")
                                        {
                                            strleft2 += "+" + getVarLeftSide(m2);
                                        }
                                        else
                                        {
                                              strleft2 += "+" + cf + getVarLeftSide(m2);
                                        }
                                    }
                                    
                                }
 
                            }
                            
                        }

                        strleft2 += "=";
                        Boolean foundright = false;
                        foreach (Molecule m2 in cChemEq.rightsideC.getMolecules())
                        {
                            System.Collections.ObjectModel.Collection<ExprStr> mol2 = m2.getMoleculesElements();
                            for (int l2 = 0; l2 < mol2.Count; l2++)
                            {
                                
                                string cf = mol2[l2].numerator.valu.str;
                                string element2 = mol2[l2].str.Replace(cf, "").Replace("+", "");

                                if (element == element2)
                                {
                                    foundright = true;
                                    if (cf.Replace("+", "") == "1")
                                    {
                                        strleft2 += getVarRightSide(m2) + "+";
                                    }
                                    else
                                    {
                                        strleft2 += cf + getVarRightSide(m2) + "+";
                                    }
                                }
                                
                            }
                        }
                        if (!foundright) // can't be canceled out on both sides
                        {
                            strleft2 += "0";
                        }


                        strleft2 = strleft2.TrimEnd(new char[] { '+' });
                        eqnRightSide += strleft2 + ",";
                    
                    }
                  
                    
                }
                
            }

            // A '+' goes at the front and after every '=', so only the first equation gains a
            // leading '+'.
            eqnRightSide = "+"+eqnRightSide.TrimEnd(new char[] { ',' }).Replace("=", "=+");
            return eqnRightSide;
        }

        /// <summary>
        /// Letters follow position on the left side, s for the first molecule through y for the
        /// seventh; matching ignores '+', and a molecule that is not found gives an empty string.
        /// </summary>
        public string getVarLeftSide(Molecule mol)
        {
            string[] variables = new string[7] { "s", "t", "u", "v", "w", "x", "y"};
            string var = "";
            int n = 0;
            foreach(Molecule m in cChemEq.leftsideC.getMolecules())
            {
                if (m.str.Replace("+", "") == mol.str.Replace("+", ""))
                {
                    var = variables[n];
                    break;
                }
                n++;
            }
            return var;
        }

        /// <summary>
        /// Right-side letters follow position the same way, starting at z; they share no letter
        /// with the left set, so every molecule has its own variable.
        /// </summary>
        public string getVarRightSide(Molecule mol)
        {
            string[] variables = new string[7] { "z", "m", "n", "l", "o", "p", "q" };
            string var = "";
            int n = 0;
            foreach (Molecule m in cChemEq.rightsideC.getMolecules())
            {
                if (m.str.Replace("+", "") == mol.str.Replace("+", ""))
                {
                    var = variables[n];
                    break;
                }
                n++;
            }
            return var;
        }

        /// <summary>
        /// Writes the current equation with each molecule preceded by its letter wrapped in '!', in
        /// the same letters and order as getVarLeftSide and getVarRightSide. newBalance can then
        /// put a value in place of a tag by plain text replacement. Example: H2+O2=&gt;H2O gives
        /// "!s!H2+!t!O2=&gt;!z!H2O".
        /// </summary>
        public string setcChemVars()
        {
            string[] variables = new string[7] { "!s!", "!t!", "!u!", "!v!", "!w!", "!x!", "!y!" };
            string matrix = "";
            int n = 0;
            foreach (Molecule m in cChemEq.leftsideC.getMolecules())
            {
                matrix = matrix + variables[n] + m.str.TrimStart('+') + "+";
                n++;
            }

            matrix = matrix.TrimEnd(new char[] { '+' }) + "=>";
            string[] variables2 = new string[7] { "!z!", "!m!", "!n!", "!l!", "!o!", "!p!", "!q!" };

            n = 0;
            foreach (Molecule m in cChemEq.rightsideC.getMolecules())
            {
                matrix = matrix + variables2[n] + m.str.TrimStart('+') + "+";
                n++;
            }
            matrix = matrix.TrimEnd(new char[] { '+' });
            return matrix;
        }

        /// <summary>
        /// When any value in the comma-separated "var=value" list is a fraction, every equation is
        /// multiplied by the least common denominator of the fractional values and solved again for
        /// its variable. Example: "s=1,z=1/2" has LCD 2 and becomes s=2 and z=1. Without fractions
        /// the input is returned unchanged.
        /// </summary>
        public string getWholeNumberAnswers(string sysOfEquationsSolutions)
        {
            string[] splitted = sysOfEquationsSolutions.Split(new char[] { ',' });
            Boolean areFractions = false;
            string newSol = "";
            string justFrac = "";
            foreach (string ans in splitted)
            {
                CompoundExprStr fraction = new EquationStr(ans).RightSide.getExpr(0);
                newSol += fraction.str + ",";
                if (fraction.IsFraction)
                {
                    areFractions = true;
                    justFrac += fraction.str + ",";
                }
            }

            newSol = newSol.TrimEnd(',');
            justFrac = justFrac.TrimEnd(',');


            string sysOfEquationsSolutions2 = sysOfEquationsSolutions;
            if (areFractions)
            {
                sysOfEquationsSolutions2 = "";
                string frac = new Solver.CompoundPolyOper(justFrac, _probInfo).findLCD().last;
                foreach (string ans in splitted)
                {
                    // The multiplier is appended as text, giving for example "s=1*2", and the
                    // equation is solved for its left-hand variable.
                    sysOfEquationsSolutions2 += new EquationOperCore(ans + "*" + frac, _probInfo, new EquationStr(ans).LeftSide.replaceFrontPlus()).Solve().last + ",";
                }
                sysOfEquationsSolutions2 = sysOfEquationsSolutions2.TrimEnd(',');
            }
            return sysOfEquationsSolutions2;
        }
    }
}
