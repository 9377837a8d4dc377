using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Syvilin
{
	public partial class clsFprint
	{
		/// <summary>
		/// Adds a line to the explanation shown under the input; a line already there is not added
		/// twice. Lines are joined the way clsFormatting joins the explanations of two words.
		/// </summary>
		public void AddExplanation(string getString)
		{
			if (Explanation.IndexOf(getString) > -1) {
				return;
			}
			if (Explanation.Length > 0) {
				Explanation += " <VBCRLF> ";
			}
			Explanation += getString;
		}

		public static bool FIsNumeric(string getString)
		{
			double result;
			return double.TryParse(getString, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}

		/// <summary>
		/// Wraps each term holding a "/" in fraction tags: "2x/3+1" gives "&lt;F&gt;2x/3&lt;f&gt;+1".
		/// A term's sign stays outside, the denominator runs to the end of the term, and a slash
		/// inside ( ) or [ ] only counts there (InsideGroups tags those groups as well). In input
		/// mode a missing numerator or denominator gets a "?", which InsertCTags marks.
		/// </summary>
		public string InsertFTags(string getString, bool InputMode, bool InsideGroups)
		{
			StringBuilder modString = new StringBuilder();
			string term = "";
			bool hasSlash = false;
			int depth = 0, tagDepth = 0, groupStart = 0;
			for (int i = 0; i < getString.Length; i++) {
				char c = getString[i];
				if (IsTagAt(getString, i)) {
					if (getString[i + 1] == 'F' | getString[i + 1] == 'E') {
						tagDepth += 1;
					} else if (getString[i + 1] == 'f' | getString[i + 1] == 'e') {
						tagDepth -= 1;
					}
					term += getString.Substring(i, 3);
					i += 2;
					continue;
				}
				if (c == '(' | c == '[') {
					if (depth == 0) {
						groupStart = term.Length + 1;
					}
					depth += 1;
				} else if ((c == ')' | c == ']') & depth > 0) {
					depth -= 1;
					if (depth == 0 & InsideGroups & tagDepth == 0) {
						term = term.Substring(0, groupStart) + InsertFTags(term.Substring(groupStart), InputMode, true);
					}
				} else if (depth == 0 & tagDepth == 0 && IsTermBreak(getString, i)) {
					modString.Append(CloseFraction(term, hasSlash, InputMode)).Append(c);
					term = "";
					hasSlash = false;
					continue;
				} else if (c == '/' & depth == 0 & tagDepth == 0) {
					hasSlash = true;
				}
				term += c;
			}
			modString.Append(CloseFraction(term, hasSlash, InputMode));
			return modString.ToString();
		}

		/// <summary>
		/// Drops the ( ) or [ ] that enclose a whole numerator or denominator, since the drawn
		/// fraction groups them: "&lt;F&gt;(x+1)/(x-1)&lt;f&gt;" gives "&lt;F&gt;x+1/x-1&lt;f&gt;".
		/// </summary>
		public string FTagRemoveOutsideParenBrack(string getString)
		{
			string modString = getString;
			int i = modString.IndexOf("<F>");
			while (i > -1) {
				int j = MatchingTag(modString, i);
				if (j == -1) {
					break;
				}
				string[] parts = SplitTopLevel(modString.Substring(i + 3, j - i - 3), '/');
				for (int k = 0; k < parts.Length; k++) {
					parts[k] = StripOuterGroup(parts[k]);
				}
				modString = modString.Substring(0, i + 3) + string.Join("/", parts) + modString.Substring(j);
				i = modString.IndexOf("<F>", i + 3);
			}
			return modString;
		}

		/// <summary>
		/// A whole number before a fraction of whole numbers, "2 1/3", is a mixed number:
		/// "&lt;F&gt;2 1/3&lt;f&gt;" gives "&lt;J&gt;2,&lt;F&gt;1/3&lt;f&gt;&lt;j&gt;".
		/// </summary>
		public string InsertJTags(string getString)
		{
			return Regex.Replace(getString, @"<F>(&?\d+&?) +(&?\d+&?/&?\d+&?)<f>", "<J>$1,<F>$2<f><j>");
		}

		/// <summary>
		/// "~" takes the group or the number or name after it as a root: "~(x+1)" gives
		/// "&lt;R&gt;x+1&lt;r&gt;", and "~3:(x)" the root of index 3 "&lt;R&gt;&lt;I&gt;3&lt;i&gt;x&lt;r&gt;".
		/// In input mode an empty root gets a "?".
		/// </summary>
		public string InsertRTags(string getString, bool InputMode)
		{
			return InsertOperatorTags(getString, '~', 'R', InputMode);
		}

		/// <summary>
		/// "^" takes the group, number or single name after it as an exponent: "x^2+1" gives
		/// "x&lt;E&gt;2&lt;e&gt;+1", "2^(x+1)" gives "2&lt;E&gt;x+1&lt;e&gt;". In input mode an empty
		/// exponent gets a "?".
		/// </summary>
		public string InsertETags(string getString, bool InputMode)
		{
			return InsertOperatorTags(getString, '^', 'E', InputMode);
		}

		/// <summary>
		/// "f(x)" (also g and h of one variable) becomes "&lt;O&gt;f,x&lt;o&gt;" and "(fog)" the
		/// composition "&lt;O&gt;fogmode,fog&lt;o&gt;". In input mode the cursor mark "&amp;" may
		/// stand inside.
		/// </summary>
		public string InsertOTags(string getString, bool InputMode)
		{
			string c = InputMode ? "&?" : "";
			string modString = Regex.Replace(getString, @"(?<![A-Za-z])([fgh])\((" + c + "[a-zA-Z]" + c + @")\)", "<O>$1,$2<o>");
			return Regex.Replace(modString, @"\(([fgh])o([fgh])\)", "<O>fogmode,$1o$2<o>");
		}

		/// <summary>Sets: "B[...]" gives "&lt;Z&gt;SET,...&lt;z&gt;", "C[...]" an interval set ISET, "G[...]" a table.</summary>
		public string InsertZTags(string getString)
		{
			string modString = InsertBracketTags(getString, "B", 'Z', "SET,");
			modString = InsertBracketTags(modString, "C", 'Z', "ISET,");
			return InsertBracketTags(modString, "G", 'Z', "table,");
		}

		/// <summary>Limits: "L[x:0,expr]" gives "&lt;L&gt;x:0,expr&lt;l&gt;".</summary>
		public string InsertLTags(string getString)
		{
			return InsertBracketTags(getString, "L", 'L', "");
		}

		/// <summary>Shapes: "T[...]" a triangle, "A[R,...]" an area, "V[B,...]" a volume.</summary>
		public string InsertGTags(string getString)
		{
			string modString = InsertBracketTags(getString, "T", 'G', "tri,");
			modString = InsertBracketTags(modString, "A", 'G', "area,");
			return InsertBracketTags(modString, "V", 'G', "volume,");
		}

		/// <summary>Scientific notation: "N[3,5]" gives "&lt;V&gt;sci,3,5&lt;v&gt;"; then InsertVTags2.</summary>
		public string InsertVTags(string getString)
		{
			return InsertVTags2(InsertBracketTags(getString, "N", 'V', "sci,"));
		}

		/// <summary>
		/// Scientific notation written out, "3*10&lt;E&gt;5&lt;e&gt;", gives "&lt;V&gt;sci,3,5&lt;v&gt;".
		/// </summary>
		public string InsertVTags2(string getString)
		{
			return Regex.Replace(getString, @"(?<![\d.])(\d+(\.\d+)?)\*10<E>(-?\d+)<e>", "<V>sci,$1,$3<v>");
		}

		/// <summary>Marks over text: "over[x]" and "arc[AB]" give "&lt;U&gt;over,x&lt;u&gt;" and "&lt;U&gt;arc,AB&lt;u&gt;".</summary>
		public string InsertUTags(string getString)
		{
			return InsertBracketTags(InsertBracketTags(getString, "over", 'U', "over,"), "arc", 'U', "arc,");
		}

		/// <summary>Piecewise: "P[expr,cond:expr,cond]" gives a brace block "&lt;W&gt;...&lt;w&gt;".</summary>
		public string InsertWTags(string getString)
		{
			return InsertBracketTags(getString, "P", 'W', "");
		}

		/// <summary>Symbols by name: "U" union, "X" intersection, "E" element of, "SET,a" {a}, "table,..." a table.</summary>
		private void fSymbols(string getString, bool printIt)
		{
			string[] parts = SplitTopLevel(getString, ',');
			string rest = getString.Substring(parts[0].Length + (parts.Length > 1 ? 1 : 0));
			string symbol;
			if (parts[0] == "SET") {
				fControl("{" + rest + "}", printIt, false);
			} else if (parts[0] == "ISET" | parts[0] == "BOLD") {
				fControl(rest, printIt, false);
			} else if (parts[0] == "table") {
				fMatrix(rest, printIt, 1);
			} else if (Symbols.TryGetValue(getString, out symbol)) {
				if (printIt) {
					gr.DrawString(symbol, Font, whichBrush, X, Y);
					currentY = Y;
					currentX = X;
				}
				X += gr.MeasureString(symbol, Font).Width * Convert.ToSingle(0.75);
			} else {
				fControl(getString, printIt, false);
			}
		}

		private static readonly Dictionary<string, string> Symbols = new Dictionary<string, string> {
			{"U", "∪"}, {"X", "∩"}, {"E", "∈"}, {"R", "ℝ"}, {"T", "θ"}, {"I", "∞"}, {"L", "λ"},
			{"mu", "μ"}, {"sigma", "σ"}, {"alpha", "α"}, {"theta", "θ"}, {"APPR", "≈"},
		};

		/// <summary>A limit "var:lim,expr": "lim" with "var→lim" small beneath it, then the expression.</summary>
		private void fLimit(string getString, bool printIt)
		{
			string[] parts = SplitTopLevel(getString, ',');
			string approach = parts.Length > 1 ? parts[0].Replace(":", "=>") : "";
			string expr = getString.Substring(parts.Length > 1 ? parts[0].Length + 1 : 0);
			InLimit = true;
			float saveX = X;
			float saveY = Y;
			MWFont saveFont = Font;
			fControl("lim", printIt, false);
			float limX = X;
			X = saveX;
			Y = Y + gr.MeasureString("lim", Font).Height * Convert.ToSingle(0.8);
			Font = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.65));
			fControl(approach, printIt, false);
			saveBottomY = Math.Max(saveBottomY, Y + gr.MeasureString(approach, Font).Height);
			Font = saveFont;
			Y = saveY;
			X = Math.Max(X, limX) + gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.5);
			fControl(expr, printIt, false);
			InLimit = false;
		}

		/// <summary>
		/// "sum,lower,upper,expr" draws a large sigma with its bounds; "integral,expr,var" draws
		/// the integral of expr d var; "bar,x" draws x with a bar over it. A leading "+" is dropped.
		/// </summary>
		private void fSummation(string getString, bool printIt)
		{
			string[] parts = SplitTopLevel(getString.TrimStart('+'), ',');
			InSummation = true;
			if (parts[0] == "bar") {
				fUnderline("over," + string.Join(",", parts, 1, parts.Length - 1), printIt);
			} else if (parts[0] == "integral") {
				fBigSymbol("∫", "", "", printIt);
				fControl(parts.Length > 1 ? parts[1] : "", printIt, false);
				if (parts.Length > 2 && parts[2].Length > 0) {
					fControl(" d" + parts[2], printIt, false);
				}
			} else {
				fBigSymbol("∑", parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "", printIt);
				fControl(parts.Length > 3 ? string.Join(",", parts, 3, parts.Length - 3) : "", printIt, false);
			}
			InSummation = false;
		}

		/// <summary>A shape by name and sizes, e.g. "area,R,3,4" draws rectangle(3, 4).</summary>
		private void fShape(string getString, bool printIt)
		{
			string[] parts = SplitTopLevel(getString, ',');
			int first = 1;
			string name = parts[0] == "tri" ? "triangle" : parts[0];
			if ((parts[0] == "area" | parts[0] == "volume") & parts.Length > 1) {
				string names = parts[0] == "area" ? "R:rectangle;C:circle;T:triangle;P:parallelogram;Z:trapezoid" : "B:box;C:cylinder;O:cone;P:pyramid;S:sphere";
				foreach (string pair in names.Split(';')) {
					if (pair.StartsWith(parts[1] + ":")) {
						name = pair.Substring(2);
					}
				}
				first = 2;
			}
			InShape = true;
			string sizes = parts.Length > first ? string.Join(", ", parts, first, parts.Length - first).TrimEnd(' ', ',') : "";
			fControl(name + "(" + sizes + ")", printIt, false);
			InShape = false;
		}

		/// <summary>A mixed number "whole,fraction": the whole part, a small gap, the fraction.</summary>
		private void fMixed(string getString, bool printIt)
		{
			string[] parts = SplitTopLevel(getString, ',');
			fControl(parts[0], printIt, false);
			X += gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.25);
			if (parts.Length > 1) {
				fControl(parts[1], printIt, false);
			}
		}

		/// <summary>"sci,a,b" draws a·10 to the power b; any other text is drawn as it stands.</summary>
		private void fWordProblem(string getString, bool printIt)
		{
			string[] parts = SplitTopLevel(getString, ',');
			if (parts[0] == "sci" & parts.Length > 2) {
				fControl(parts[1] + "*10<E>" + parts[2] + "<e>", printIt, false);
			} else {
				fControl(getString, printIt, false);
			}
		}

		/// <summary>Lays out its text with every character one fixed width apart.</summary>
		private void fFixedWidth(string getString, bool printIt)
		{
			bool saveFixedWidth = FixedWidth;
			FixedWidth = true;
			fControl(getString, printIt, false);
			FixedWidth = saveFixedWidth;
		}

		/// <summary>A large sign with small text above and below it, centred on the sign.</summary>
		private void fBigSymbol(string symbol, string below, string above, bool printIt)
		{
			MWFont saveFont = Font;
			float saveX = X;
			float saveY = Y;
			MWFont bigFont = new MWFont(Font.Name, Font.Size * Convert.ToSingle(1.5));
			MWFont smallFont = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.6));
			float width = Math.Max(gr.MeasureString(symbol, bigFont).Width, Math.Max(gr.MeasureString(below, smallFont).Width, gr.MeasureString(above, smallFont).Width));
			float height = gr.MeasureString(symbol, bigFont).Height;
			if (printIt) {
				gr.DrawString(symbol, bigFont, whichBrush, X + (width - gr.MeasureString(symbol, bigFont).Width) / 2, Y - height * Convert.ToSingle(0.25));
			}
			Font = smallFont;
			X = saveX + (width - gr.MeasureString(above, smallFont).Width) / 2;
			Y = saveY - height * Convert.ToSingle(0.5);
			fControl(above, printIt, false);
			X = saveX + (width - gr.MeasureString(below, smallFont).Width) / 2;
			Y = saveY + height * Convert.ToSingle(0.8);
			fControl(below, printIt, false);
			saveBottomY = Math.Max(saveBottomY, Y + gr.MeasureString(below, smallFont).Height);
			Font = saveFont;
			Y = saveY;
			X = saveX + width + gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.25);
		}

		private bool IsTagAt(string getString, int i)
		{
			return getString[i] == '<' && i + 2 < getString.Length && getString[i + 2] == '>' && (AllTagStr + "IK").IndexOf(char.ToUpper(getString[i + 1])) > -1;
		}

		/// <summary>A relation or separator ends a term; so does a sign, unless it follows an operator.</summary>
		private bool IsTermBreak(string getString, int i)
		{
			if (getString[i] == '+' | getString[i] == '-') {
				return i > 0 && "*/{^([=<>$,:;_&".IndexOf(getString[i - 1]) == -1;
			}
			return "=<>$,:;_".IndexOf(getString[i]) > -1;
		}

		private string CloseFraction(string term, bool hasSlash, bool InputMode)
		{
			if (!hasSlash) {
				return term;
			}
			string sign = term.StartsWith("+") | term.StartsWith("-") ? term.Substring(0, 1) : "";
			term = term.Substring(sign.Length);
			if (InputMode & term.StartsWith("/")) {
				term = "?" + term;
			}
			if (InputMode & term.EndsWith("/")) {
				term += "?";
			}
			return sign + "<F>" + term + "<f>";
		}

		/// <summary>
		/// Puts what follows each mark (a group, a number, a tag pair or one name) in the tag;
		/// the parentheses of a group are dropped since the tag groups it.
		/// </summary>
		private string InsertOperatorTags(string getString, char Mark, char Tag, bool InputMode)
		{
			StringBuilder modString = new StringBuilder();
			for (int i = 0; i < getString.Length; i++) {
				if (getString[i] != Mark) {
					modString.Append(getString[i]);
					continue;
				}
				string index = Tag == 'R' ? Regex.Match(getString.Substring(i + 1), @"^\d+:").Value : "";
				int start = i + 1 + index.Length;
				int end = start;
				if (end < getString.Length && getString[end] == '&') {
					end += 1;
				}
				if (end < getString.Length && (getString[end] == '(' | getString[end] == '[')) {
					end = MatchingBracket(getString, end) + 1;
				} else if (end < getString.Length && IsTagAt(getString, end) && char.IsUpper(getString[end + 1])) {
					int close = MatchingTag(getString, end);
					end = close == -1 ? start : close + 3;
				} else {
					if (end < getString.Length && getString[end] == '-') {
						end += 1;
					}
					if (end < getString.Length && (char.IsDigit(getString[end]) | getString[end] == '.')) {
						while (end < getString.Length && (char.IsDigit(getString[end]) | getString[end] == '.')) {
							end += 1;
						}
					} else if (end < getString.Length && (char.IsLetter(getString[end]) | getString[end] == '`' | getString[end] == '?')) {
						end += 1;
					}
				}
				if (end <= start | end > getString.Length) {
					end = start;
				}
				string inner = StripOuterGroup(getString.Substring(start, end - start));
				if (inner.Length == 0 & !InputMode) {
					modString.Append(Mark);
					continue;
				}
				modString.Append("<" + Tag + ">" + (index.Length > 0 ? "<I>" + index.TrimEnd(':') + "<i>" : "") + InsertOperatorTags(inner.Length == 0 ? "?" : inner, Mark, Tag, InputMode) + "<" + char.ToLower(Tag) + ">");
				i = end - 1;
			}
			return modString.ToString();
		}

		/// <summary>
		/// Turns "Name[...]" (or "Name&amp;[...]", the cursor mark kept in front) into
		/// "&lt;Tag&gt;Prefix...&lt;tag&gt;"; a name that ends a longer word is left alone, and so is a
		/// bracket never closed.
		/// </summary>
		private string InsertBracketTags(string getString, string Name, char Tag, string Prefix)
		{
			string modString = getString;
			int i = modString.IndexOf(Name);
			while (i > -1) {
				int open = i + Name.Length;
				string cursor = "";
				if (open < modString.Length && modString[open] == '&') {
					cursor = "&";
					open += 1;
				}
				int close = modString.Length;
				if (open < modString.Length && modString[open] == '[' && !(i > 0 && char.IsLetter(modString[i - 1]))) {
					close = MatchingBracket(modString, open);
				}
				if (close < modString.Length) {
					modString = modString.Substring(0, i) + cursor + "<" + Tag + ">" + Prefix + modString.Substring(open + 1, close - open - 1) + "<" + char.ToLower(Tag) + ">" + modString.Substring(close + 1);
				}
				i = modString.IndexOf(Name, i + 1);
			}
			return modString;
		}

		/// <summary>The index of the bracket closing the one at open, or past the end when none does.</summary>
		private int MatchingBracket(string getString, int open)
		{
			int depth = 0;
			for (int j = open; j < getString.Length; j++) {
				if (getString[j] == '(' | getString[j] == '[') {
					depth += 1;
				} else if ((getString[j] == ')' | getString[j] == ']') && --depth == 0) {
					return j;
				}
			}
			return getString.Length;
		}

		/// <summary>The index of the tag closing the tag at open, or -1.</summary>
		private int MatchingTag(string getString, int open)
		{
			char letter = getString[open + 1];
			int depth = 0;
			for (int j = open; j + 2 < getString.Length; j++) {
				if (getString[j] == '<' & getString[j + 2] == '>') {
					if (getString[j + 1] == letter) {
						depth += 1;
					} else if (getString[j + 1] == char.ToLower(letter) && --depth == 0) {
						return j;
					}
				}
			}
			return -1;
		}

		/// <summary>Splits at each separator outside brackets and tags.</summary>
		private string[] SplitTopLevel(string getString, char separator)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < getString.Length; i++) {
				if (IsTagAt(getString, i)) {
					depth += char.IsUpper(getString[i + 1]) ? 1 : -1;
					i += 2;
				} else if (getString[i] == '(' | getString[i] == '[') {
					depth += 1;
				} else if (getString[i] == ')' | getString[i] == ']') {
					depth -= 1;
				} else if (getString[i] == separator & depth == 0) {
					parts.Add(getString.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(getString.Substring(start));
			return parts.ToArray();
		}

		/// <summary>Drops one pair of ( ) or [ ] when it encloses the whole text.</summary>
		private string StripOuterGroup(string getString)
		{
			if (getString.Length > 1 && (getString[0] == '(' | getString[0] == '[') && MatchingBracket(getString, 0) == getString.Length - 1) {
				return getString.Substring(1, getString.Length - 2);
			}
			return getString;
		}
	}
}
