/*
 * `UnitConversion` only stores two unit names and fixed conversion tables. `UnitSimplify` marks
 * alphabetic runs as units between '#' signs and replaces each distinct unit with a one-letter
 * placeholder variable. When a unit and its base unit both appear, it inserts a conversion factor
 * or a temperature formula. The problem is then simplified or solved with `PolyOper` or
 * `EquationOperCore`, and the unit names are substituted back for the placeholders. `Vars`, the
 * placeholder-to-unit map, is shared state filled by `ConvertToVars` and read by every later step.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.Equations;
using Solver.Input;

namespace Solver.BasicMath
{
    internal class UnitConversion
    {
        public string Unit1;
        public string Unit2;

        public Hashtable Baseconv = new Hashtable();
        public Hashtable Conv = new Hashtable();
        public Hashtable EqConv = new Hashtable();

        public UnitConversion(string u1, string u2)
        {
            Unit1 = u1;
            Unit2 = u2;
            Baseconv.Add("mL", "L");
            Baseconv.Add("mg", "g");
            Baseconv.Add("kg", "g");
            Baseconv.Add("atm", "mmHg");
            Baseconv.Add("^o^F", "^o^C");
            Conv.Add("mL;L", "1#L#/1000#mL#");
            Conv.Add("mg;g", "1#g#/1000#mg#");
            Conv.Add("kg;g", "1000#g#/1#kg#");
            Conv.Add("atm;mmHG", "760#mmHg#/1#atm#");
            EqConv.Add("^o^F^o^C", "5/9*(^o^F-32)");
        }
    }

    internal class UnitSimplify
    {
        /// <summary>
        /// `Baseconv` maps a unit to its base unit. `Conv` maps "unit;base" to a multiplicative
        /// factor whose units are wrapped in '#'. `EqConv` maps "unit;base" to a formula in the
        /// unit.
        /// </summary>
        public Hashtable Baseconv = new Hashtable();
        public Hashtable Conv = new Hashtable();
        public Hashtable EqConv = new Hashtable();
        public string Prob;
        public ProblemInfo ProbInfo;
        /// <summary>
        /// Maps a placeholder letter to a unit name; a unit is entered once no matter how often it
        /// occurs.
        /// </summary>
        public Hashtable Vars;

        public UnitSimplify(string str, ProblemInfo pInfo)
        {
            var regex = new Regex("([a-zA-Z]+)");
            // Existing '#' signs are removed, then each letter run is wrapped, so "5mL" becomes
            // "5#mL#". The degree forms below are reassembled from wrapped pieces into a single
            // unit.
            Prob = regex.Replace(str.Replace("#", ""), "#$1#");
            Prob = Prob.Replace("^+#o#^#C#", "#^o^C#");
            Prob = Prob.Replace("^+#o#^#F#", "#^o^F#");
            Prob = Prob.Replace("^#o#^#C#", "#^o^C#");
            Prob = Prob.Replace("^#o#^#F#", "#^o^F#");
            // Unwraps "E" so it is not treated as a unit.
            Prob = Prob.Replace("#E#", "E");
            Vars = new Hashtable();
            ProbInfo = pInfo;
            Baseconv.Add("mL", "L");
            Baseconv.Add("mg", "g");
            Baseconv.Add("kg", "g");
            Baseconv.Add("atm", "mmHg");
            Baseconv.Add("^o^F", "^o^C");
            Conv.Add("mL;L", "1#L#/1000#mL#");
            Conv.Add("mg;g", "1#g#/1000#mg#");
            Conv.Add("kg;g", "1000#g#/1#kg#");
            Conv.Add("atm;mmHg", "760#mmHg#/1#atm#");
            EqConv.Add("^o^F;^o^C", "5/9*(^o^F-32)");
        }

        public StepHolder Simplify()
        {
            var stepHolder = new StepHolder();
            var conversionSteps = new PolyOper(ConvertUnits(), ProbInfo).simplify(false);
            // A second simplification pass runs on the first pass's result.
            conversionSteps.merge(new PolyOper(conversionSteps.last, ProbInfo).simplify(false));
            // Placeholders in every step are replaced by the plain unit name.
            foreach (string var in Vars.Keys)
                conversionSteps.replaceVarWithValue(var, System.Convert.ToString(Vars[var]).Replace("#", ""));
            stepHolder.merge(conversionSteps);
            return stepHolder;
        }

        public StepHolder Solve(string var)
        {
            var stepHolder = new StepHolder();
            var insIn = ConvertUnits();
            var res = "";
            foreach (string key in Vars.Keys)
            {
                // Finds the placeholder whose unit equals the requested name; if several match the
                // last one wins, and with no match the target stays empty.
                if (System.Convert.ToString(Vars[key]) == var)
                    res = key;
            }
            var stepIn = new EquationOperCore(insIn, ProbInfo, res, false, false, false, false, false, false).Solve();
            foreach (string key in Vars.Keys)
            {
                stepIn.replaceVarWithValue(key, System.Convert.ToString(Vars[key]).Replace("#", ""));
            }
            stepHolder.merge(stepIn);
            return stepHolder;
        }

        public string ConvertToVars(string probIn)
        {
            var inUnit = false;
            string unitName = "";
            var currStr = "";
            for (var i = 0; i <= probIn.Length - 1; i++)
            {
                var character = System.Convert.ToString(probIn[i]);
                if (character == "#")
                {
                    if (inUnit)
                    {
                        inUnit = false;
                        if (!Vars.ContainsValue(unitName))
                        {
                            // Placeholders are consecutive characters starting at "O", so the
                            // first new unit gets "O", the second "P", and so on.
                            var placeholder = System.Convert.ToString(System.Convert.ToChar(System.Convert.ToInt32(System.Convert.ToChar("O")) + Vars.Count));
                            currStr = currStr + placeholder;
                            Vars.Add(placeholder, unitName);
                        }
                        else
                        {
                            // A repeated unit reuses its existing placeholder.
                            currStr = Vars.Keys.Cast<string>().Where(k => System.Convert.ToString(Vars[k]) == unitName).Aggregate(
                                currStr, (current, k) => current + k);
                        }
                        unitName = "";
                    }
                    else
                        inUnit = true;
                }
                else if (inUnit)
                {
                    unitName = unitName + character;
                }
                else
                {
                    currStr = currStr + character;
                }
            }
            // Replaces any remaining "#unit#" text with its placeholder. This matters on the
            // second call, where the inserted factors still contain wrapped units.
            return Vars.Keys.Cast<string>().Aggregate(currStr, (current, s) => current.Replace("#" + System.Convert.ToString(Vars[s]) + "#", s));
        }

        public string ConvertUnits()
        {
            var prob = ConvertToVars(Prob);
            foreach (string key in Vars.Keys)
            {
                string unit = System.Convert.ToString(Vars[key]);
                // A unit is converted only when its base unit is also present. For "500mL+1L",
                // with O=mL and P=L, every "O" becomes "O*1#L#/1000#mL#".
                if (Baseconv.ContainsKey(unit) && Vars.ContainsValue(Baseconv[unit]))
                {
                    if (Conv.ContainsKey(unit + ";" + System.Convert.ToString(Baseconv[unit])))
                    {
                        prob = prob.Replace(key, key + "*" + System.Convert.ToString(Conv[unit + ";" + System.Convert.ToString(Baseconv[unit])]));
                    }
                    else if (EqConv.ContainsKey(unit + ";" + System.Convert.ToString(Baseconv[unit])))
                    {
                        var formula = System.Convert.ToString(EqConv[unit + ";" + System.Convert.ToString(Baseconv[unit])]);
                        // A formula conversion needs a number written directly before the
                        // placeholder; without one the unit is skipped. For "98O" with O=°F, the
                        // reading is "98" and the formula becomes "5/9*(98-32)".
                        var regex = new Regex("([0-9\\.]+)" + key);
                        var match = regex.Match(prob);
                        if (!match.Success)
                            continue;
                        var reading = match.Groups[1].Value;
                        formula = formula.Replace(unit, reading);
                        var baseKey = "";
                        foreach (string key1 in Vars.Keys)
                        {
                            if (System.Convert.ToString(Vars[key1]) == System.Convert.ToString(Baseconv[unit]))
                                baseKey = key1;
                        }
                        // Only the first match is rewritten, to "(formula)*baseKey", which
                        // expresses it in the base unit.
                        prob = regex.Replace(prob, "(" + formula + ")*" + baseKey, 1);
                    }
                }
            }
            // Re-encodes the units wrapped in the inserted factors, such as "#L#" and "#mL#", into
            // their placeholders.
            prob = ConvertToVars(prob);
            return prob;
        }
    }
}
