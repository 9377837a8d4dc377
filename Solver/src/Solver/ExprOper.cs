/*
 * Wraps one expression and, at construction, chooses the IOperations implementation that will run
 * it. The choice comes from scanning the text for characters such as "(", "~", "%", "!" and "|"
 * and from asking ExprStr and CompoundExprStr about its factors. The option flags are stored
 * read-only and handed on to the chosen operator. Most members forward to it, and the explicit
 * interface implementations go through the public lowercase wrappers so both paths behave alike.
 * removeExtraParen, convertToRadical, expandExpToExpr and InsertParenthesesForMultFactors build
 * their own operators or do their own rewriting instead.
 */
using Solver.General;
using static Solver.General.Variables;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using Solver.Calculus;
using Solver.Input;
using static Solver.General.Completed;

namespace Solver
{
   class ExprOper : IOperations
   {
      private readonly ExprStr cExprTxt;
      private readonly bool noMultiply;
      private readonly string _nextOper = "";
      /// <summary>
      /// Not read-only because getExprType and removeExtraParen fill it in after construction; it
      /// holds a compound view of the same text, or null until one is needed.
      /// </summary>
      private CompoundExprStr cExprTxtc;
      private readonly bool _noRational;
      private readonly bool _divideIt;
      private readonly bool _noImag;
      private readonly bool _noReduce;
      private readonly bool _dontFactor;
      private readonly bool _makeDecimal;
      /// <summary>
      /// The chosen implementation that most members forward to.
      /// </summary>
      private readonly IOperations cOper;
      private readonly bool _forceToSingle;
      private readonly bool _noReorder;
      private readonly bool _noExpand;
      private readonly bool _noDoubleTriple;
      private readonly bool _noMinimize;
      private readonly bool _noCheckMultiplyOut;
      private readonly bool _multiplyIt;
      private readonly ProblemInfo probInfo;

      public ExprOper(string initStr, ProblemInfo pInfo,
                      bool dontMultiply = false, bool noRational = false, bool divideIt = false,
                      bool forceTosingle = false, bool noImag = false, bool noReduce = false,
                      bool dontFactor = false, bool makeDecimal = false,
                      bool noReorder = false, bool noExpand = false, bool noDoubleTriple = false,
                      bool noMinimize = false, bool noCheckMultiplyOut = false, bool multiplyOut = false,
                      string nextOper = "")
      {
         cExprTxt = new ExprStr(initStr);
         noMultiply = dontMultiply;
         _noRational = noRational;
         _divideIt = divideIt;
         _forceToSingle = forceTosingle;
         _noImag = noImag;
         _noReduce = noReduce;
         _dontFactor = dontFactor;
         _makeDecimal = makeDecimal;
         probInfo = pInfo;
         _noReorder = noReorder;
         _noExpand = noExpand;
         _noDoubleTriple = noDoubleTriple;
         _noMinimize = noMinimize;
         _noCheckMultiplyOut = noCheckMultiplyOut;
         _multiplyIt = multiplyOut;
         _nextOper = nextOper;
         // Must stay last: getExprType reads probInfo and the flags assigned above.
         cOper = getExprType();
      }

      public ExprOper(ExprStr ex, ProblemInfo pInfo,
                      bool dontMultiply = false, bool noRational = false, bool divideIt = false,
                      bool forceTosingle = false, bool noImag = false, bool noReduce = false,
                      bool dontFactor = false, bool makeDecimal = false, bool noReorder = false,
                      bool noExpand = false, bool noDoubleTriple = false, bool noMinimize = false,
                      bool noCheckMultiplyOut = false, bool multiplyOut = false, string nextOper = "")
      {
         cExprTxt = ex;
         noMultiply = dontMultiply;
         _noRational = noRational;
         _divideIt = divideIt;
         _forceToSingle = forceTosingle;
         _noImag = noImag;
         _noReduce = noReduce;
         _dontFactor = dontFactor;
         _makeDecimal = makeDecimal;
         probInfo = pInfo;
         _noReorder = noReorder;
         _noExpand = noExpand;
         _noDoubleTriple = noDoubleTriple;
         _noMinimize = noMinimize;
         _noCheckMultiplyOut = noCheckMultiplyOut;
         _multiplyIt = multiplyOut;
         _nextOper = nextOper;
         cOper = getExprType();
      }

      public ExprOper(CompoundExprStr ex, ProblemInfo pInfo,
                      bool dontMultiply = false, bool noRational = false, bool divideIt = false,
                      bool forceTosingle = false, bool noImag = false, bool noReduce = false,
                      bool dontFactor = false, bool makeDecimal = false,
                      bool noReorder = false, bool noExpand = false, bool noDoubleTriple = false,
                      bool noMinimize = false, bool noCheckMultiplyOut = false, bool multiplyOut = false,
                      string nextOper = "")
      {
         // The given compound view is kept, but getExprType replaces it with a fresh one when the
         // text is compound and contains one of its trigger characters.
         cExprTxtc = ex;
         cExprTxt = new ExprStr(ex.str);
         noMultiply = dontMultiply;
         _noRational = noRational;
         _divideIt = divideIt;
         _forceToSingle = forceTosingle;
         _noImag = noImag;
         _noReduce = noReduce;
         _dontFactor = dontFactor;
         _makeDecimal = makeDecimal;
         probInfo = pInfo;
         _noReorder = noReorder;
         _noExpand = noExpand;
         _noDoubleTriple = noDoubleTriple;
         _noMinimize = noMinimize;
         _noCheckMultiplyOut = noCheckMultiplyOut;
         _multiplyIt = multiplyOut;
         _nextOper = nextOper;
         cOper = getExprType();
      }

      /// <summary>
      /// Every flag keeps its default of false and _nextOper keeps its "" initializer, so
      /// noVariables is true and simplify records its steps.
      /// </summary>
      public ExprOper(string initStr, ProblemInfo pInfo)
      {
         cExprTxt = new ExprStr(initStr);
         probInfo = pInfo;
         cOper = getExprType();
      }
      /// <summary>
      /// True only when none of the listed flags is set; _noCheckMultiplyOut and _nextOper are not
      /// part of the test. simplify uses it to decide whether to record steps.
      /// </summary>
      public bool noVariables
      {
         get
         {
            return !_forceToSingle && !_noRational && !noMultiply && !_divideIt
                   && !_noImag && !_noReduce && !_dontFactor && !_makeDecimal && !_noReorder &&
                   !_noExpand && !_noDoubleTriple && !_noMinimize && !_multiplyIt;
         }
      }

      public StepHolder checkConvergent(string var, string start, string lim)
      {
         return cOper.CheckConvergent(var, start, lim);
      }

      /// <summary>
      /// Explicit implementations call the public wrappers so that callers through IOperations get
      /// the same handling.
      /// </summary>
      StepHolder IOperations.CheckConvergent(string var, string start, string lim)
      {
         return checkConvergent(var, start, lim);
      }

      public StepHolder factor()
      {
         return cOper.Factor();
      }

      StepHolder IOperations.Factor()
      {
         return factor();
      }

      /// <summary>
      /// Returns null, not an empty StepHolder, for text of at most two characters without "!": "x"
      /// or "12" give null, while "5!" is simplified.
      /// </summary>
      public StepHolder simplify()
      {
         if (cExprTxt.str.Length > 2 || cExprTxt.str.Contains("!"))
         {
            var sh = cOper.Simplify();
            // The trig simplify keeps tan, sec, csc and cot (TrigExprOper's six-argument constructor sets
            // _noSinCos whatever it is given); a product they leave as it is may cancel in sin and cos: tan(x)cos(x) is sin(x).
            if (cOper is Trigonometry.TrigExprOper && sh.Count == 0)
            {
               sh = new Trigonometry.TrigExprOper(cExprTxt.str, probInfo).simplify();
            }
            // Steps go to GCompleted only when no option flag was given.
            if (noVariables)
            {
               GCompleted.addSimplifySteps(cExprTxt.str, sh);
            }
            return sh;
         }
         else
         {
            return null;
         }
      }

      StepHolder IOperations.Simplify()
      {
         return simplify();
      }

      public StepHolder simplifyForLimit(string var)
      {
         return cOper.SimplifyForLimit(var);
      }

      StepHolder IOperations.SimplifyForLimit(string var)
      {
         return simplifyForLimit(var);
      }

      public StepHolder evaluateLimit(string lim, string var)
      {
         return cOper.EvaluateLimit(lim, var);
      }

      StepHolder IOperations.EvaluateLimit(string lim, string var)
      {
         return evaluateLimit(lim, var);
      }

      /// <summary>
      /// Creates the compound view if it is missing. Trig factors go to TrigExprOper, and other
      /// compound text without radicals or absolute values goes to CompoundExprOper; anything else
      /// gets an empty StepHolder.
      /// </summary>
      public StepHolder removeExtraParen()
      {
         StepHolder tempSteps = new StepHolder();
         if (cExprTxtc == null)
         {
            cExprTxtc = new CompoundExprStr(cExprTxt.str);
         }

         if (cExprTxtc.hasTrigFactor())
         {
            tempSteps = (new Trigonometry.TrigExprOper(cExprTxt.str, probInfo)).RemoveExtraParen();
         }
         else if (cExprTxt.IsCompound && !cExprTxt.hasRadical && !cExprTxt.hasABS)
         {
            tempSteps = (new CompoundExprOper(cExprTxt.str, probInfo)).removeExtraParen();
         }

         return tempSteps;
      }

      public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
      {
         return cOper.Derivative(var, implicitIdent, usedName);
      }

      StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
      {
         return derivative(var, implicitIdent, usedName);
      }

      /// <summary>
      /// For each listed variable, inserts "*" between a digit and the variable and between the
      /// variable and any following letter or digit; with x and y listed, "2xy" becomes "2*x*y".
      /// One step is added only when the text changes, rebuilt from PolyStr's factors with the
      /// first bare and each later one in parentheses.
      /// </summary>
      public StepHolder InsertParenthesesForMultFactors()
      {
         StepHolder tempSteps = new StepHolder();

         string tVal = cExprTxt.str;
         foreach (var i in cExprTxt.VarListNoConstantsA())
         {
            tVal = Regex.Replace(tVal, "([0-9])(" + i + ")", "$1*$2");
            tVal = Regex.Replace(tVal, "(" + i + ")([0-9a-zA-Z])", "$1*$2");
         }

         if (tVal != cExprTxt.str)
         {
            string str = "";
            foreach (var i in (new PolyStr(tVal)).getExprAlla())
            {
               str += str == "" ? i.str : "(" + i.removeMultDot() + ")";
            }

            tempSteps.add(str, "Rewrite #" + cExprTxt.str + "# as a set of linear factors.");
         }

         return tempSteps;
      }

      /// <summary>
      /// Compound text goes to CompoundExprOper and anything else to SimpleExprOper; no flags are
      /// passed.
      /// </summary>
      public StepHolder convertToRadical()
      {
         if (cExprTxt.IsCompound)
         {
            return new CompoundExprOper(cExprTxt.str, probInfo).convertToRadical();
         }
         else
         {
            return new SimpleExprOper(cExprTxt.str, probInfo).convertToRadical();
         }
      }

      /// <summary>
      /// For compound text it passes noMultiply, _divideIt, _forceToSingle, _noReduce and
      /// _dontFactor positionally, plus _noExpand, _noDoubleTriple and _noMinimize. Unlike
      /// getExprType, it fixes noReorder, noCheckMultiplyOut and multiplyOut to false and nextOper
      /// to "". Simple text gets _noReduce, _noImag, _makeDecimal and _noExpand.
      /// </summary>
      public StepHolder expandExpToExpr(PowStr pow, bool forceIt)
      {
         if (cExprTxt.IsCompound)
         {
            return (new CompoundExprOper(cExprTxt.str, probInfo,
                                  noMultiply, _divideIt,
                                  _forceToSingle, _noReduce, _dontFactor,
                                  noReorder: false,
                                  noExpand: _noExpand,
                                  noDoubleTriple: _noDoubleTriple,
                                  noMinimize: _noMinimize,
                                  noCheckMultiplyOut: false, multiplyOut: false, nextOper: "")).expandExpToExpr(pow, forceIt);
         }
         else
         {
            return (new SimpleExprOper(cExprTxt.str, probInfo,
                                       _noReduce, _noImag, _makeDecimal, _noExpand)).expandExpToExpr(pow, forceIt);
         }
      }

      /// <summary>
      /// Tests run in order and the first match wins, so a compound expression with log factors
      /// gets LogExprOper even if it also has trig factors, unless an earlier test matched. The
      /// compound branch is reached only by compound text that contains one of "(", "[", "~", "%",
      /// "!", "|" or "@", and it ends in CompoundExprOper. Everything else falls to the single-term
      /// checks, which end in SimpleExprOper.
      /// </summary>
      private IOperations getExprType()
      {
         string lVar = cExprTxt.str;
         if (lVar.Contains("(") || lVar.Contains("[") || lVar.Contains("~") || lVar.Contains("%") ||
            lVar.Contains("!") || lVar.Contains("|") || lVar.Contains("@"))
         {
            if (cExprTxt.IsCompound)
            {
               cExprTxtc = new CompoundExprStr(lVar);
               // && binds tighter than ||. RadicalExprOper is chosen either for non-fraction text
               // with "~" whose numerator is a single radical factor, or for any radical factor in
               // a calculus problem.
               if (lVar.Contains("~") && !cExprTxt.IsFraction && cExprTxtc.numerator.hasRadicalFactor() &&
                   cExprTxtc.numerator.FactorCount == 1 || (cExprTxtc.hasRadicalFactor() && probInfo.pName.isCalculus))
               {
                  return new RadicalExprOper(lVar, probInfo, _noRational, noMultiply, false);
               }
               if (cExprTxt.str.Contains("MIXED"))
               {
                  return new MixedNumber(lVar, probInfo);
               }
               if (lVar.Contains("log") && cExprTxtc.hasLogFactor())
               {
                  return new LogExprOper(lVar, probInfo, _makeDecimal, _noExpand);
               }
               if (lVar.EndsWith("%"))
               {
                  return new BasicMath.PercentOper(cExprTxt.str, probInfo);
               }
               if (lVar.Contains("!"))
               {
                  return new FactorialExprOper(cExprTxt.str, probInfo);
               }
               if (cExprTxt.hasTrig && (cExprTxtc.numerator.hasTrigFactor() || cExprTxtc.denominator.hasTrigFactor()))
               {
                  return new Solver.Trigonometry.TrigExprOper(cExprTxt.str, probInfo,
                                                              lastTerm: false,
                                                              noSinCos: false,
                                                              noDoubleTriple: _noDoubleTriple,
                                                              noMinimize: false);
               }
               // Text with "|" but no abs factor in the numerator or denominator falls through to
               // CompoundExprOper.
               if (lVar.Contains("|"))
               {
                  if (cExprTxtc.numerator.hasABSFactor() || cExprTxtc.denominator.hasABSFactor())
                  {
                     return new AbsoluteValue.CompoundAbsExprOper(cExprTxt.str, probInfo);
                  }
               }
               return new CompoundExprOper(cExprTxt.str, probInfo,
                                          noMultiply, _divideIt, _forceToSingle,
                                          _noReduce, _dontFactor, noReorder: false, noExpand: _noExpand,
                                          noDoubleTriple: _noDoubleTriple, noMinimize: _noMinimize,
                                          noCheckMultiplyOut: _noCheckMultiplyOut, multiplyOut: _multiplyIt, nextOper: _nextOper);
            }
         }
         // Reached by non-compound text and by compound text that has none of the trigger
         // characters.
         if (cExprTxt.hasABS)
         {
            return new Solver.AbsoluteValue.AbsExprOper(cExprTxt.str, probInfo);
         }

         if (lVar.Contains("MIXED"))
         {
            return new MixedNumber(cExprTxt.str, probInfo);
         }
         if (cExprTxt.str.EndsWith("%"))
         {
            return new BasicMath.PercentOper(cExprTxt.str, probInfo);
         }
         // IndexOf > 0 needs a "!" after the first character, so a leading "!" does not select a
         // factorial operator. Fractions go to FactorialExprOper and other text to
         // BasicMath.FactorialOper.
         if (lVar.IndexOf("!") > 0 && !cExprTxt.IsCompound)
         {
            if (cExprTxt.IsFraction)
            {
               return new FactorialExprOper(cExprTxt.str, probInfo);
            }
            else
            {
               return new BasicMath.FactorialOper(cExprTxt.str, probInfo);
            }
         }
         // The default passes the ExprStr itself rather than its text.
         return new SimpleExprOper(cExprTxt, probInfo, _noReduce, _noImag, _makeDecimal, _noExpand);
      }
   }
}
