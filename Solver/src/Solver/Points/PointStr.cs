/*
 * Parses a text form of a point, optionally joined with slope and intercept assignments, into
 * separate coordinate, slope, intercept and label strings. The constructor normalises brackets and
 * separators, splits the text on the "<N>" marker and assigns each piece to a field. The
 * properties then wrap those strings in a new ExprStr on each call. Str keeps the normalised text,
 * which IsPoint and cleanForCustomTopics read later.
 */
using System.Text.RegularExpressions;

namespace Solver.Points
{
	internal class PointStr
	{
		private readonly string _b = "";
		private readonly string _m = "";
		private readonly string _p1X = "";
		private readonly string _p1Y = "";
		/// <summary>
		/// Holds the last segment that looks like a single signed, parenthesised pair; it is
		/// exposed through Point and stays empty if no segment matches.
		/// </summary>
		private readonly string pnt = "";

		public PointStr(string initStr)
		{
			Label = "";
			var point = "";
			initStr = initStr.Replace("[", "(").Replace("]", ")");
			Str = new ExprStr(initStr.Replace("_", "<N>")).replaceFrontPlus();
			var parentheticalDepth = 0;
			var outsideParenCommaExists = false;
			// Tracks parenthesis depth so only commas at depth zero count: '(3,4)' leaves the flag
			// false, while '(3,4),m=2' sets it.
			foreach (char c in Str)
			{
				if (c == '(')
				{
					parentheticalDepth++;
				}
				else if (c == ')')
				{
					parentheticalDepth--;
				}

				if (c == ',' & parentheticalDepth == 0)
				{
					outsideParenCommaExists = true;
				}
			}

			// Without an explicit underscore separator, top-level commas next to a parenthesis or
			// a 'b' become the '<N>' separator.
			if (Str.Contains("<N>") == false && outsideParenCommaExists)
			{
				Str = Str.Replace(",(", "<N>(");
				Str = Str.Replace(",+(", "<N>(");
				Str = Str.Replace(",b", "<N>b");
				Str = Str.Replace("),", ")<N>");
			}

			Str = Str.Replace(")+", "").Replace(")-", "");

			string[] brokenUp = Str.Replace("<N>", "?").Split('?');

			foreach (var s in brokenUp)
			{
				// Split(',').Length - 1 counts the commas, so exactly one comma is required.
				if (s.Split(',').Length - 1 == 1 && s.TrimStart('+').TrimStart('-').StartsWith("(") &&
				    s.TrimStart('+').TrimStart('-').EndsWith(")"))
				{
					pnt = s;
				}
			}

			// Only the first two segments are read. A segment with '=' goes to M if it contains
			// 'm', otherwise to B, and the other segment becomes the point; for example
			// '(3,4)<N>m=2' gives _m '2' and point '(3,4)'.
			if (Str.Contains("<N>"))
			{
				string val1 = Str.Replace("<n>", "").Split(new[] { "<N>" }, System.StringSplitOptions.None)[0];
				string val2 = Str.Replace("<n>", "").Split(new[] { "<N>" }, System.StringSplitOptions.None)[1];
				if (val1.Contains("=") && val2.Contains("="))
				{
					if (val1.Contains("m"))
					{
						_m = val1.Split("=".ToCharArray())[1];
						_b = val2.Split("=".ToCharArray())[1];
					}
					else
					{
						_b = val1.Split("=".ToCharArray())[1];
						_m = val2.Split("=".ToCharArray())[1];
					}
				}
				else if (val2.Contains("="))
				{
					if (val2.Contains("m"))
					{
						_m = val2.Split("=".ToCharArray())[1];
					}
					else
					{
						_b = val2.Split("=".ToCharArray())[1];
					}

					point = val1;
				}
				else if (val1.Contains("="))
				{
					if (val1.Contains("m"))
					{
						_m = val1.Split("=".ToCharArray())[1];
					}
					else
					{
						_b = val1.Split("=".ToCharArray())[1];
					}

					point = val2;
				}
			}
			else
			{
				point = Str;
			}

			if (point != "")
			{
				point = point.TrimStart('+'); // in case an equation is attached at the beginning

				// A '(' after position zero means one leading character is a label, so 'A(1,2)'
				// yields Label 'A'.
				if (point.IndexOf("(", System.StringComparison.Ordinal) > 0) /* to remove labels (as in any of the
                                                               labelled point notations)*/
				{
					Label = point.Substring(0, 1);
					point = point.Substring(1);
				}

				point = point.Replace("=+", "");

				if (new PolyStr(point).hasMixedNumber())
				{
					// Hides commas inside a mixed number as '?' so the split yields only x and y;
					// they are restored afterwards.
					point = Regex.Replace(point, @"(MIXED.+)\,(.+ENDMIXED)", "$1?$2"); // Avoid splitting Mixeds
				}

				string[] xy = point.Split(',');
				// Drops the opening parenthesis from x and the closing one from y.
				_p1X = new ExprStr(xy[0].Substring(1, xy[0].Length - 1)).addplus().Replace("?", ",");
				_p1Y = new ExprStr(xy[1].Substring(0, xy[1].Length - 1)).addplus().Replace("?", ",");
			}
		}

		public string cleanForCustomTopics()
		{
			// Removes leading pluses and any plus right after a comma or opening parenthesis.
			string clean = Str;
			if (clean.StartsWith("+"))
			{
				clean = clean.TrimStart("+".ToCharArray());
			}
			clean = clean.Replace(",+", ",").Replace("(+", "(");
			return clean;
		}

		public ExprStr X
		{
			get { return new ExprStr(_p1X); }
		}

		public ExprStr Y
		{
			get { return new ExprStr(_p1Y); }
		}

		public ExprStr M
		{
			get { return new ExprStr(_m); }
		}

		public ExprStr B
		{
			get { return new ExprStr(_b); }
		}

		public string Label { get; private set; }

		public string Str { get; private set; }

		public string Point
		{
			get { return pnt; }
		}

		public bool IsPoint
		{
			get
			{
				// Only integer coordinates match, so '(1,2)' counts as a point but '(1.5,2)' does
				// not; leading plus signs are allowed.
				var anchorRgx = new Regex(@"^\+*\(([-+]*[0-9]+\,[-+]*[0-9]+)\)");
				return anchorRgx.IsMatch(Str);
			}
		}
	}
}
