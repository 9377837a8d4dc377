using System;
using System.Text.RegularExpressions;

namespace Solver
{
	internal class MyRegEx : Regex
	{
		public MyRegEx() : base("")
		{
		}

		public string getValue(string str, string pattern, bool commaOptional)
		{
			// This is a regex replace, so the result is the first capture group of the
			// pattern's match, up to the next SPLIT marker.
			string text = Regex.Replace(str, pattern, "SPLIT$1SPLIT");
			string result;
			if (text.IndexOf("SPLIT") >= 0)
			{
				string text2 = Regex.Split(text, "SPLIT")[1];
				if (text2 == "$1")
				{
					result = "";
				}
				else
				{
					result = text2;
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		public string getValue(string str, string pattern)
		{
			return this.getValue(str, pattern, false);
		}
	}
}
