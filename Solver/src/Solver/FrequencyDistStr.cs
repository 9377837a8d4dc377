/*
 * Parses a comma-and-colon encoded frequency table into parallel lists of class labels, lower
 * limits, upper limits and frequencies, and may also pull an equation in x out of the same string.
 * The constructor does all the parsing. When the table has two columns and its lower limits are
 * not ascending, it calls orderClasses, which sorts the four lists together and rewrites
 * original_table to match. The accessors return the live collections, so callers share any later
 * reordering. getColumn reads numeric values back out of original_table, so it reflects the sorted
 * table once orderClasses has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Solver.Equations;
using System.Collections.ObjectModel;

namespace Solver
{
    internal class FrequencyDistStr
    {
        /// <summary>
        /// Holds the input with "@" and "&amp;" removed; orderClasses replaces it with a rebuilt
        /// two-column form.
        /// </summary>
        private string original_table = "";
        public string _str;

        /// <summary>
        /// Stays null unless one of two "&lt;z&gt;,"-separated segments is an equation whose first
        /// non-constant variable on either side is x.
        /// </summary>
        private readonly EquationStr eq;

        private Hashtable table = new Hashtable();

        private readonly Collection<string> classes_list = new Collection<string>();

        private readonly Collection<double> frequency_list = new Collection<double>();

        private readonly Collection<double> lower_Limits = new Collection<double>();

        private readonly Collection<double> upper_Limits = new Collection<double>();

        /// <summary>
        /// Set when some earlier class has a larger lower limit than a later one, that is, when the
        /// limits are not in ascending order.
        /// </summary>
        private readonly bool needToOrder;

        public FrequencyDistStr(string str)
        {
            original_table = str.Replace("@", "").Replace("&", "");

            //Busco si alguna de las direcciones de la tabla es una función

            string[] a = str.Replace("@", "").Replace("&", "").Replace("<z>,", "<z>?").Split('?');

            string[] tmp_class;
            string[] tmp_frec;

            // A second non-empty segment means the input holds both a table and an equation; the
            // left segment is tried first for each, so it wins when both qualify.
            if (a.Length > 1 && a[1] != "")
            {
                EquationStr left = new EquationStr(a[0]);
                EquationStr right = new EquationStr(a[1]);

                if (!left.str.Contains("table"))
                {
                    if (left.RightSide.getVarNoConstants(0) == "x" || left.LeftSide.getVarNoConstants(0) == "x")
                    {
                        eq = new EquationStr(left.str);
                    }
                }

                if (eq == null && !right.str.Contains("table"))
                {
                    if (right.RightSide.getVarNoConstants(0) == "x" || right.LeftSide.getVarNoConstants(0) == "x")
                    {
                        eq = new EquationStr(right.str);
                    }
                    
                }

                // Only the segment containing "table" goes on to be parsed as the table.
                if (left.str.Contains("table"))
                {
                    str = left.str;
                }
                else if (right.str.Contains("table"))
                {
                    str = right.str;
                }
                
            }


            // After the markers are stripped, "table,Class,0-10,10-20:Frequency,3,5" becomes
            // "Class,0-10,10-20:Frequency,3,5", which is then split on ':' into column groups.
            _str = str.Replace("<Z>", "").Replace("<z>", "").Replace("table,", "").Replace("@", "").Replace("&", "").TrimStart(',');
            tmp_class = _str.Split(":".ToCharArray());
            string[] classes = tmp_class[0].Split(',');
            // With three column groups the frequencies come from the third; otherwise they come
            // from the second.
            tmp_frec = tmp_class.Length == 3 ? tmp_class[2].Split(',') : tmp_class[1].Split(',');
            //removing "Class" header
            
                                   
            //guardo toda la tabla
            for (int i = 1; i <= classes.Length - 1; i++)
            {
                // Index 0 holds the column header and is skipped. Frequencies are read at the same
                // index i, so both columns must line up entry for entry. Entries containing x are
                // left out of all four lists.
                if (classes[i].IndexOf("x") < 0)
                {
                    classes_list.Add(classes[i]);
                    // Each class looks like "lower-upper", or a single item (the Item table of a
                    // short list) whose limits are both the item; a negative lower limit splits on
                    // its own minus sign.
                    lower_Limits.Add(new ExprStr(classes[i].Split('-')[0]).toDecimal());
                    upper_Limits.Add(new ExprStr(classes[i].Split('-').Last()).toDecimal());
                    frequency_list.Add((new ExprStr(tmp_frec[i])).toDecimal());
                }
            }

            for (int i = 0; i < lower_Limits.Count; i++)
            {
                for(int j = i + 1; j < lower_Limits.Count; j++)
                {
                    if (j < lower_Limits.Count && lower_Limits[i] > lower_Limits[j])
                    {
                        needToOrder = true;
                    }
                }
            }

            // Sorting happens only for a two-column table, meaning exactly one ':'.
            if (original_table.Split(':').Length - 1 == 1 && needToOrder)
            {
                orderClasses(); 
            }

            

        }
        /// <summary>
        /// Selection sort: each pass takes the smallest lower limit (the earliest one on ties),
        /// records its label and frequency, and removes that entry from all four lists. The lists
        /// must be non-empty, because the first pass reads index 0.
        /// </summary>
        public void orderClasses()
        {
            Dictionary<string, double> temp = new Dictionary<string, double>();
            do {
                int index = 0;
                double shortest = lower_Limits[0];
                for (int i = 0; i < lower_Limits.Count; i++)
                {
                    if (lower_Limits[i] < shortest)
                    {
                        shortest = lower_Limits[i];
                        index = i;
                    }
                }

                // A repeated class label makes Dictionary.Add throw ArgumentException.
                temp.Add(classes_list[index], frequency_list[index]);

                lower_Limits.RemoveAt(index);
                upper_Limits.RemoveAt(index);
                classes_list.RemoveAt(index);
                frequency_list.RemoveAt(index);
            } while (lower_Limits.Count > 0);

            string newClasses = "";
            string newFreq = "";
            foreach (string key in temp.Keys)
            {
                newClasses += key + ",";
                newFreq += temp[key] + ",";

                classes_list.Add(key);
                frequency_list.Add(temp[key]);

                
            }

            // Limits are recomputed from the reordered labels with the same split rule the
            // constructor uses.
            for (int i = 0; i < classes_list.Count; i++)
            {
                lower_Limits.Add(new ExprStr(classes_list[i].Split('-')[0]).toDecimal());
                upper_Limits.Add(new ExprStr(classes_list[i].Split('-').Last()).toDecimal());
            }

            // Example: classes "10-20","0-10" with frequencies 3,5 give
            // "+<Z>table,Class,0-10,10-20:Frequency,5,3,<z>"; the frequency part keeps its
            // trailing comma before "<z>".
            original_table = "+<Z>table,Class," + newClasses.TrimEnd(',') + ":Frequency," + newFreq + "<z>";            
        }
        public bool orderTable()
        {
            return needToOrder;
        }
        public Collection<double> lowerLimits()
        {
            return lower_Limits;
        }

        public Collection<double> upperLimits()
        {
            return upper_Limits;
        }

        public Collection<double> frequency()
        {
            return frequency_list;
        }

        public EquationStr equation()
        {
            return eq;
        }

        public string originalTable()
        {
            return original_table;
        }

        public Collection<string> classes()
        {
            return classes_list;
        }

        /// <summary>
        /// Takes the text after the first occurrence of columnName up to the next ':', drops
        /// "&lt;z&gt;" and the commas at either end, and converts each non-empty entry. For
        /// "Frequency" on the rebuilt table above, ",5,3,&lt;z&gt;" yields 5 and 3. A name that is
        /// not present yields an empty collection.
        /// </summary>
        public Collection<double> getColumn(string columnName)
        {
            Collection<double> columnValues = new Collection<double>();
            if (original_table.Contains(columnName))
            {
                var t = original_table.Replace(columnName, "?").Split('?')[1];
                t = t.Split(':')[0];
                if(t.Contains("<z>"))
                {
                    t = t.Replace("<z>", "").Trim(',');
                }
                foreach (var value in (t).Split(','))
                {
                    if(value != "")
                    {
                        columnValues.Add(Convert.ToDouble(value));
                    }
                }
            }
            return columnValues;
        }        
    }

}
