/*
 * Splits a quantity string into a float and a unit. For "12.5kg", letters are stripped and "12.5"
 * is parsed with invariant culture, while signs, dots and digits are stripped to leave "kg".
 * Parsing throws when no number remains.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Solver
{
	
	
	internal class Mass
	{
		
		public string un;
		
		public float m;
		
		public string str;
		
		public Mass(string ins)
		{
			str = ins;
			m = float.Parse(Regex.Replace(str, @"[a-zA-Z]*", ""), CultureInfo.InvariantCulture);
			un = Regex.Replace(str, @"[\+\-\.0-9]*", "");
		}
		
		public string unit
		{
			get
			{
				return un;
			}
		}
		
		public float value
		{
			get
			{
				return m;
			}
		}
		
		public string strFormat
		{
			get
			{
				return value + " #" + unit + "#";
			}
		}
    }
}
