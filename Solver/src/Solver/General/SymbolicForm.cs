/*
 * Replaces numeric strings with symbolic names. A value is rounded to five decimal places and
 * looked up in a dictionary. The dictionary is filled on first use from comma-separated
 * value,symbol lines in an embedded resource, and unmatched input comes back unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace Solver.General {

	public static class SymbolicForm {
        internal static Dictionary<string, string> Values = new Dictionary<string, string>();

		//the number of decimal places that this checks constants to
		private const int Tolerance = 5;

        public static string FindSymbol(string v) {
        	// If the resource is missing or empty, Values stays empty and loading is retried on
        	// every call.
        	if( Values.Count == 0 ) {
        		LoadValues();
			}

            // Keys must be built exactly as in LoadValues, with the same rounding and ToString, or
            // lookups miss; for example "3.14159265" becomes the key "3.14159".
            string key = System.Math.Round(System.Convert.ToDouble(v), Tolerance).ToString();

            if( !Values.ContainsKey(key) ) {
            	return v;
			}

            return Values[key];
        }

		internal static void LoadValues() {
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.Data.Symbols.txt");
			if( stream != null ) {
				StreamReader reader = new StreamReader(stream);
				while( reader.Peek() >= 0 ) {
					string line = reader.ReadLine();
					if( line != null ) {
						string[] sp = line.Split(',');
						string key = System.Math.Round(System.Convert.ToDouble(sp[0]), Tolerance).ToString();
						// When several lines round to the same key, the first one read is kept.
						if( !Values.ContainsKey(key) ) {
							Values.Add(key, sp[1]);
						}
					}
				}
			}
		}
    }
}
