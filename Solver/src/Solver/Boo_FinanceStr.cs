/*
 * Turns an equation system of given finance quantities into named slots that FinanceOper reads.
 * init rewrites each equation so that the user's labels become one-letter symbols. Every equation
 * of the form "symbol = value with no variable" fills the matching ValueVar and is added to the
 * list. Any other equation marks the input invalid. Each ValueVar keeps three things: the value
 * text, the label the user wrote, and the symbol that the formulas use.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Solver
{
    class FinanceStr : EquationSystemStr
    {
        /// <summary>
        /// Starts false and only init sets it to true. A single equation that is not a plain given
        /// value clears it again, so one bad equation marks the whole input invalid.
        /// </summary>
        private bool _valid;
        private readonly ValueVar _int = new ValueVar();
        private readonly ValueVar _prin = new ValueVar();
        private readonly ValueVar _time = new ValueVar();
        private readonly ValueVar _fv = new ValueVar();
        private readonly ValueVar _pv = new ValueVar();
        private readonly ValueVar _rate = new ValueVar();
        private readonly ArrayList _list = new ArrayList();

        public FinanceStr(string intstr) : base(intstr)
        {
            init();
        }

        public FinanceStr()
        {
        }

        /// <summary>
        /// The defaults give every quantity a symbol and a label even when it is never given,
        /// because FinanceOper builds its formulas from useVar whether or not a value exists.
        /// </summary>
        private void init()
        {
            _valid = true;

            // Direct reference
            _int.useVar = "i";
            _int.var = "I";
            _prin.useVar = "p";
            _prin.var = "P";
            _time.useVar = "t";
            _time.var = "t";
            _fv.useVar = "f";
            _fv.var = "FV";
            _pv.useVar = "p";
            _pv.var = "PV";
            _rate.useVar = "r";
            _rate.var = "r";

            foreach (Equations.EquationStr eq in getAllEq())
            {
                // The two-letter names are replaced before the single "P" and "I". That way
                // "PV=200" becomes "v=200" rather than "pV=200". The chain runs over the whole
                // equation text, so every "n" anywhere in it becomes "t".
                Equations.EquationStr local = new Equations.EquationStr(eq.str.Replace("R", "r").Replace("fv", "f").Replace("FV", "f").Replace("pv", "v").Replace("PV", "v").Replace("P", "p").Replace("I", "i").Replace("n","t"));
                string var = local.getVar(0);
                // Accepts only an equation whose first variable stands alone with a right side
                // that has no variables. For example, "t=5" fills _time, while "t=2x" clears
                // _valid.
                if (local.get_equationComplete(var) & !local.RightSide.hasVariable())
                {
                    if (var == "r")
                    {
                    _rate.val = local.RightSide.str;
                    // var keeps the user's own left side, which lets FinanceOper show the original
                    // label in place of the symbol at the end.
                    _rate.var = eq.LeftSide.replaceFrontPlus();
                    _rate.useVar = "r";
                        // The same object is added on each match. A quantity given twice therefore
                        // appears twice in _list, and both entries hold the last value.
                        _list.Add(_rate);
                    }
                    else if (var == "f")
                    {
                        _fv.val = local.RightSide.str;
                        _fv.var = eq.LeftSide.replaceFrontPlus();
                        _fv.useVar = "f";
                        _list.Add(_fv);
                    }
                    else if (var == "v")
                    {
                        _pv.val = local.RightSide.str;
                        _pv.var = eq.LeftSide.replaceFrontPlus();
                        _pv.useVar = "v";
                        _list.Add(_pv);
                    }
                    else if (var == "p")
                    {
                        _prin.val = local.RightSide.str;
                        _prin.var = eq.LeftSide.replaceFrontPlus();
                        _prin.useVar = "p";
                        _list.Add(_prin);
                    }
                    else if (var == "t")
                    {
                        _time.val = local.RightSide.str;
                        _time.var = eq.LeftSide.replaceFrontPlus();
                        _time.useVar = "t";
                        _list.Add(_time);
                    }
                    else if (var == "i")
                    {
                        _int.val = local.RightSide.str;
                        _int.var = eq.LeftSide.replaceFrontPlus();
                        _int.useVar = "i";
                        _list.Add(_int);
                    }
                    else
                    {
                        _valid = false;
                    }
                }
                else
                {
                    _valid = false;
                }
            }
        }

        public bool valid()
        {
            return _valid;
        }

        public ValueVar interest => _int;
        public ValueVar principal => _prin;
        public ValueVar time => _time;
        public ValueVar rate => _rate;
        public ValueVar presentValue => _pv;
        public ValueVar futureValue => _fv;
        public ArrayList list => _list;
    }

    /// <summary>
    /// val is the given value text and stays empty when the quantity is unknown; var is the display
    /// label, and useVar is the symbol used inside formulas.
    /// </summary>
    class ValueVar
    {
        public string val = "";
        public string var = "";
        public string useVar = "";

        public ValueVar()
        {
        }
    }
}
