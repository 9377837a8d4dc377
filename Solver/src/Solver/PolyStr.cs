using System;
using System.Collections.ObjectModel;
using Solver;
using Solver.Core;
using Solver.Input;
using Variables = Solver.General.Variables;

namespace Solver
{
    /// <summary>
    /// String-backed polynomial that caches its term split on first use.
    /// </summary>
    public class PolyStr : PolyBase
    {
        ExprStr[] _getExprAll;
        Collection<ExprStr> _getExprAlla;
        bool didGetExprAll;

        public PolyStr(string inTxt) 
            {
             str = inTxt;

            }

        public PolyStr()
            {
            }

        #region properties
        //if any of the expression have no variable it returns true
        public bool HasConstantExpr()
        {
   
            foreach (ExprStr xs in getExprAll())
            {
                if (!xs.hasVariable())
                    {return true;}
            }
            return false;
        }

       
        //if each term doesn't have the variable, returns it's false
        public bool HasVarInEveryExpr(string var)
        {
            foreach (ExprStr xs in getExprAll())
            {
                if (!xs.hasVariable(var))
                    { return false; }
            }
            return true;

        }

        //returns true if a term has zero in the numerator
        public bool hasZeroInNumerator()
        {
            foreach (ExprStr xs in getExprAll())
            {
                if (xs.numerator.isZero)
                    {
                        return true;
                    }
            }
            return false;
        }

        //returns true if a expression has a zero in the denominator
        public bool hasZeroInDenominator()
        {
            foreach (ExprStr xs in getExprAll())
            {
                if (xs.denominator.isZero)
                { return true; }
            }
            return false;
        }

        //estimates the order of a term numerically
        private double detOrder(string ex, string var)
        {
            double A1 =1.0f;
            double h = .0001;
            var yvar = "y";
            if (var == "y")
                yvar = "x";
            // Either x or y may stand for the second variable, so whichever one is not var is held
            // fixed.
            if (ex.Contains(var) || ex.Contains(yvar))
            {
                double order = 0.0;

                // Absolute value expressions are skipped and give order 0.
                if (!ex.Contains("|") && !ex.Contains("abs") )
                {

                    ex = ex.Replace(yvar, "(" + yvar + ")");

                    string orig = ExprEval.CleanExpression(ex.Replace(var, "(" + var + ")"));

                    double ftotal = ExprEval.EvaluateExpression(orig.Replace(var, "0").Replace(yvar, "0"));
                    ex = orig.Replace(yvar, "1.0142").Replace(var, A1 + "");
                    double xVal = ExprEval.EvaluateExpression(ex) - ftotal;
                    ex = orig.Replace(yvar, "1.0142").Replace(var, (A1 + h) + "");
                    order = Math.Round(((ExprEval.EvaluateExpression(ex) - ftotal - xVal) / .0001) / xVal,2);
                }
                return order;
            }
            else
                return 0;
        }

        //converts to integer
        public int toInt()
        {
            return Convert.ToInt16(this.str);
        }

        //returns true if every term is a monomial
        public bool isPolynomial
        {
            get
            {
                foreach (ExprStr xs in getExprAll())
                { if (!xs.isMonomial) { return false; } }
                return true;
            }
        }

        //returns true if a term is a function
        public bool isFunction
        {
            get
            {
                return
                    Variables.FunctionDeclaration.IsMatch(this.str) ||
                    Variables.FunctionDeclaration2.IsMatch(this.str) ||
                    Variables.FunctionEvaluate.IsMatch(this.str) ||
                    Variables.FunctionEvaluate2.IsMatch(this.str) ||
                    Variables.FunctionStart.IsMatch(this.str);
            }
        }

        //returns true if a variables is in multiple terms
        public bool hasVariableInMultipleTerms(string var)
        {
            int vcount = 0;

            foreach (ExprStr xs in getExprAll())
            {
                if (xs.hasVariable(var))
                { vcount++; }
            }
            return (vcount > 1);
        }
       
        //gets a a expression by an int
        public ExprStr getExpr(int which)
        {
            if (which <= (getExprAll().Length - 1))
            {
                return this.getExprAll(which);
            }
            else
                return new ExprStr("");
        }

        //gest a expression by index
        public ExprStr getExprAll(int which)
        {
            if (which <= _getExprAll.Length - 1)
            {
                return _getExprAll[which];
            }
            else
                return new ExprStr("");
        }

        //gets all expressions
        public ExprStr[] getExprAll()
        {
            // Terms are split once and cached, so later changes to str are not reflected here.
            if (!didGetExprAll)
            {
                System.Collections.ObjectModel.Collection<string> exprlist = this._baseGetExprAllStr();
                ExprStr[] exprlist2 = new ExprStr[exprlist.Count - 1 + 1];
                this._getExprAll = new ExprStr[exprlist.Count - 1 + 1];
                for (int i = 0; i <= exprlist.Count - 1; i++)
                {
                    ExprStr exprm = new ExprStr(exprlist[i]);
                    // The id of each term is its position and is used by getRemainingExpr and
                    // getPrecedingExpr to locate a term.
                    exprm.id = i;
                    exprlist2[exprm.id] = exprm;
                    this._getExprAll[exprm.id] = exprm;
                }
                didGetExprAll = true;
            }
            return this._getExprAll;
        }

        //gets all expressions as a list
        public Collection<ExprStr> getExprAlla()
        {
            if (this._getExprAlla == null)
            {
                System.Collections.ObjectModel.Collection<string> exprlist = this._baseGetExprAllStr();
                this._getExprAlla = new System.Collections.ObjectModel.Collection<ExprStr>();
                for (int i = 0; i <= exprlist.Count - 1; i++)
                {
                    ExprStr exprm = new ExprStr(exprlist[i]);
                    exprm.id = i;
                    this._getExprAlla.Add(exprm);
                }
            }
            return this._getExprAlla;
        }

        //returns true if the polynomial is compound
        public virtual bool IsCompound
        {
            get
            {

                if (hasParen || hasRadical || hasABS || hasSpecial)
                {
                    foreach (ExprStr ys in getExprAll())
                    {
                        if (ys.IsCompound) { return true; }
                    }
                }
                return false;
            }
        }

        //returns true if the polynomial is zero
        public bool IsZero()
        {
            // A polynomial counts as zero only when it is the single term 0; "x-x" does not count.
            return (this.numberOfTerms == 1 && this.getExpr(0).isZero());
        }

        //returns true if the polynomial is one
        public bool IsOne()
        {
            return (this.numberOfTerms == 1 && this.getExpr(0).isOne());
        }

        //gets the remaining terms left starting from a starting term
        public string getRemainingExpr(ExprStr startTerm)
        {
            bool found = false;
            string holder = "";
            foreach (ExprStr ys in getExprAll())
            {
                if (ys.id == startTerm.id) { found = true; }
                else if (found) { holder += ys.str; }
            }
            return holder;
        }

        //gets the preceding expr from a starting term
        public string getPrecedingExpr(ExprStr startTerm)
        {
            bool found = false;
            string holder = "";
            found = true;
            foreach (ExprStr ys in getExprAll())
            {
                // Returns the terms before startTerm, or every term if startTerm is not found.
                if (ys.id == startTerm.id) { found = false; return holder; }
                else if (found) { holder += ys.str; }
            }
            return holder;
        }

        //returns true if a polynomial has a complex expression
        public bool hasComplexExp
        {
            get
            {
                bool check1 = false;
                if (str.IndexOf("^") > 0)
                {
                    foreach (ExprStr xs in getExprAll())
                    {
                        check1 = (check1 || xs.numerator.hasComplexExp || xs.denominator.hasComplexExp);
                    }
                }
                return check1;
            }//end gets
        }


        //returns true if a polynomial has a negative expression
        public bool hasNegExp
        {
            get
            {
                bool check2 = false;
                foreach (ExprStr xs in getExprAll())
                {
                    check2 = (check2 || xs.hasNegExp);
                }
                return check2;
            }//end gets
        }

        //returns true if a variables is in the denominator
        public bool hasVarInDenom(String var)
        {
            foreach (ExprStr xs in getExprAll())
            {
                if (xs.HasVarInDenom(var))
                { return true; }
            }
            return false;
        }

        //returns true if ANY variables is in the denominator
        public bool hasVarInDenom()
        {

            if (hasFraction)
            {
                foreach (ExprStr xs in getExprAll())
                {
                    if (xs.HasVarInDenom())
                    { return true; }
                }
            }
            return false;
        }

        //returns true if i is in the denominator
        public bool hasIInDenom()
        {

            if (hasFraction)
            {
                foreach (ExprStr xs in getExprAll())
                {
                    if (xs.denominator.hasVariable("i"))
                    { return true; }
                }
            }
            return false;
        }

        //returns true if a radical is in the denominator
        public bool hasRadicalInDenom()
        {

            if (hasFraction)
            {
                foreach (ExprStr xs in getExprAll())
                {
                    if (xs.denominator.hasRadical)
                    { return true; }
                }
            }
            return false;
        }

        //returns true if an expression as a fraction exponent
        public bool hasFracExp()
        {
            bool fracExp = false;
            if (hasExponent() && hasFraction)
            {
                foreach (ExprStr xs in getExprAll())
                {
                    fracExp = (fracExp || xs.hasFracExp);
                }
            }
            return fracExp;
        }

        //returns true if a polynomial is quadratic
        public bool IsQuadratic(string var) { return IsQuadratic(var, 2); }
        public bool IsQuadratic(string var, int numVars)
        { return Solver.General.Numeric.Equals(FindDegreeLagrange(var, numVars), 2); }

        //finds the quadrtic variable
        public string FindQuadraticVar(int numVars)
        {
            //holder to hold the quadratic variable
            string holder = "";

            //check all variables in an expression
            foreach (string var in this.getExpr(0).varList())
            {
                if (this.IsQuadratic(var, numVars)) { holder += var; }
            }
            // Only the first three terms are examined for quadratic variables.
            if (numberOfTerms > 1)
            {
                //check all variables in an expression
                foreach (string var in this.getExpr(1).varList())
                {
                    if (this.IsQuadratic(var, numVars) && (holder.IndexOf(var) < 0)) { holder += var; }
                }
                if (numberOfTerms > 2)
                {
                    //check all variables in an expression
                    foreach (string var in this.getExpr(2).varList())
                    {
                        if (this.IsQuadratic(var, numVars) && (holder.IndexOf(var) < 0)) { holder += var; }
                    }
                }
            }

            return holder;
        }

        //find the number of terms containing the variable
        public int numberOfTermsContainingVar(string var)
        {
            int numTerms = 0;

            foreach (ExprStr xs in getExprAll())
            {
                if (xs.hasVariable(var)) { numTerms++; }
            }

            return numTerms;
        }

        #endregion
      

        //converts from tags into a polynomial
        public void convertFromTags()
        {
            str = Problem.addInitialPlusSigns(str); 
        }

        //combines all the terms into a single term
        public bool combineIt(bool forceCombine, bool forceDivide)
        {
            bool simple = false;
            {
                if (forceCombine) // if its forced to combine
                    simple = true;
                else if (forceDivide && this.hasVariable()) // statement forcing a divide out if it has long division 
                    simple = false;
                else if (numberOfTerms > 1) // if there is more than one term
                {
                    CompoundPolyStr compound = new CompoundPolyStr(new SimplePolyOper(str, Variables.GProbInfo, true).simplify().last); // combine the terms and see if the results are a single term
                    if (compound.numberOfTerms == 1) // if the results are a single term
                    {
                        CompoundExprStr comp1 = new CompoundExprStr(compound.str);
                        if (comp1.divideItOut(forceDivide))// see if the single term divided by 1 gives the same results, if so, don't combine terms .. or else the division will be lost
                            simple = false;
                        else
                            simple = true;
                    }

                    else// if the terms aren't combined into a single term, stop.
                        simple = true;
                }
                else// if there is a single term, stop
                    simple = false;

                
            }
           
         return simple;  
        }

        //checks if a trinomial is factorable
        public bool isTrinomialFactorable()
        {
            bool find = false;
            if (numberOfTerms == 3)
            {
                //get qudratic variable
                var q = this.FindQuadraticVar(2);
                if (q != "")
                {
                    //'3x^2'+bx+c's entire solving system depends on finding the GCF of ax^2 and c. This checks to make sure that GCF is a variable, which will cause the denominator to have
                    //a variable later on in the solving process.
                    if (this.numberOfTerms == 3 && (!this.hasComplexExp) && (this.hasVariable()) && (!(this.hasVarInDenom())) && q.Length == this.varList().Count)
                    {
                        foreach (var var in this.getExpr(0).varList())
                        {
                            find = true;
                            if (q.IndexOf(var) < 0)
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    ExprStr r1 = null;
                    var var = (this.getExpr(0)).getVar(0);
                    // Checks whether the middle exponent equals half the leading exponent, as in
                    // x^4+x^2+c.
                    r1 = (new ExprStr(new PolyOper("(" + ((this.getExpr(0)).numerator.getPower(var, 1).str) + ")/2", Variables.GProbInfo).simplify(false).last));
                    if (((this.getExpr(1)).numerator.getPower(var, 1).insideParen.replaceFrontPlus()) != r1.replaceFrontPlus())
                    { return false; }
                    else return true;

                }
            }
            return find;
        }

        //checks if a pre defined order can be divided by a coefficient
        public bool checkOrderDivisibleBy(string var, string o)
      {
            ExprStr f2121 = new PolyOper(get_order(var) + "/(" + o + ")", new ProblemInfo()).simplify(false).toExprStr();

            // The order must divide evenly by o; an empty result also counts as not divisible.
            if (f2121.IsFraction || f2121.str == "")
                return false;
            else return true;
       
      }

      //gets the order of the polynomial.....actually.... gets the largest exponent within the polynomial
        public string get_order(string var)
      {
          string y = "0";
          PowStr f = null;
       
          //if it doesn't have the variable, might as well not bother looking, it wouldn't have an exponent.
          if (!this.hasVariable(var))
              return y;
          foreach (ExprStr h in this.getExprAll())
          {
              // A compound term makes the order unknown and returns the sentinel "1000".
              if (h.IsCompound)
                  return "1000";
              f = new PowStr(new PolyOper(h.numerator.getPower(var, 1).str, new ProblemInfo()).simplify(false).lastOrOriginal(h.numerator.getPower(var, 1).str));
              // Only plain, numeric, whole-number, non-fractional exponents can raise the order.
              if (!f.insideParen.IsCompound && !f.insideParen.getExpr(0).IsFraction &&  (f.hasVariable() == false) && (!f.hasDecimal()) && Convert.ToSingle(f.insideParen.str) > Convert.ToSingle(y))
                  y = f.insideParen.str;
          }
          return y;
      }

        //this gets the value that a is in a quadratic  ax^2
      public string get_a(string var)
      {
          SimplePolyOper dq = new SimplePolyOper(str,new ProblemInfo());
          // Reorders str in place to descending powers, so a, b and c are read by term position;
          // this mutates the polynomial.
          str = dq.descendingOrder().lastOrOriginal(str);
          didGetExprAll = false; _getExprAlla = null; _getExprAllStr = new Collection<string>(); _numberOfTerms = -1;
          return getCoef(0,var).ToString();
      }//end get_a

      //gets the value of b in a quadratic. bx
      public string get_b(string var)
      {
          SimplePolyOper dq = new SimplePolyOper(str,new ProblemInfo());
          str = dq.descendingOrder().lastOrOriginal(str);
          didGetExprAll = false; _getExprAlla = null; _getExprAllStr = new Collection<string>(); _numberOfTerms = -1;
          return getCoef(1,var).ToString();
      }//end gets

      //gets the value of c in a quadratic c
      public string get_c(string var)
      {
          SimplePolyOper dq = new SimplePolyOper(str,new ProblemInfo());
          str = dq.descendingOrder().lastOrOriginal(str);
          didGetExprAll = false; _getExprAlla = null; _getExprAllStr = new Collection<string>(); _numberOfTerms = -1;
          // With more than three terms, c is taken as the concatenation of every term from the
          // third on.
          if (this.numberOfTerms > 3)
          {
              string h4 = "";
              for (int i = 2; i <= (this.numberOfTerms - 1); i++)
                  h4 = h4 + this.getExpr(i).str;
              return h4;
          }
          else
              return getCoef(2,var).ToString();
      }//end gets

       //returns true if has a fraction.
      public bool hasFraction
      {
          get
          {
              if (str.Contains("/"))
              {
                  foreach (ExprStr xs in getExprAll())
                  {
                      if (xs.IsFraction)
                          { return true; }
                  }
              }
              return false;
          }//end gets
      }

        //gets the coeficient of a polynomial
      private double getCoef(int which, string var)
      {
          double numer = 0;
          double denom = 0;
       
          // Positions past numberOfTerms return 0/1; a position equal to numberOfTerms reads an
          // empty term.
          if (which <= numberOfTerms)
          {
              numer = makeQuadratic(var).getExpr(which).numerator.valu.ToDouble();
              denom = makeQuadratic(var).getExpr(which).denominator.valu.ToDouble();
          }
          else
          {
              numer = 0;
              denom = 1;
          }
          return numer / denom;
      }

      //makes the polynomial quadratic if it can be.... if it makes sense...
      private PolyStr makeQuadratic(string var)
        {
            //check to see if it can be a quadratic
            if (this.IsQuadratic(var))
            {
                //3 terms... NO NEED TO CHANGE IT....
                if (this.numberOfTerms == 3)
                {
                    return new PolyStr(this.str);
                }
                //TWO TERMS, MAKE it: +000 +00x +00?
                else if (this.numberOfTerms == 2)
                {
                    //if the variable has a +1 exponent and introduce into the polynomial
                    if ((this.getExpr(1)).numerator.getPower(var, 1).str == "+1")
                    {
                        return new PolyStr(this.getExpr(0).str + this.getExpr(1).str + "+0");
                    }
                    else
                        return new PolyStr(this.getExpr(0).str + "+0x" + this.getExpr(1).str);
                }
                else // make it: +000 +00x +00
                    return new PolyStr(this.getExpr(0).str + "+0x+0");

            }
            else
                return new PolyStr("");
        }

      //checks if two terms are equal
        public bool get_isEquivalentTo(PolyStr poly)
        {
            var pol = null as PolyStr;
             if (str != "")
            {
                pol = poly;
                if (str == pol.str)
                    return true;
                // Cheap checks are tried before rearranging, and only simple polynomials with the
                // same term count are compared after ordering.
                if ((pol.numberOfTerms == numberOfTerms) && !IsCompound && !pol.IsCompound)
                {
                    var a = AlgStr.cleanIt(str, false, false);
                    var b = AlgStr.cleanIt(pol.str, false, false);
                    if (a == b)
                        return true;
                    StepHolder piss1 = new SimplePolyOper(str, new ProblemInfo(), false, false, false, false, false, true, false, false, false, false, false, false).ArrangePoly(false, true);
                    StepHolder piss2 = new SimplePolyOper(pol.str, new ProblemInfo(), false, false, false, false, false, true, false, false, false, false, false, false).ArrangePoly(false, true);

                    if ((piss1 != null) && (piss1.last != ""))
                        a = new ExprStr(piss1.last).replaceFrontPlus();
                    else a = replaceFrontPlus();
                    if ((piss2 != null) && (piss2.last != ""))
                        b = new ExprStr(piss2.last).replaceFrontPlus();
                    else b = pol.replaceFrontPlus();
                    a = AlgStr.cleanIt(a, false, false);
                    b = AlgStr.cleanIt(b, false, false);

                    if (a == b)
                        return true;
                }
            }
            return false;


        }

      //gets the complex conjugate of a complex term
      public PolyStr getComplexConj()
      {
          ExprStr ts = null;
          ExprStr xy1 = new ExprStr();
          string a=null;
          if (this.hasImag())
          {
              if (this.numberOfTerms == 2 && this.numberOfTermsContainingVar("i") == 1)
              {
                  foreach (ExprStr xs in getExprAll())
                  {
                      if (xs.hasVariable("i"))
                          { xy1 = new ExprStr(xs.getExprExceptVar("i")); }
                      else
                        { ts = xs; }
                  }
              }
              else if (this.numberOfTerms == 1)
              {
                  if (this.hasVariable("i"))
                  {
                      xy1 = new ExprStr(this.getExpr(0).getExprExceptVar("i"));
                      ts = new ExprStr("");
                  }
                  else
                  {
                      xy1 = new ExprStr("");
                      ts = this.getExpr(0);
                  }
              }
              else
              {
                  // More terms, or several imaginary ones: each imaginary term changes sign.
                  a = "";
                  foreach (ExprStr xs in getExprAll())
                  { a += xs.hasVariable("i") ? xs.changeSignStr() : xs.str; }
                  return new PolyStr(a);
              }
              string sign1 = null;
              if (xy1.isOne())
                  sign1 = "-";
              else if (xy1.isNegOne())
                  sign1 = "+";
              else if (xy1.isNegative)
                  sign1 = "+" +xy1.absNoSign();
              else
                  sign1 = "-" + xy1.absNoSign();
              a = ts.str + sign1 + "i";
          }
          else
              a = str;

          return new PolyStr(a);
        }

      //gest the expression of a power
      public ExprStr exprOfPower(string pow)
      {
          string to2 = "";
          string holder = "";
          to2 = getVar(0);
          foreach (ExprStr xs in getExprAll())
          {
              if ((xs.numerator.getPower(to2,1).insideParen.replaceFrontPlus()) == (new ExprStr(pow).replaceFrontPlus()))
              {
                  holder += xs.str;
              }
          }
          // Several terms with the same power are combined by factoring out the GCF with respect
          // to the first variable.
          if ((new PolyStr(holder)).numberOfTerms > 1)
              return new ExprStr(new SimplePolyOper(holder,Variables.GProbInfo).factorGCF(false, false, "", false, false, to2).last);
          else
          {
              if (holder != "")
                  return new ExprStr(holder);
              else
              {
                  // A missing power returns an explicit zero term so callers always get a
                  // coefficient.
                  if (pow != "+0")
                      return new ExprStr("+0" + to2 + "^" + pow + "^");
                  else return new ExprStr("+0");
              }
          }
      }

      //gets the coeffiecnt of a term by the exponent of it.  
        //test.getCoefficientOfTerm("x",2) will get the important coefficient of the quadratic in: x^3+4x^2-5x-8
      public string getCoefficientOfTerm(string var, int degree)
      {
          string answer = "";
          foreach (ExprStr ex in getExprAll())
          {
              // If several terms share the degree, the last one wins.
              if (ex.hasVariable(var) && ex.numerator.getPower(var).insideParen.toDecimal() == degree)
                  answer = ex.valueStr();
          }
          return answer;
      }

      public override string ToString()
      {
          return str;
      }
    }//end class PolyStr

    #region
    public class PowStr : FactorStr
    {
        #region variables

        #endregion
        #region getset

        public bool isCompound
        {
            get
            {
                if (this.hasParen || this.hasVariable() || this.insideParen.hasFraction || this.insideParen.numberOfTerms > 1)
                {
                    return true;
                }
                else
                    return false;
            }
        }

        public bool isNegative
        { get { if (insideParen.getExpr(0).isNegative) return true; else return false; } }

        //get's the powStr that won't break down a term into smalller pieces, giving a bigger estimate.
        public string getLargerExponent(PowStr exp2)
        {

            string ts = str;
            string ts1 = exp2.str;

            // When exactly one side is empty the other side is returned, and both empty gives "".
            if ((exp2.str == "") && (str != ""))
                return str;
            else if ((exp2.str != "") && (str == ""))
                return exp2.str;
       
            else if (exp2.variableCount == this.variableCount && str != "")
            {
                // Variables are replaced by 1.2 and both sides evaluated at 1.1 to pick the
                // numerically larger exponent.
                foreach (var variable in this.VarListNoConstantsA())
                {
                    ts = new PowStr(ts).Substitute(variable, "1.2",false);
                    ts1 = new PowStr(ts1).Substitute(variable, "1.2",false);
                }
                
                double tsValue = (new GraphEvaluate("y=" + ts, -10.0f, 10.0f, false).evaluate(1.1));
                double ts1Value = (new GraphEvaluate("y=" + ts1, -10.0f, 10.0f, false).evaluate(1.1));
                if (tsValue > ts1Value)
                    return ts;
                else return ts1;
            }
            else
                return "";

          
        }
        #endregion
        #region override
        public override PolyStr insideParen
        {
            get
            {
                // The parentheses are unwrapped only for one factor with unit coefficient, so 2(x)
                // stays whole.
                if (str.TrimStart('+').StartsWith("(") && str.EndsWith(")"))
                {
                    CompoundFactorStr cf = new CompoundFactorStr(str);
                    if (base.insideParen.str != "" & cf.frontTerm.isOne && cf.FactorCount == 1)
                        return base.insideParen;
                    else
                        return new PolyStr(str);
                }
                else return new PolyStr(this.str);
            }
        }
        #endregion
        
        //returns true if the poly str has a value or variable in it... basic powers...
        public bool isNotOne
        {
            get
            {
                if (this.str != "+1" && this.str != "1" && this.str != "")
                {
                    return true;
                }
                else
            return false;
            }
        }

        //returns true if the power is zero
        public bool isZero
        {
            get
            {
                // A fast string check before the parse.
                if (str.IndexOf("0") >= 0)
                {
                    string BZ = insideParen.replaceFrontPlus();
                    if ((str == "+0") || (str == "0") || (BZ == "0") || (BZ == "0.0"))
                        return true;
                    else return false;
                }
                else return false;
            }
        }

        public bool checkNumeric()
        {
            bool ab = false;
            var iP = insideParen;
            // Numeric means no variable, constant, fraction, radical, abs or special part.
            if (!iP.hasVariable() && !iP.hasConstant && !iP.hasFraction && !iP.hasRadical && !iP.hasABS && !iP.hasSpecial)
            {
                ab = true;
            }

            return ab;
        }

        public bool isSquared()
        {
            if ((insideParen.str == "+2") || (insideParen.str == "2"))
                return true;
            else
                return false;
        }

        public bool isOne()
        {
            if ((insideParen.str == "+1") || (insideParen.str == "1"))
                return true;
            else
                return false;
        }

        public PowStr(string inTxt) : base(inTxt) { }
        public PowStr() 
        {}
    }//end powStr
    #endregion
}
