/*
 * Rewrites a typed expression string in stages. It marks missing operands with '?', checks
 * grouping and decimal points, and wraps offending characters in "<C>…<c>" with a message sent to
 * AddExplanation. It also turns shorthand such as "S[…]", "I[…]", "M[…]", "log<E>…<e>" and "x[12]"
 * into paired angle-bracket tags. Several scans treat '<' or '>' as a tag delimiter only when it
 * forms "<X>" with X (uppercased) found in TagStr; otherwise it is a comparison that ends the
 * current grouping scope, as '_', '=' and '$' do. InsertAbs puts parentheses inside bar pairs, and
 * AbsCleanup removes the same positions. The isChemistry flag switches a digit after a letter
 * between an exponent and a bracketed count.
 */
using System;
using System.Collections;
namespace Syvilin
{
	public partial class clsFprint
	{
		/// <summary>
		/// Splits the input on '_', counts grouping characters in each segment and checks how it
		/// ends; a segment judged incomplete gets '?' appended, then the segments are joined again
		/// with '_'. E.g. "2+_3" gives "2+?_3": "2+" ends with an operator, while "3" passes
		/// because all its counts are zero.
		/// </summary>
		public string CheckFinalString(string getString)
		{
			string modString = "";
			// A trailing '_' would leave an empty last segment; appending '?' makes that segment
			// "?", so "a_" returns "a_?".
			if (getString.EndsWith("_")) {
				getString += "?";
			}
			string[] segments = null;
			segments = getString.Split("_".ToCharArray());
			for (int i = 0; i <= segments.Length - 1; i++) {
				int absCount = 0;
				int parenCount = 0;
				int bracketCount = 0;
				int commaCount = 0;
				// Counts are per segment: absCount is only tested for odd parity, while the paren
				// and bracket counts are opens minus closes.
				for (int j = 0; j <= segments[i].Length - 1; j++) {
					if (segments[i][j] == '(') {
						parenCount += 1;
					} else if (segments[i][j] == ')') {
						parenCount -= 1;
					} else if (segments[i][j] == '[') {
						bracketCount += 1;
					} else if (segments[i][j] == ']') {
						bracketCount -= 1;
					} else if (segments[i][j] == '|') {
						absCount += 1;
					} else if (segments[i][j] == '=') {
						// '=' and '$' start a new side, so the grouping counts restart there;
						// commaCount is kept for the whole segment.
						absCount = 0;
						parenCount = 0;
						bracketCount = 0;
					} else if (segments[i][j] == '$') {
						absCount = 0;
						parenCount = 0;
						bracketCount = 0;
					} else if (segments[i][j] == ',') {
						commaCount += 1;
					} else if (segments[i][j] == '>') {
						// A '>' resets the counts unless it closes a "<X>" tag with X in TagStr; j
						// > 1 keeps j - 2 in range, and a '>' at index 0 or 1 always resets.
						if (j > 1) {
							if (TagStr.IndexOf(segments[i][j - 1].ToString().ToUpper()) == -1 | segments[i][j - 2].ToString() != "<") {
								absCount = 0;
								parenCount = 0;
								bracketCount = 0;
							}
						} else {
							absCount = 0;
							parenCount = 0;
							bracketCount = 0;
						}
					} else if (segments[i][j] == '<') {
						// Same test for '<' as a tag opener; j < Length - 2 keeps j + 2 in range.
						if (j < segments[i].Length - 2) {
							if (TagStr.IndexOf(segments[i][j + 1].ToString().ToUpper()) == -1 | segments[i][j + 2].ToString() != ">") {
								absCount = 0;
								parenCount = 0;
								bracketCount = 0;
							}
						} else {
							absCount = 0;
							parenCount = 0;
							bracketCount = 0;
						}
					}
				}
				// The rules below are exclusive, so only the first matching one decides, and only
				// some of them add an explanation.
				bool terminalErr = false;
				if (segments[i].EndsWith(".")) {
					AddExplanation(" - Please enter a number after the decimal point");
					terminalErr = true;
				} else if (segments[i].EndsWith("$") | segments[i].EndsWith("<") | segments[i].EndsWith(">") | segments[i].EndsWith(":") | segments[i].EndsWith("+") | segments[i].EndsWith("-") | segments[i].EndsWith("*") | segments[i].EndsWith("{") | segments[i].EndsWith(",") | segments[i].EndsWith(">=") | segments[i].EndsWith("<=")) {
					// A segment ending in an operator, a comparison, '$', ':', '{' or ',' lacks
					// its right-hand value.
					terminalErr = true;
				} else if (segments[i].EndsWith("=") & (getString.IndexOf(",") > -1 | getString.IndexOf("_") > -1 | getString.IndexOf(";") > -1)) {
					// A trailing '=' is incomplete only when the whole input, not just this
					// segment, contains ',', '_' or ';'; a lone "x=" passes.
					terminalErr = true;
				} else if ((segments[i].EndsWith("U") | segments[i].EndsWith("O")) & !isChemistry) {
					// Outside chemistry mode a trailing 'U' or 'O' also counts as incomplete.
					terminalErr = true;
				} else if (absCount % 2 == 1) {
					AddExplanation(" - The <C>|<c> needs a closing <C>|<c>");
					terminalErr = true;
				} else if ((parenCount + bracketCount) != 0 | commaCount == 0) {
					// Reached when opens and closes differ or the segment has no comma. One open
					// bracket is tolerated if the segment contains "G[", "M[" or "P["; two are
					// tolerated if it has "M[" together with "B[" or "C[".
					if (parenCount > 0) {
						if (!(parenCount == 1 & (segments[i].IndexOf("G[") > -1 | segments[i].IndexOf("M[") > -1 | segments[i].IndexOf("P[") > -1))) {
							AddExplanation(" - The <C>(<c> needs a closing <C>)<c>");
							terminalErr = true;
						}
					} else if (bracketCount > 0) {
						if (!(bracketCount == 1 & (segments[i].IndexOf("G[") > -1 | segments[i].IndexOf("M[") > -1 | segments[i].IndexOf("P[") > -1)) & !(bracketCount == 2 & segments[i].IndexOf("M[") > -1 & (segments[i].IndexOf("B[") > -1 | segments[i].IndexOf("C[") > -1))) {
							AddExplanation(" - The <C>[<c> needs a closing <C>]<c>");
							terminalErr = true;
						}
					}
				}
				// The appended '?' is the marker that InsertCTags replaces with "<C>?<c>".
				if (terminalErr) {
					modString += segments[i] + "?";
				} else {
					modString += segments[i];
				}
				if (i < segments.Length - 1) {
					modString += "_";
				}
			}
			return modString;
		}
		/// <summary>
		/// Puts '(' just inside each opening '|' and ')' just inside each closing one, pairing bars
		/// by the parity of doubleAbsCount. The count restarts at '_', '=', '$' and at any '&lt;'
		/// or '&gt;' that is not part of a TagStr tag, so bars never pair across those. E.g. "|x|"
		/// becomes "|(x)|". The do-while reads index 0 before testing the length, so the input must
		/// be non-empty.
		/// </summary>
		public string InsertAbs(string getString)
		{
			string modString = getString;
			int i = 0;
			int doubleAbsCount = 0;
			do {
				if (modString[i] == '|') {
					if (doubleAbsCount % 2 == 0) {
						// The i += 1 steps onto the inserted '(', so the loop's own increment
						// moves past it.
						modString = modString.Insert(i + 1, "(");
						i += 1;
					} else {
						// The ')' goes in at i and pushes the bar to i + 1; stepping i once makes
						// the loop increment pass the bar.
						modString = modString.Insert(i, ")");
						i += 1;
					}
					doubleAbsCount += 1;
				} else if (modString[i] == '<') {
					if (i < modString.Length - 2) {
						if (TagStr.IndexOf(modString[i + 1].ToString().ToUpper()) == -1 | modString[i + 2].ToString() != ">") {
							doubleAbsCount = 0;
						}
					} else {
						doubleAbsCount = 0;
					}
				} else if (modString[i] == '>') {
					if (i > 1) {
						if (TagStr.IndexOf(modString[i - 1].ToString().ToUpper()) == -1 | modString[i - 2].ToString() != "<") {
							doubleAbsCount = 0;
						}
					} else {
						doubleAbsCount = 0;
					}
				} else if (modString[i] == '_' | modString[i] == '=' | modString[i] == '$') {
					doubleAbsCount = 0;
				}
				i += 1;
			} while (i < modString.Length);
			return modString;
		}
		/// <summary>
		/// Walks the string with the same bar parity as InsertAbs and removes the character after
		/// each opening bar and a ')' just before each closing bar. E.g. "|(x)|" returns "|x|".
		/// Like InsertAbs, it needs a non-empty string.
		/// </summary>
		public string AbsCleanup(string getString)
		{
			string modString = getString;
			int i = 0;
			int doubleAbsCount = 0;
			do {
				if (modString[i] == '|') {
					if (doubleAbsCount % 2 == 0) {
						// The character after an opening bar is removed whatever it is; i stays,
						// because the next character has shifted into i + 1.
						modString = modString.Remove(i + 1, 1);
					} else {
						// An odd count means an earlier bar exists, so i - 1 is in range. After
						// the ')' is removed the bar sits at i - 1, so i steps back onto it.
						if (modString[i - 1] == ')') {
							modString = modString.Remove(i - 1, 1);
							i -= 1;
						}
					}
					doubleAbsCount += 1;

				} else if (modString.IndexOf("<N>") == i) {
					// IndexOf returns the earliest "<N>", so this branch fires at that tag; i += 2
					// plus the loop increment skips its three characters.
					doubleAbsCount = 0;
					i += 2;

				} else if (modString[i] == '=' | modString[i] == '$') {
					doubleAbsCount = 0;

				} else if (modString[i] == '>') {
					if (i > 1) {
						if (TagStr.IndexOf(modString[i - 1].ToString().ToUpper()) == -1 | modString[i - 2].ToString() != "<") {
							doubleAbsCount = 0;
						}
					} else {
						doubleAbsCount = 0;
					}
				} else if (modString[i] == '<') {
					if (i < modString.Length - 2) {
						if (TagStr.IndexOf(modString[i + 1].ToString().ToUpper()) == -1 | modString[i + 2].ToString() != ">") {
							doubleAbsCount = 0;
						}
					} else {
						doubleAbsCount = 0;
					}
				}
				i += 1;
			} while (i < modString.Length);
			return modString;
		}
		/// <summary>
		/// Marks errors with "&lt;C&gt;…&lt;c&gt;". Each '?' is wrapped and explained. A
		/// left-to-right scan then keeps openGroups as a stack of "|", "(" and "[" entries and
		/// records in errLocs each character that breaks nesting or repeats a decimal point. The
		/// tags are inserted around those positions afterwards, and the result goes through
		/// CheckAllowed.
		/// </summary>
		public string InsertCTags(string getString)
		{
			string modString = getString;
			if (modString.IndexOf("?") > -1) {
				modString = modString.Replace("?", "<C>?<c>");
				AddExplanation(" - A value is needed at <C>?<c>");
			}
			// decCount counts points within one run of digits and points; any other character
			// resets it. So "1.2.3" flags its second '.', but "1.2+3.4" flags nothing.
			int decCount = 0;
			int commaCount = 0;
			ArrayList openGroups = new ArrayList();
			bool absOpen = false;
			ArrayList errLocs = new ArrayList();

			// parenBesideBar marks a '(' right after a bar or a ')' right before one, the shape
			// InsertAbs produces. These are skipped so the "|" entry alone stands for that group.
			bool parenBesideBar = false;
			for (int i = 0; i <= modString.Length - 1; i++) {
				if (modString[i] != '.' & !char.IsNumber(modString[i])) {
					decCount = 0;
				}
				if (modString[i] == '|') {
					// A bar closes only when the top of the stack is "|"; otherwise that bar is
					// flagged and the stack is left unchanged.
					if (absOpen) {
						absOpen = false;
						if (openGroups[openGroups.Count - 1].ToString() != "|") {
							AddExplanation(" - The <C>|<c> is outside the opening <C>|<c>");
							errLocs.Add(i);
						} else {
							openGroups.RemoveAt(openGroups.Count - 1);
						}
					} else {
						absOpen = true;
						openGroups.Add("|");
					}
				} else if (modString[i] == '(' | modString[i] == '{') {
					// '{' is handled like '(' and '}' like ')'. Opening any group resets
					// commaCount, so the comma rule below looks at the innermost group.
					commaCount = 0;
					parenBesideBar = false;
					if (i > 0) {
						if (modString[i - 1] == '|') {
							parenBesideBar = true;
						}
					}
					if (!parenBesideBar) {
						openGroups.Add("(");
					}
				} else if (modString[i] == ')' | modString[i] == '}') {
					parenBesideBar = false;
					if (i < modString.Length - 1) {
						if (modString[i + 1] == '|') {
							parenBesideBar = true;
						}
					}
					if (!parenBesideBar) {
						if (openGroups.Count == 0) {
							AddExplanation(" - The <C>)<c> needs an opening <C>(<c>");
							errLocs.Add(i);
						} else if (commaCount == 1 & openGroups.Count == 1) {
							// With exactly one comma and exactly one open group, a closer pops
							// that group whatever its type, so interval forms such as "(a,b]" or
							// "[a,b)" are accepted.
							commaCount = 0;
							openGroups.RemoveAt(openGroups.Count - 1);
						} else if (openGroups[openGroups.Count - 1].ToString() != "(") {
							AddExplanation(" - The <C>)<c> needs an opening <C>(<c>");
							errLocs.Add(i);
						} else {
							openGroups.RemoveAt(openGroups.Count - 1);
						}
					}
				} else if (modString[i] == '[') {
					commaCount = 0;
					openGroups.Add("[");
				} else if (modString[i] == ']') {
					if (openGroups.Count == 0) {
						AddExplanation(" - The <C>]<c> needs an opening <C>[<c>");
						errLocs.Add(i);
					} else if (commaCount == 1 & openGroups.Count == 1) {
						commaCount = 0;
						openGroups.RemoveAt(openGroups.Count - 1);
					} else if (openGroups[openGroups.Count - 1].ToString() != "[") {
						AddExplanation(" - The <C>]<c> needs an opening <C>[<c>");
						errLocs.Add(i);
					} else {
						openGroups.RemoveAt(openGroups.Count - 1);
					}
				} else if (modString[i] == '.') {
					decCount += 1;
					if (decCount > 1) {
						AddExplanation(" - There are too many decimal points in the expression");
						errLocs.Add(i);
					}
				} else if (modString[i] == ',') {
					commaCount += 1;
				} else if (modString[i] == '=' | modString[i] == '$') {
					// '=' and '$' end the left side: still-open groups are reported once, at this
					// character, and the stack is cleared so the right side is checked fresh.
					if (openGroups.Count > 0) {
						AddExplanation(" - There are still open parenthesis, brackets, and/or absolute values on the left side of <C>" + modString[i] + "<c>");
						errLocs.Add(i);
						openGroups.Clear();
						absOpen = false;
						parenBesideBar = false;
					}
				} else if (modString[i] == '>') {
					// A '>' whose previous character is in TagStr is taken as the end of a tag and
					// skipped.
					if (TagStr.IndexOf(modString[i - 1].ToString().ToUpper()) == -1 & openGroups.Count > 0) {
						AddExplanation(" - There are still open parenthesis, brackets, and/or absolute values on the left side of <C>><c>");
						errLocs.Add(i);
						openGroups.Clear();
						absOpen = false;
						parenBesideBar = false;
					}
				} else if (modString[i] == '<') {
					// A '<' is a tag start when the next character is in TagStr; a '<' at the last
					// index is not checked.
					if (i < modString.Length - 1) {
						if (TagStr.IndexOf(modString[i + 1].ToString().ToUpper()) == -1 & openGroups.Count > 0) {
							AddExplanation(" - There are still open parenthesis, brackets, and/or absolute values on the left side of <C><<c>");
							errLocs.Add(i);
							openGroups.Clear();
							absOpen = false;
							parenBesideBar = false;
						}
					}
				} else if (modString[i] == '_') {
					// '_' starts an independent segment, so all scan state is reset without
					// reporting anything.
					decCount = 0;
					openGroups.Clear();
					absOpen = false;
					parenBesideBar = false;
				}
			}
			// Each error adds "<C>" and "<c>", six characters in all, and errLocs is filled in
			// scan order, so the i-th position has moved right by i * 6. "<c>" goes in first,
			// after the character, so the position for "<C>" is unchanged. E.g. positions 2 and 5
			// in "ab)cd)" give "ab<C>)<c>cd<C>)<c>".
			for (int i = 0; i <= errLocs.Count - 1; i++) {
				modString = modString.Insert(Convert.ToInt32(errLocs[i]) + 1 + i * 6, "<c>");
				modString = modString.Insert(Convert.ToInt32(errLocs[i]) + i * 6, "<C>");
			}
			// Drops the ')' that InsertAbs put before a bar once that bar has been flagged.
			modString = modString.Replace(")<C>|<c>", "<C>|<c>");
			modString = CheckAllowed(modString);
			return modString;
		}
		/// <summary>
		/// Reports whether getPointerLoc lies strictly inside a tag named by the letter WhatTag.
		/// The left scan looks for the uppercase letter followed by '[' or '&gt;' and stops at a
		/// ']' or the lowercase letter. The right scan starts after the pointer: in InputMode it
		/// looks for ']' and stops at '['; otherwise it looks for the lowercase letter and stops at
		/// the uppercase one. E.g. "S[12]" with pointer 3 and WhatTag "s" finds start 0 and end 4,
		/// so it returns true.
		/// </summary>
		public bool CursorInTag(string getString, int getPointerLoc, bool InputMode, string WhatTag)
		{
			int tagStart = -1;
			for (int i = getPointerLoc - 1; i >= 0; i += -1) {
				// The i < Length - 1 test keeps getString[i + 1] in range.
				if (getString[i].ToString() == WhatTag.ToUpper() & i < getString.Length - 1) {
					if (getString[i + 1] == '[' | getString[i + 1] == '>') {
						tagStart = i;
						break;
					}
				} else if (getString[i] == ']') {
					break;
				} else if (getString[i].ToString() == WhatTag.ToLower()) {
					break;
				}
			}

			bool isInTag = false;
			if (tagStart > -1) {
				int tagEnd = -1;
				for (int i = getPointerLoc + 1; i <= getString.Length - 1; i++) {
					if (InputMode) {
						if (getString[i] == ']') {
							tagEnd = i;
							break;
						} else if (getString[i] == '[') {
							break;
						}
					} else if (getString[i].ToString() == WhatTag.ToLower()) {
						tagEnd = i;
						break;
					} else if (getString[i].ToString() == WhatTag.ToUpper()) {
						break;
					}
				}
				// If no end was found, tagEnd stays -1 and the result is false.
				if (tagStart < getPointerLoc & getPointerLoc < tagEnd) {
					isInTag = true;
				}
			}
			return isInTag;
		}
		/// <summary>
		/// Inserts '?' where an operand is missing. It also turns a digit right after a letter or a
		/// closing group into a power ("x2" to "x^2") or, in chemistry mode, into a bracketed
		/// count. Error positions are collected during one scan and the '?' marks are inserted
		/// afterwards. Repeated separators and bare function names then get '?' too.
		/// </summary>
		public string InsertQMarks(string getString)
		{
			string modString = getString;
			string trigNameList = "sin;cos;tan;sec;cot;csc";
			string[] trigNames = trigNameList.Split(";".ToCharArray());
			// Each trig name gets a '(' in front for the scan; the loop after it removes every "("
			// plus a name, which also restores any '(' the input already had there. Since "sinh"
			// contains "sin", hyperbolic names get the prefix as well.
			for (int k = 0; k <= trigNames.Length - 1; k++) {
				modString = modString.Replace(trigNames[k], "(" + trigNames[k]);
			}
			// A leading 'U' or 'O' outside chemistry mode, or a leading operator, comparison or
			// separator, lacks a left operand. Index 0 is read unguarded, so the input must be
			// non-empty.
			if ("UO".IndexOf(modString[0]) >= 0 & !isChemistry) {
				modString = modString.Insert(0, "?");
			} else if ("^<>=$*_,:%!;".IndexOf(modString[0]) >= 0) {
				modString = modString.Insert(0, "?");
			}


			ArrayList errLocs = new ArrayList();
			bool absOpen = false;
			int i = 0;
			do {
				// absOpen is toggled before the branches below, so a bar that opens a pair sees
				// true there and a bar that closes one sees false.
				if (modString[i] == '|') {
					if (absOpen) {
						absOpen = false;
					} else {
						absOpen = true;
					}
				} else if (modString[i] == '_' | modString[i] == '=' | modString[i] == '$' | modString[i] == '>' | modString[i] == '<') {
					absOpen = false;
				}

				// A letter or '`' followed by a digit is a power, except when the letter ends a
				// name such as sin, log, "for", sinh or ln, or, outside chemistry mode, is 'U' or
				// 'O'. The names are checked backward with IndexOf, so the 2 in "sin2" stays an
				// argument.
				if ((char.IsLetter(modString[i]) | modString[i] == '`') & i < modString.Length - 1) {
					if (char.IsNumber(modString[i + 1])) {
						bool skipIt = false;
						if (i > 1) {
							if (modString.IndexOf("sin", i - 2) == i - 2 | modString.IndexOf("cos", i - 2) == i - 2 | modString.IndexOf("tan", i - 2) == i - 2 | modString.IndexOf("sec", i - 2) == i - 2 | modString.IndexOf("csc", i - 2) == i - 2 | modString.IndexOf("cot", i - 2) == i - 2 | modString.IndexOf("log", i - 2) == i - 2 | modString.IndexOf("for", i - 2) == i - 2) {
								skipIt = true;
							}
						}
						if (!skipIt) {
							if (i > 2) {
								if (modString.IndexOf("sinh", i - 3) == i - 3 | modString.IndexOf("cosh", i - 3) == i - 3 | modString.IndexOf("tanh", i - 3) == i - 3 | modString.IndexOf("sech", i - 3) == i - 3 | modString.IndexOf("csch", i - 3) == i - 3 | modString.IndexOf("coth", i - 3) == i - 3) {
									skipIt = true;
								}
							}
							// && binds looser than |, so this reads !isChemistry && (the character
							// at i is 'U' or 'O').
							if (!isChemistry && modString.IndexOf("U", i) == i | modString.IndexOf("O", i) == i) {
								skipIt = true;
							}
						}
						if (!skipIt && i > 0 && modString.IndexOf("ln", i - 1) == i - 1) {
							skipIt = true;
						}
						if (!skipIt) {
							if (!isChemistry) {
								modString = modString.Insert(i + 1, "^");
							} else {
								// Chemistry mode brackets the whole digit run. For "C12", '[' goes
								// in at 1 and j starts at i + 3, just past the first digit. The
								// scan passes '2', and ']' lands at 4, giving "C[12]". i then
								// skips the extra digits; "H2O" becomes "H[2]O".
								modString = modString.Insert(i + 1, "[");
								int j = i + 3;
								int skipNum = 0;
								while (modString.Length > j) {
									if (!char.IsNumber(modString[j])) {
										break;
									}
									j += 1;
									skipNum += 1;
								}
								modString = modString.Insert(j, "]");
								i += skipNum;
							}
						}
					}
				} else if (")]}".IndexOf(modString[i]) >= 0 | modString[i] == '|' & !absOpen) {
					// For a closer or closing bar, an operator or opener just before it means an
					// empty operand; the position i puts the '?' before the closer. A digit after
					// it becomes a power, or in chemistry mode a bracketed count, but only after
					// ')' or '}'.
					if (i > 0 && "*-+([{<>=$,;".IndexOf(modString[i - 1]) >= 0) {
						errLocs.Add(i);
					}
					if (i < modString.Length - 1 && char.IsNumber(modString[i + 1])) {
						if (!isChemistry) {
							modString = modString.Insert(i + 1, "^");
						} else if (modString[i] == ')' | modString[i] == '}') {
							modString = modString.Insert(i + 1, "[");
							int j = i + 3;
							int skipNum = 0;
							while (modString.Length > j) {
								if (!char.IsNumber(modString[j])) {
									break;
								}
								j += 1;
								skipNum += 1;
							}
							modString = modString.Insert(j, "]");
							i += skipNum;
						}
					}
				} else if (("([{".IndexOf(modString[i]) >= 0 | modString[i] == '|' & absOpen) & i < modString.Length - 1) {
					// After an opener or opening bar, an operator, comparison or separator means
					// the first operand is missing.
					if ("*<>=$,;".IndexOf(modString[i + 1]) >= 0) {
						errLocs.Add((i + 1));
					}
				} else if (modString[i] == '.') {
					// A '.' after a letter or one of "`:%!" lacks its integer part. A '.' must
					// also be followed by a digit, '&', '?' or 'R'.
					if (i > 0 && char.IsLetter(modString[i - 1]) | "`:%!".IndexOf(modString[i - 1]) >= 0) {
						errLocs.Add(i);
					}
					if (i < modString.Length - 1) {
						if (!char.IsNumber(modString[i + 1]) & modString[i + 1] != '&' & modString[i + 1] != '?' & modString[i + 1] != 'R') {
							errLocs.Add((i + 1));
						}
					}
				} else if ("=$<>".IndexOf(modString[i]) >= 0) {
					if (i > 0) {
						// Two comparison signs in a row are flagged, except "<=", ">=" and, in
						// chemistry mode, "=>".
						if (!("><".IndexOf(modString[i - 1]) >= 0 & modString[i] == '=')) {
							if (!("=".IndexOf(modString[i - 1]) >= 0 & modString[i] == '>' & isChemistry) && "*+-=$<>_,:;".IndexOf(modString[i - 1]) >= 0) {
								errLocs.Add(i);
							}
						}
					}
					if (i < modString.Length - 1 && "*,:;".IndexOf(modString[i + 1]) >= 0) {
						errLocs.Add((i + 1));
					}
				} else if (modString[i] == '*' & i > 0) {
					if ("*+-_,:;".IndexOf(modString[i - 1]) >= 0) {
						errLocs.Add(i);
					}
				} else if (modString[i] == '!' | modString[i] == '%') {
					// '!' and '%' are postfix: they need a letter, digit, '&', '?' or '.' before
					// them and must not be followed by a letter or digit.
					if (i > 0) {
						if (!char.IsLetter(modString[i - 1]) & !char.IsNumber(modString[i - 1]) & modString[i - 1] != '&' & modString[i - 1] != '?' & modString[i - 1] != '.') {
							errLocs.Add(i);
						}
					}
					if (i < modString.Length - 1 && char.IsLetter(modString[i + 1]) | char.IsNumber(modString[i + 1])) {
						errLocs.Add((i + 1));
					}
				}
				i += 1;
			} while (i < modString.Length);
			i = 0;
			// Each inserted '?' shifts later positions by one, so the i-th recorded position gets
			// + i; positions 1 and 3 go in at 1 and 4.
			for (; i <= errLocs.Count - 1; i++) {
				modString = modString.Insert(Convert.ToInt32(errLocs[i]) + i, "?");
			}
			// Replace works on non-overlapping matches, so "___" becomes "_?__" after one pass and
			// "_?_?_" after the second.
			modString = modString.Replace("__", "_?_").Replace("__", "_?_");
			modString = modString.Replace(",,", ",?,").Replace(",,", ",?,");
			modString = modString.Replace("::", ":?:").Replace("::", ":?:");
			modString = modString.Replace(":,", ":?,");
			// A trailing separator leaves the last operand empty.
			if (modString.EndsWith("_") | modString.EndsWith(",")) {
				modString += "?";
			}
			for (i = 0; i <= trigNames.Length - 1; i++) {
				modString = modString.Replace("(" + trigNames[i], trigNames[i]);
			}
			// A function name directly followed by +, -, * or / has no argument, e.g. "sin+2"
			// becomes "sin?+2".
			modString = modString.Replace("tan+", "tan?+").Replace("tan-", "tan?-").Replace("tan*", "tan?*").Replace("tan/", "tan?/");
			modString = modString.Replace("sin+", "sin?+").Replace("sin-", "sin?-").Replace("sin*", "sin?*").Replace("sin/", "sin?/");
			modString = modString.Replace("cos+", "cos?+").Replace("cos-", "cos?-").Replace("cos*", "cos?*").Replace("cos/", "cos?/");
			modString = modString.Replace("log+", "log?+").Replace("log-", "log?-").Replace("log*", "log?*").Replace("log/", "log?/");
			modString = modString.Replace("ln+", "ln?+").Replace("ln-", "ln?-").Replace("ln*", "ln?*").Replace("ln/", "ln?/");
			return modString;
		}
		/// <summary>
		/// Keeps the text before the first '_' and wraps each later '_'-separated segment as
		/// "&lt;N&gt;…&lt;n&gt;". E.g. "a_b_c" becomes "a&lt;N&gt;b&lt;n&gt;&lt;N&gt;c&lt;n&gt;",
		/// an empty segment gives an empty tag pair, and input without '_' is returned unchanged.
		/// </summary>
		public string InsertNTags(string getString)
		{
			string modString = getString;
			if (getString.IndexOf("_") > -1) {
				string[] segments = null;
				segments = getString.Split("_".ToCharArray());
				modString = segments[0];
				for (int i = 1; i <= segments.Length - 1; i++) {
					modString = modString + "<N>" + segments[i] + "<n>";
				}
			}
			return modString;
		}
		/// <summary>
		/// Turns the "&lt;E&gt;…&lt;e&gt;" pair right after "log" into "&lt;S&gt;…&lt;s&gt;" by
		/// swapping the tag letters in place. All '&amp;' are removed for the scan, and one '&amp;'
		/// is put back at the index of the first; that index still fits because each swap replaces
		/// one character with one. E.g. "log&lt;E&gt;2&lt;e&gt;x" becomes
		/// "log&lt;S&gt;2&lt;s&gt;x".
		/// </summary>
		public string InsertSTags(string getString)
		{
			int ampersandLoc = getString.IndexOf("&");
			string modString = getString.Replace("&", "");
			int i = 0;
			do {
				if (modString.IndexOf("log<E>", i) == i) {
					i += 6;
					for (int j = i; j <= modString.Length - 1; j++) {
						if (modString.IndexOf("<e>", j) == j) {
							// i - 2 is the 'E' of "<E>" and j + 1 is the 'e' of "<e>"; the scan
							// then resumes just after the closing tag.
							modString = modString.Remove(i - 2, 1);
							modString = modString.Insert(i - 2, "S");
							modString = modString.Remove(j + 1, 1);
							modString = modString.Insert(j + 1, "s");
							i = j + 2;
							break;
						} else if (modString.IndexOf("<E>", j) == j) {
							// Another "<E>" before the closing tag leaves this pair as it is.
							i += 2;
							break;
						}
					}
				}
				i += 1;
			} while (i < modString.Length);
			if (ampersandLoc > -1) {
				modString = modString.Insert(ampersandLoc, "&");
			}
			return modString;
		}
		/// <summary>
		/// Rewrites "S[…]" or "S&amp;[…]" as "&lt;A&gt;sum,…&lt;a&gt;", finding the closing ']' by
		/// bracket depth, then passes the result to InsertATags2 for integrals. Input with no ']'
		/// is returned at once.
		/// </summary>
		public string InsertATags(string getString)
		{
			string modString = getString;
			int i = 0;
			if (modString.IndexOf("]") == -1) {
				return modString;
			}
			do {
				// IndexOf gives the earliest occurrence, so only the first remaining "S[" matches
				// at i; converting it lets the next one become the earliest.
				if (modString.IndexOf("S[") == i | modString.IndexOf("S&[") == i) {
					bool hasAmpersand = false;
					if (modString.IndexOf("S&[") == i) {
						i += 1;
						hasAmpersand = true;
					}
					int openBrace = 0;
					i += 1;
					// openBrace starts at 0 after the opening '[', so the matching ']' is the one
					// that takes it to -1; a position after which no ']' remains also ends the
					// group.
					for (int j = i + 2; j <= modString.Length - 1; j++) {
						if (modString[j] == '[') {
							openBrace += 1;
						} else if (modString[j] == ']') {
							openBrace -= 1;
						}
						if (modString[j] == ']' & openBrace == -1 | modString.Substring(j + 1, modString.Length - j - 1).IndexOf("]") == -1) {
							if (hasAmpersand) {
								// With '&', the 'S' and '[' on either side of it are removed and
								// "<A>" goes after the '&'. Either way the text before j grows by
								// one, so the old ']' is now at j + 1. E.g. "S[x]" gives "<A>x]"
								// and then "<A>x<a>".
								modString = modString.Remove(i, 1).Remove(i - 2, 1).Insert((i - 1), "<A>");
							} else {
								modString = modString.Remove(i - 1, 2).Insert((i - 1), "<A>");
							}
							modString = modString.Remove(j + 1, 1).Insert(j + 1, "<a>");
							i += 5;
							break;
						}
					}
				}
				i += 1;
			} while (i < modString.Length);
			// "sum," is added to every "<A>" at once. InsertATags2 then prefixes "integral," to
			// every "<A>", and its last Replace folds "integral,sum" back to "sum".
			modString = modString.Replace("<A>", "<A>sum,");
			modString = InsertATags2(modString);
			return modString;
		}
		public string InsertATags2(string getString)
		{
			string modString = getString;
			int i = 0;
			string integrand = "";
			if (modString.IndexOf("]") == -1) {
				return modString;
			}
			do {
				if (modString.IndexOf("I[") == i | modString.IndexOf("I&[") == i) {
					bool hasAmpersand = false;
					if (modString.IndexOf("I&[") == i) {
						i += 1;
						hasAmpersand = true;
					}
					int openBrace = 0;
					i += 1;
					for (int j = i + 2; j <= modString.Length - 1; j++) {
						if (modString[j] == '[') {
							openBrace += 1;
						} else if (modString[j] == ']') {
							openBrace -= 1;
						}
						if (modString[j] == ']' & openBrace == -1 | modString.Substring(j + 1, modString.Length - j - 1).IndexOf("]") == -1) {
							// The integrand is the argument before the last comma, or the only
							// one: "f,x" gives "f" and "a,b,f,x" gives "f".
							integrand += modString.Substring(i + 1, j - (i + 1));
							string[] integralArgs = integrand.Split(",".ToCharArray());
							integrand = integralArgs[Math.Max(0, integralArgs.Length - 2)];
							if (hasAmpersand) {
								modString = modString.Remove(i, 1).Remove(i - 2, 1).Insert((i - 1), "<A>");
							} else {
								modString = modString.Remove(i - 1, 2).Insert((i - 1), "<A>");
							}
							// A single argument that is not a bare '?' means no variable was
							// given.
							if (integralArgs.Length == 1 & integrand != "?") {
								modString = modString.Remove(j + 1, 1).Insert(j + 1, ",?<a>");
							} else {
								modString = modString.Remove(j + 1, 1).Insert(j + 1, "<a>");
							}
							i += 5;
							break;
						}
					}
				}
				i += 1;
			} while (i < modString.Length);
			modString = modString.Replace("<A>", "<A>integral,");
			// An integral whose content was just "?" ends up with nothing between the label and
			// "<a>".
			modString = modString.Replace("<A>integral,?<a>", "<A>integral,<a>");
			if (!(string.IsNullOrEmpty(integrand) | integrand == null)) {
				for (int j = 0; j <= AllTagStr.Length - 1; j++) {
					integrand = integrand.Replace("<" + AllTagStr[j] + ">", "");
					integrand = integrand.Replace("<" + AllTagStr[j].ToString().ToLower() + ">", "");
				}

				string integrationVar = "";
				if (integrand.IndexOf("x") > -1) {
					integrationVar = "x";
				} else {
					for (int j = 0; j <= integrand.Length - 1; j++) {
						if (char.IsLetter(integrand[j]) & integrand[j].ToString() != "e" & integrand[j].ToString() != "i" & integrand[j].ToString() != "I" & integrand[j].ToString() != "T") {
							integrationVar = integrand[j].ToString();
							break;
						}
					}
				}
				// Every "?<a>" in the string gets the variable, so "I[y^2]" ends as
				// "<A>integral,y^2,y<a>".
				if (!string.IsNullOrEmpty(integrationVar)) {
					modString = modString.Replace("?<a>", integrationVar + "<a>");
				}
			}
			// Sums received "integral," in the labeling step above; this restores them to
			// "<A>sum,".
			modString = modString.Replace("integral,sum", "sum");
			return modString;
		}
		/// <summary>
		/// Rewrites "M[…]" or "M&amp;[…]" as "&lt;M&gt;…&lt;m&gt;" with the same bracket matching,
		/// turning each '_' met inside the group into ':'. It then runs the Z, L, A, G, V, U and W
		/// tag passes in that order.
		/// </summary>
		public string InsertMTags(string getString)
		{
			string modString = getString;
			int i = 0;
			if (modString.IndexOf("]") == -1) {
				return modString;
			}
			do {
				if (modString.IndexOf("M[") == i | modString.IndexOf("M&[") == i) {
					bool hasAmpersand = false;
					if (modString.IndexOf("M&[") == i) {
						i += 1;
						hasAmpersand = true;
					}
					int openBrace = 0;
					i += 1;
					for (int j = i + 2; j <= modString.Length - 1; j++) {
						if (modString[j] == '[') {
							openBrace += 1;
						} else if (modString[j] == ']') {
							openBrace -= 1;
						}
						if (modString[j] == ']' & openBrace == -1 | modString.Substring(j + 1, modString.Length - j - 1).IndexOf("]") == -1) {
							if (hasAmpersand) {
								modString = modString.Remove(i, 1).Remove(i - 2, 1).Insert((i - 1), "<M>");
							} else {
								modString = modString.Remove(i - 1, 2).Insert((i - 1), "<M>");
							}
							modString = modString.Remove(j + 1, 1).Insert(j + 1, "<m>");
							i += 5;
							break;
						} else if (modString[j] == '_') {
							// Swapping one character for one keeps j and all later indices valid.
							modString = modString.Remove(j, 1);
							modString = modString.Insert(j, ":");
						}
					}
				}
				i += 1;
			} while (i < modString.Length);
			// When "<M>" sits directly inside "B[" (ignoring '&'), every remaining '_' in the
			// string is dropped.
			if (modString.Replace("&", "").IndexOf("B[<M>") > -1) {
				modString = modString.Replace("_", "");
			}
			modString = InsertZTags(modString);
			modString = InsertLTags(modString);
			modString = InsertATags(modString);
			modString = InsertGTags(modString);
			modString = InsertVTags(modString);
			modString = InsertUTags(modString);
			modString = InsertWTags(modString);
			return modString;
		}
		/// <summary>
		/// Converts "[…]" after a letter, ')' or '}' into "&lt;S&gt;…&lt;s&gt;" when its content is
		/// a run of digits. After "log", a single letter, or a base made of digits, '.', '/', 'F',
		/// 'f', '&lt;' or '&gt;', also qualifies. Other brackets stay as they are.
		/// </summary>
		public string InsertSubscript(string getString)
		{
			string modString = getString;
			// i starts at 1, so j - 1 is always a valid index.
			int i = 1;
			do {
				for (int j = i; j <= modString.Length - 1; j++) {
					if (modString.IndexOf("[", j) == j) {
						if (char.IsLetter(modString[j - 1]) | modString[j - 1] == ')' | modString[j - 1] == '}') {
							int k = j + 1;
							int skipNum = 0;
							bool isSubscript = false;
							while (modString.Length > k) {
								if (char.IsNumber(modString[k])) {
									k += 1;
									skipNum += 1;
								} else if (char.IsLetter(modString[k]) & skipNum == 0) {
									// When the letter is the first content, k - 4 to k - 2 are the
									// three characters before '[', so "log[b]" qualifies.
									if (modString[k + 1] == ']' & k > 3 && modString.Substring(k - 4, 3).ToLower() == "log") {
										isSubscript = true;
										skipNum += 1;
										break;
									} else {
										break;
									}
								} else if (modString[k] == ']') {
									isSubscript = true;
									break;
								} else if ((modString[k] == '.' | modString[k] == '/' | modString[k] == 'F' | modString[k] == 'f' | modString[k] == '<' | modString[k] == '>') & j > 2 && modString.Substring(j - 3, 3).ToLower() == "log") {
									k += 1;
									skipNum += 1;
								} else {
									break;
								}
							}
							if (isSubscript) {
								// '[' becomes three characters, so the ']' moves from j + 1 +
								// skipNum to j + 3 + skipNum. E.g. "x[12]" gives "x<S>12]" and
								// then "x<S>12<s>".
								modString = modString.Remove(j, 1).Insert(j, "<S>");
								modString = modString.Remove(j + 3 + skipNum, 1).Insert(j + 3 + skipNum, "<s>");
								i += 6 + skipNum;
								break;
							}
						}
					}
				}
				i += 1;
			} while (i < modString.Length);
			return modString;
		}
	}
}
