/*
 * Turns typed math problems into a tagged display notation, renders that notation as HTML (LaTeX
 * snippets, inline images or plain words), and links glossary terms inside sentences. The glossary
 * is read from an embedded resource or passed in, and is stored as alternating term and definition
 * lines. A second list holds the terms ordered longest first, so FindGlossaryTerms tries longer
 * terms before shorter ones they contain. FixInput normalizes symbols, splits the text into words
 * through ProblemBreakdown and runs each math word through a clsFprint tag pipeline. SolverMathML
 * hands that output to the Solver parser, and PopulateSubjects hands the parsed problem to the
 * Solver's chapter menu. ImageOrText and LatexOutput split tagged text on spaces, rejoin words
 * whose tags are still open, and emit HTML per word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Collections;
using System.Collections.ObjectModel;
using Solver;
using Syvilin;

namespace Syvilin
{
	/// <summary>
	/// Holds the glossary and the platform flags that later calls read. Set isIOS, isAndroid and
	/// isNewSyvilin before rendering, because LatexOutput, FindGlossaryTerms and AddHyperLink check
	/// them on every call.
	/// </summary>
	public class clsFormatting
	{
		/// <summary>
		/// Glossary term that FindGlossaryTerms handles specially, so that a capitalized
		/// "Frequency" in the sentence is not wrapped by the capitalized-form replacements.
		/// </summary>
		const string cFrequency = "frequency";
		
		/// <summary>
		/// Alternating lines: an even index holds a term and the next odd index holds its
		/// definition. The even index is what is written into the index attributes and what
		/// GlossaryDefinition expects back.
		/// </summary>
		public string[] gGlossaryText;
		/// <summary>
		/// When true, glossary links are written as span elements carrying the term index instead
		/// of tooltip anchors that embed the rendered definition.
		/// </summary>
		public bool isNewSyvilin = false;
		/// <summary>
		/// Read by LatexOutput to switch the image font and the inverter setting, and to label the
		/// image data as PNG.
		/// </summary>
		public bool isIOS = false;
		public bool isAndroid = false;
		/// <summary>
		/// Terms only, no definitions, sorted by length descending; FindGlossaryTerms walks this
		/// list instead of gGlossaryText.
		/// </summary>
		public ArrayList gGlossaryTextOrdered = new ArrayList();
		
		/// <summary>
		/// One-pixel surface that ImageOrText passes to fPrint only to measure a word's width;
		/// nothing drawn on it is saved.
		/// </summary>
		private MWGraphics InputGraphic = new MWGraphics(new MWBitmap(1, 1, MWPixelFormat.Format32bppArgb));
		
		/// <summary>
		/// Loads the glossary from the embedded resource and builds the length-ordered term list.
		/// </summary>
		public clsFormatting() {
			if (gGlossaryText == null) {
	        	Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Formatting.glossary.txt");

            	StreamReader reader = new StreamReader(myStream);
            	int i = 0;
            	while (reader.Peek() >= 0) {
                	// Grows the array by one slot per line read, so it ends exactly as long as the
                	// resource's line count.
                	Array.Resize(ref gGlossaryText, i + 1);
                	gGlossaryText[i] = reader.ReadLine();
                	i += 1;
            	}
            	reader.Close();
            	myStream.Close();
            
            	// Only even indexes are added, so definitions are never keyed. With 5 lines, i
            	// takes 0 and 2, and the unpaired line at index 4 is skipped. Dictionary.Add
            	// throws on a duplicate term, so every term line must be unique.
            	var myDictionary = new Dictionary<string, int>();
            	for (i = 0; i <= gGlossaryText.Length - 2; i += 2)
                	myDictionary.Add(gGlossaryText[i], gGlossaryText[i].Length);

            	// Sorts by term length, longest first; for example "standard deviation" comes
            	// before "deviation".
            	var KVPOutput = from myData in myDictionary
                            	orderby myData.Value descending
                            	select myData;
            	foreach (KeyValuePair<string, int> pair  in KVPOutput) gGlossaryTextOrdered.Add (pair.Key);
			}
		}
		
		/// <summary>
		/// Uses the caller's array as the glossary. Arrays are references, so later changes the
		/// caller makes to its elements are seen here, though the ordered list is built only once.
		/// A null argument throws at Length.
		/// </summary>
		public clsFormatting(string[] _gGlossaryText) {			
			gGlossaryText = _gGlossaryText;
            
			var myDictionary = new Dictionary<string, int>();
            for (int i = 0; i <= gGlossaryText.Length - 2; i += 2)
               	myDictionary.Add(gGlossaryText[i], gGlossaryText[i].Length);

           	var KVPOutput = from myData in myDictionary
                           	orderby myData.Value descending
                           	select myData;
           	foreach (KeyValuePair<string, int> pair  in KVPOutput) gGlossaryTextOrdered.Add (pair.Key);
		}
		
		/// <summary>
		/// Clears every subject flag, then sets setP to true. setP is passed by reference to one of
		/// these same fields (see ResetProdID), so the final assignment leaves exactly that subject
		/// flag set. Reversing the order would clear it again.
		/// </summary>
		public void SetProductName(ref ProductName getP, ref bool setP) {
			getP.isBasicMath = false;
			getP.isPreAlgebra = false;
			getP.isAlgebra = false;
			getP.isLinearAlgebra = false;
			getP.isTrigonometry = false;
			getP.isPreCalculus = false;
			getP.isCalculus = false;
			getP.isChemistry = false;
			getP.isStatistics = false;
			getP.isFiniteMath = false;
			getP.isEconomics = false;
			getP.isGraphing = false;
			getP.isGeometry = false;
			getP.isPhysics = false;
			setP = true;
		}
		
		/// <summary>
		/// Converts raw problem text into tagged display text. Words are joined by single spaces.
		/// Each math word's clsFprint explanations are appended to ReturnExp, and ProbBreakArray is
		/// replaced by the word breakdown. Null or empty input returns "". If an exception is
		/// thrown partway through, the text built so far is returned.
		/// </summary>
		public string FixInput(string getString, bool CheckFinal, bool RemoveFTagParen, ref string ReturnExp, bool GraphInput, bool SkipFormat, ProductName ProductInfo, ref Collection<WordInfo> ProbBreakArray)
		{
			string Result;
			if (String.IsNullOrEmpty(getString))
				return "";
			Result = "";
			try
			{
				// Newlines become "_" line separators. Runs of separators are then collapsed and
				// the ones at either end removed, for example "a\r\n\r\nb\r\n" gives "a__b_", then
				// "a_b_", then "a_b".
				getString = getString.Replace(Environment.NewLine, "_");
				while (getString.IndexOf("__") > -1) getString = getString.Replace("__", "_");
				if (getString.EndsWith("_")) getString = getString.Remove(getString.Length - 1, 1);
				if (getString.StartsWith("_")) getString = getString.Remove(0, 1);
				// Maps typed Unicode symbols to the ASCII forms that the tag pipeline reads: π and
				// Π become a backquote, √ becomes "~", and ∞ becomes "[infinity]", which turns
				// into "I" further down.
				getString = getString.Replace(";", ",");
				getString = getString.Replace("×", "*");
				getString = getString.Replace("≥", ">=");
				getString = getString.Replace("≤", "<=");
				getString = getString.Replace("–", "-");
				getString = getString.Replace("−", "-");
				getString = getString.Replace("→", "=>");
				getString = getString.Replace("π", "`");
				getString = getString.Replace("√", "~");
				getString = getString.Replace("∞", "[infinity]");
				getString = getString.Replace("∫[", "I[");
				// A bare leading ∫ becomes the I[...] form. A trailing "d" plus a letter supplies
				// the variable, and ",var]" closes the bracket before the first line separator.
				// Example: "∫x^2dx" becomes "I[x^2dx", then the "dx" is cut, giving "I[x^2,x]".
				// Without a trailing d the variable is empty, giving ",]". The "∫[" form was
				// already mapped on the line above, so only the bare symbol reaches this branch.
				if (getString.StartsWith("∫"))
				{
					getString = getString.Replace("∫", "I[");
					string d = "";
					if (getString.Substring(getString.Length - 2, 1) == "d")
					{
						d = getString.Substring(getString.Length - 1, 1);
						getString = getString.Remove(getString.Length - 2, 2);
					}
					if (getString.Contains("_"))
						getString = getString.Insert(getString.IndexOf("_"), "," + d + "]");
					else
						getString = getString + "," + d + "]";
				}
				getString = getString.Replace("∑[", "S[");
				getString = getString.Replace("∩", "[intersection]");
				getString = getString.Replace("θ", "[theta]");
				getString = getString.Replace("Π", "`");
				getString = getString.Replace("α", "[alpha]");
				getString = getString.Replace("μ", "[mu]");
				getString = getString.Replace("σ", "[sigma]");
				getString = getString.Replace("x¯", "[xbar]");
				// In basic math, x or X is read as multiplication unless the text uses box[.
				// Spaces in the pattern are optional, so "3 x 4" becomes "3*4" and every other x
				// is replaced as well.
				if (ProductInfo.isBasicMath & getString.Contains("box[") == false)
				{
					Regex myReg = new Regex(" *[xX] *");
					getString = myReg.Replace(getString, "*");
				}
				// Splits the text into words, each flagged isProblem for math. The caller's
				// collection is replaced by this breakdown.
				ProblemBreakdown Probs = new ProblemBreakdown(getString, ProductInfo);
				ProbBreakArray = Probs.breakdownWords();
				string getCurrentWord = "";
				for (int i = 0; i <= ProbBreakArray.Count - 1; i++)
				{
					getCurrentWord = ProbBreakArray[i].text;
					if (ProbBreakArray[i].isProblem == true)
					{
						// Keyword forms become one-letter bracket forms, some with a shape code
						// after the bracket. "iset[" must be replaced before "set[", otherwise it
						// would become "iB[". Likewise "sqrt" must come before "sqr", or "sqrt"
						// would leave a stray "t" after the "~".
						getCurrentWord = getCurrentWord.Replace("box[", "V[B,");
						getCurrentWord = getCurrentWord.Replace("cylinder[", "V[C,");
						getCurrentWord = getCurrentWord.Replace("cone[", "V[O,");
						getCurrentWord = getCurrentWord.Replace("pyramid[", "V[P,");
						getCurrentWord = getCurrentWord.Replace("sphere[", "V[S,");
						getCurrentWord = getCurrentWord.Replace("rectangle[", "A[R,");
						getCurrentWord = getCurrentWord.Replace("circle[", "A[C,");
						getCurrentWord = getCurrentWord.Replace("triangle[", "A[T,");
						getCurrentWord = getCurrentWord.Replace("parallelogram[", "A[P,");
						getCurrentWord = getCurrentWord.Replace("trapezoid[", "A[Z,");
						getCurrentWord = getCurrentWord.Replace("matrix[", "M[");
						getCurrentWord = getCurrentWord.Replace("piecewise[", "P[");
						getCurrentWord = getCurrentWord.Replace("limit[", "L[");
						getCurrentWord = getCurrentWord.Replace("lim[", "L[");
						getCurrentWord = getCurrentWord.Replace("sum[", "S[");
						getCurrentWord = getCurrentWord.Replace("integral[", "I[");
						getCurrentWord = getCurrentWord.Replace("tri[", "T[");
						getCurrentWord = getCurrentWord.Replace("scientific[", "N[");
						getCurrentWord = getCurrentWord.Replace("sci[", "N[");
						getCurrentWord = getCurrentWord.Replace("table[", "G[");
						getCurrentWord = getCurrentWord.Replace("iset[", "C[");
						getCurrentWord = getCurrentWord.Replace("set[", "B[");
						// A "?" typed by the user stands for the variable x.
						getCurrentWord = getCurrentWord.Replace("?", "x");
						getCurrentWord = getCurrentWord.Replace("²", "^2");
						getCurrentWord = getCurrentWord.Replace("[pi]", "`");
						getCurrentWord = getCurrentWord.Replace("[union]", "U");
						getCurrentWord = getCurrentWord.Replace("[intersection]", "O");
						getCurrentWord = getCurrentWord.Replace("[theta]", "T");
						getCurrentWord = getCurrentWord.Replace("[infinity]", "I");
						getCurrentWord = getCurrentWord.Replace("root:", "~");
						getCurrentWord = getCurrentWord.Replace("sqrt", "~");
						getCurrentWord = getCurrentWord.Replace("sqr", "~");
						// A fresh clsFprint for each math word, so its Explanation holds only this
						// word's messages when it is added to ReturnExp below.
						Syvilin.clsFprint Input = new Syvilin.clsFprint();
						// Graph input narrows what a word may start with and which keys and
						// phrases are accepted; other input allows the full letter set and no
						// phrase list.
						if (GraphInput == true)
						{
							Input.AllowedBegin = "f(x);f(T);g(x);h(x);x(t);y(t)";
							Input.AllowedKeyString = "1234567890exyrTt()[]{}./*+-^~,`|÷<>=?&_;°";
							Input.AllowedPhrases = "arcsin;arccos;arctan;sin;cos;tan;log;ln;sec;cot;csc;f(x)";
						} else {
							Input.AllowedBegin = "";
							Input.AllowedKeyString = "1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ()[]{}./*+-^~,`|÷<>=?:&_%!'$;°";
							Input.AllowedPhrases = "";
						}
						Input.isChemistry = ProductInfo.isChemistry;
						Input.Explanation = "";
						Input.Font = new MWFont("Microsoft Sans Serif", 12);
						// CheckFinalString runs only when the caller asks for a final check
						// (SolverMathML does).
						if (CheckFinal == true) getCurrentWord = Input.CheckFinalString(getCurrentWord);
						if (getCurrentWord.Length > 0 & SkipFormat == false)
						{
							// Wraps the 1 of "_x1=" in subscript tags; LatexOutput later turns
							// <S>...<s> into "_{...}".
							getCurrentWord = getCurrentWord.Replace("_x1=", "_x<S>1<s>=");
							if (RemoveFTagParen == true)
							{
								if (ProductInfo.isChemistry == false)
								{
									// The nested calls run from the innermost outward: InsertAbs,
									// InsertQMarks, InsertFTags, InsertJTags,
									// FTagRemoveOutsideParenBrack (this branch only), InsertRTags,
									// InsertETags, InsertMTags (skipped for chemistry), then
									// InsertCTags.
									getCurrentWord = Input.InsertCTags(Input.InsertMTags(Input.InsertETags(Input.InsertRTags(Input.FTagRemoveOutsideParenBrack(Input.InsertJTags(Input.InsertFTags(Input.InsertQMarks(Input.InsertAbs(getCurrentWord)), true, true))), true), true)));
								} else {
									getCurrentWord = Input.InsertCTags(Input.InsertETags(Input.InsertRTags(Input.FTagRemoveOutsideParenBrack(Input.InsertJTags(Input.InsertFTags(Input.InsertQMarks(Input.InsertAbs(getCurrentWord)), true, true))), true), true));
									// Chemistry gets InsertVTags2 after the other tags are in
									// place.
									getCurrentWord = Input.InsertVTags2(getCurrentWord);
								}
							} else {
								if (ProductInfo.isChemistry == false)
									getCurrentWord = Input.InsertCTags(Input.InsertMTags(Input.InsertETags(Input.InsertRTags(Input.InsertJTags(Input.InsertFTags(Input.InsertQMarks(Input.InsertAbs(getCurrentWord)), true, true)), true), true)));
								else
									getCurrentWord = Input.InsertCTags(Input.InsertETags(Input.InsertRTags(Input.InsertJTags(Input.InsertFTags(Input.InsertQMarks(Input.InsertAbs(getCurrentWord)), true, true)), true), true));
							}
							if (String.IsNullOrEmpty(getCurrentWord) == false)
							{
								// Runs only when the tag chain left some text; the O, S and N tags
								// and the abs cleanup are applied in that order.
								getCurrentWord = Input.InsertOTags(getCurrentWord, true);
								getCurrentWord = Input.InsertSTags(getCurrentWord);
								getCurrentWord = Input.InsertNTags(getCurrentWord);
								getCurrentWord = Input.AbsCleanup(getCurrentWord);
								if (ProductInfo.isChemistry == false)
								{
									// Existing <I>, <U> and <O> tags, and the SET and ISET names,
									// are swapped for placeholders so the bare-letter wrapping
									// below cannot reach their letters. The swap is undone
									// afterward. "ISET," becomes "iSET," and is then hit by the
									// "SET," rule as "iSEt,"; the restore runs in reverse order to
									// rebuild "ISET,".
									getCurrentWord = getCurrentWord.Replace("<I>", "<ZZZ>");
									getCurrentWord = getCurrentWord.Replace("<U>", "<YYY>");
									getCurrentWord = getCurrentWord.Replace("<O>", "<XXX>");
									getCurrentWord = getCurrentWord.Replace("ISET,", "iSET,");
									getCurrentWord = getCurrentWord.Replace("SET,", "SEt,");
									if (ProductInfo.isLinearAlgebra == true)
									{
										getCurrentWord = getCurrentWord.Replace("<L>", "<WWW>");
										getCurrentWord = getCurrentWord.Replace("L", "<Z>L<z>");
										getCurrentWord = getCurrentWord.Replace("<WWW>", "<L>");
									} else {
										getCurrentWord = getCurrentWord.Replace("I", "<Z>I<z>").Replace("T", "<Z>T<z>");
									}
									getCurrentWord = getCurrentWord.Replace("SEt,", "SET,");
									getCurrentWord = getCurrentWord.Replace("iSET,", "ISET,");
									// U is wrapped before O. The U replacement adds no letter O,
									// and O is written as X so that a later pass cannot mistake it
									// for an <O> tag letter.
									getCurrentWord = getCurrentWord.Replace("U", "<Z>U<z>").Replace("O", "<Z>X<z>");
									getCurrentWord = getCurrentWord.Replace("<XXX>", "<O>");
									getCurrentWord = getCurrentWord.Replace("<YYY>", "<U>");
									getCurrentWord = getCurrentWord.Replace("<ZZZ>", "<I>");
								}
								
								// Greek placeholders become <Z>name<z> symbol tags, and [xbar]
								// becomes an overline tag. When mu or sigma directly precedes it,
								// the bar is put in a subscript: "[mu][xbar]" becomes
								// "<Z>mu<z><S><U>over,x<u><s>".
								getCurrentWord = Input.InsertSubscript(getCurrentWord);
								getCurrentWord = getCurrentWord.Replace("[alpha]", "<Z>alpha<z>");
								getCurrentWord = getCurrentWord.Replace("[mu]", "<Z>mu<z>");
								getCurrentWord = getCurrentWord.Replace("[sigma]", "<Z>sigma<z>");
								getCurrentWord = getCurrentWord.Replace("[xbar]", "<U>over,x<u>");
								getCurrentWord = getCurrentWord.Replace("<Z>mu<z><U>over,x<u>", "<Z>mu<z><S><U>over,x<u><s>");
								getCurrentWord = getCurrentWord.Replace("<Z>sigma<z><U>over,x<u>", "<Z>sigma<z><S><U>over,x<u><s>");
								// Formats a permutation or combination word as subscripts, for
								// example "5C2" becomes "<S>5<s>C<S>2<s>". P is checked first, so
								// a word containing both letters splits on P. The split must give
								// exactly two parts, each empty or numeric by
								// clsFprint.FIsNumeric; exponent tags are ignored on the right
								// part. A missing side becomes a red "?" and adds an explanation.
								if (ProductInfo.isStatistics | ProductInfo.isFiniteMath)
								{
									if (getCurrentWord.IndexOf("P") > -1 | getCurrentWord.IndexOf("C") > -1)
									{
										string combin = null;
										if (getCurrentWord.IndexOf("P") > -1)
										{
											combin = "P";
										} else {
											combin = "C";
										}
										string[] getNumbers = getCurrentWord.Split(combin.ToCharArray());
										if (getNumbers.Length == 2 && (clsFprint.FIsNumeric(getNumbers[0]) | String.IsNullOrEmpty(getNumbers[0])) && (clsFprint.FIsNumeric(getNumbers[1].Replace("<E>", "").Replace("<e>", "")) | String.IsNullOrEmpty(getNumbers[1])))
										{
											if (String.IsNullOrEmpty(getNumbers[0]))
												getNumbers[0] = "<C>?<c>";
											if (String.IsNullOrEmpty(getNumbers[1]))
												getNumbers[1] = "<C>?<c>";
											getCurrentWord = "<S>" + getNumbers[0] + "<s>" + combin + "<S>" + getNumbers[1].Replace("<E>", "").Replace("<e>", "") + "<s>";
											if (getCurrentWord.IndexOf("?") > -1)
												Input.AddExplanation(" - A value is needed at <C>?<c>");
										}
									}
								}
							}
						}
						// Explanations from several words are separated by " <VBCRLF> ", which is
						// added only when both the existing text and the new message are
						// non-empty.
						if (String.IsNullOrEmpty(ReturnExp) == false && String.IsNullOrEmpty(Input.Explanation) == false)
							ReturnExp += " <VBCRLF> ";
						ReturnExp += Input.Explanation;
					}
					
					// In graph mode each non-math word becomes one "_" with no spaces around it.
					// Otherwise every word is appended with a space after all but the last, and a
					// lone "_" word becomes a space.
					if (GraphInput & ProbBreakArray[i].isProblem == false) {
						Result += "_";
					} else {
						if (getCurrentWord == "_") getCurrentWord = " ";
						Result += getCurrentWord;
						if (i < ProbBreakArray.Count - 1) Result += " ";
					}
				}
			} catch (Exception ex) {
				
			}
			return Result;
		}
		
		/// <summary>
		/// Encodes characters that cannot pass in the image URL as fixed "SMB" plus two-digit
		/// codes. The codes use only letters and digits that are never encoded themselves, so
		/// earlier replacements are not disturbed. Example: "x^2=4" becomes "xSMB072SMB014". The en
		/// dash is turned into a hyphen first and does not come back on decoding.
		/// </summary>
		public string FPRINTtoURL(string getStr)
		{
			string ft = getStr;
			ft = ft.Replace("–", "-");
			ft = ft.Replace("=", "SMB01");
			ft = ft.Replace("<", "SMB02");
			ft = ft.Replace(">", "SMB03");
			ft = ft.Replace("'", "SMB04");
			ft = ft.Replace("#", "SMB05");
			ft = ft.Replace("%", "SMB06");
			ft = ft.Replace("^", "SMB07");
			ft = ft.Replace("[", "SMB08");
			ft = ft.Replace("]", "SMB09");
			ft = ft.Replace("/", "SMB10");
			ft = ft.Replace("{", "SMB11");
			ft = ft.Replace("}", "SMB12");
            ft = ft.Replace("°", "SMB13");
            ft = ft.Replace("÷", "SMB14");
			ft = ft.Replace(" ", "SMB15");
			ft = ft.Replace("|", "SMB16");
			ft = ft.Replace("≥", "SMB17");
			ft = ft.Replace("≤", "SMB18");
			ft = ft.Replace("π", "SMB19");
			ft = ft.Replace("√", "SMB20");
			ft = ft.Replace("∞", "SMB21");
			ft = ft.Replace("∫", "SMB22");
			ft = ft.Replace("∑", "SMB23");
			ft = ft.Replace("∩", "SMB25");
			ft = ft.Replace("θ", "SMB26");
			ft = ft.Replace("Π", "SMB27");
			ft = ft.Replace("α", "SMB28");
			ft = ft.Replace("μ", "SMB29");
			ft = ft.Replace("σ", "SMB30");
			ft = ft.Replace("¯", "SMB31");
			ft = ft.Replace("→", "SMB32");
			ft = ft.Replace("²", "SMB33");
			return ft;
		}
		
		/// <summary>
		/// Decodes both the ampersand-pair codes and the SMB codes back to symbols; the ampersand
		/// forms are handled first. Every SMB code written by FPRINTtoURL has a matching entry
		/// here.
		/// </summary>
		public string URLtoFPRINT(string getStr)
		{
			string ft = getStr;
			ft = ft.Replace("&EE&", "=");
			ft = ft.Replace("&LL&", "<");
			ft = ft.Replace("&GG&", ">");
			ft = ft.Replace("&AA&", "'");
			ft = ft.Replace("&PP&", "#");
			ft = ft.Replace("&TT&", "%");
			ft = ft.Replace("&CC&", "^");
			ft = ft.Replace("&B1&", "[");
			ft = ft.Replace("&B2&", "]");
			ft = ft.Replace("&DD&", "/");
			ft = ft.Replace("&C1&", "{");
			ft = ft.Replace("&C2&", "}");
			ft = ft.Replace("&DG&", "°");
			ft = ft.Replace("&DV&", "÷");
			ft = ft.Replace("&SS&", " ");
			ft = ft.Replace("SMB01", "=");
			ft = ft.Replace("SMB02", "<");
			ft = ft.Replace("SMB03", ">");
			ft = ft.Replace("SMB04", "'");
			ft = ft.Replace("SMB05", "#");
			ft = ft.Replace("SMB06", "%");
			ft = ft.Replace("SMB07", "^");
			ft = ft.Replace("SMB08", "[");
			ft = ft.Replace("SMB09", "]");
			ft = ft.Replace("SMB10", "/");
			ft = ft.Replace("SMB11", "{");
			ft = ft.Replace("SMB12", "}");
            ft = ft.Replace("SMB13", "°");
            ft = ft.Replace("SMB14", "÷");
			ft = ft.Replace("SMB15", " ");
			ft = ft.Replace("SMB16", "|");
			ft = ft.Replace("SMB17", "≥");
			ft = ft.Replace("SMB18", "≤");
			ft = ft.Replace("SMB19", "π");
			ft = ft.Replace("SMB20", "√");
			ft = ft.Replace("SMB21", "∞");
			ft = ft.Replace("SMB22", "∫");
			ft = ft.Replace("SMB23", "∑");
			ft = ft.Replace("SMB25", "∩");
			ft = ft.Replace("SMB26", "θ");
			ft = ft.Replace("SMB27", "Π");
			ft = ft.Replace("SMB28", "α");
			ft = ft.Replace("SMB29", "μ");
			ft = ft.Replace("SMB30", "σ");
			ft = ft.Replace("SMB31", "¯");
			ft = ft.Replace("SMB32", "→");
			ft = ft.Replace("SMB33", "²");
			return ft;
		}
		
		public string ExampleFormat(string getStr, ProductName ProductInfo)
        {
        	string temp = getStr;
            temp = temp.Replace("=>", "→");
        	temp = temp.Replace("^o", "°");
        	if (ProductInfo.isChemistry)
        		return temp;
        	temp = temp.Replace("_", Environment.NewLine);
          	temp = temp.Replace("V[B,", "box[");
        	temp = temp.Replace("V[C,", "cylinder[");
        	temp = temp.Replace("V[O,", "cone[");
        	temp = temp.Replace("V[P,", "pyramid[");
        	temp = temp.Replace("V[S,", "sphere[");
        	temp = temp.Replace("A[R,", "rectangle[");
        	temp = temp.Replace("A[C,", "circle[");
        	temp = temp.Replace("A[T,", "triangle[");
        	temp = temp.Replace("A[P,", "parallelogram[");
        	temp = temp.Replace("A[Z,", "trapezoid[");
        	temp = temp.Replace("M[", "matrix[");
        	temp = temp.Replace("P[", "piecewise[");
        	temp = temp.Replace("L[", "lim[");
        	temp = temp.Replace("S[", "∑[");
        	temp = temp.Replace("I[", "∫[");
        	temp = temp.Replace("T[", "tri[");
        	temp = temp.Replace("N[", "sci[");
        	temp = temp.Replace("C[", "iset[");
        	temp = temp.Replace("B[", "set[");
        	temp = temp.Replace("alpha", "α");
            temp = temp.Replace("mu", "μ");
            temp = temp.Replace("sigma", "σ");
            temp = temp.Replace("xbar", "x¯");
        	temp = temp.Replace("G[", "table[");
        	temp = temp.Replace("{", "÷");
        	temp = temp.Replace("`", "π");
        	temp = temp.Replace("O", "∩");
            temp = temp.Replace(">=", "≥");
            temp = temp.Replace("<=", "≤");
            if (!ProductInfo.isLinearAlgebra)
            {
            	temp = temp.Replace("T", "θ");
            	temp = temp.Replace("I", "∞");
            }
            temp = temp.Replace("~", "√");
            return temp;
        }
		
		/// <summary>
		/// Appends HTML for tagged text to AddToStr. Words with math become inline LaTeX between
		/// dollar signs, tags LaTeX cannot express become embedded images, and plain words pass
		/// through. Whatever AddToStr already held also goes through the final marker replacements.
		/// </summary>
		public void LatexOutput(string getStr, ref string AddToStr, bool isInput, bool IS_SYVILIN)
		{
			if (String.IsNullOrEmpty(getStr))
				return;
			
			string[] str = null;
            bool isOpenTag = false;
            
            // Newline tags become BREAK markers, which turn into <br/> at the end. This is skipped
            // when the text has a <Q> tag, so those words stay intact for image rendering.
            if (getStr.IndexOf("<Q>") == -1) {
				getStr = getStr.Replace("<N>", " BREAK ").Replace("<n>", "");
			}
			
            str = getStr.Split(Convert.ToChar(" "));
            
            for (int i = 0; i <= str.Length - 1; i++) {
            	
            	// A word whose letter tag is still open emits nothing and sets isOpenTag. The next
            	// word is rebuilt as previous plus space plus current, so a tagged expression that
            	// contains spaces is handled as one unit. Example: "<F>a b/c<f>" splits into
            	// "<F>a" and "b/c<f>", and the second becomes the whole fraction.
            	if (isOpenTag) {
            		isOpenTag = false;
                    str[i] = str[i - 1] + " " + str[i];
            	}
            	
            	// Words made only of letters, whitespace and apostrophes, after the trimming in
            	// ContainsSpecialCharsTex, are written as plain text with a space on each side.
            	if (ContainsSpecialCharsTex(str[i])) {
                    if (HasOpenTag(str[i]) == false)
                    {
                    	string getCurrentWord = str[i];
                    	
                    	// Tags Y, D, G and Q, and ELEMENT symbols, are drawn by clsFprint on a
                    	// 320×240 bitmap and embedded as a base64 data URI. The div is sized to
                    	// the drawn extent, MaxX and saveBottomY, plus 5 pixels each.
                    	if (getCurrentWord.Contains("<Y>") | getCurrentWord.Contains("<D>") | getCurrentWord.Contains("<G>") | getCurrentWord.Contains("<Q>") | getCurrentWord.Contains("<Z>ELEMENT")) {
                    		
                    		MWBitmap graphicsImage = new MWBitmap(320, 240);
                            MWGraphics myGraphics = new MWGraphics(graphicsImage);
                            
                            Syvilin.clsFprint Input = new Syvilin.clsFprint();
                			Input.AllowedBegin = "";
							Input.AllowedKeyString = "1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ()[]./*+-^~,`|{<>=?:&_%!;°";
							Input.AllowedPhrases = "";
							Input.CTagColor = new MWColor(0, 0, 255);
							Input.Explanation = "";
							Input.Font = new MWFont("Microsoft Sans Serif", 12);
							Input.X = 1;
							Input.Y = 1;
							Input.FontOffset = 1.25f;
							Input.IsIOS = isIOS;
							Input.IsAndroid = isAndroid;
							
							// iOS sets a larger font and an inverter value; Android moves Y down,
							// uses a monospace font and halves the scale.
							if (isIOS) {
								Input.Font = new MWFont("Corporate Mono",17);
								Input.Inverter = -1;
							}
							
							if (isAndroid) {
								Input.Y = 15;
								Input.Font = new MWFont("MONOSPACE",17);
								Input.ScaleFactor = 0.5f;
							}
							
                			Input.fPrint(str[i], myGraphics, true);
                			int getWidth = Convert.ToInt32(Input.MaxX) + 5;
                			int getHeight = Convert.ToInt32(Input.saveBottomY) + 5;
							
							System.IO.MemoryStream ms = new System.IO.MemoryStream();
							graphicsImage.Save(ref ms);
							byte[] byteImage = ms.ToArray();
							
							// The bytes come from the same Save call either way; only the MIME
							// label in the data URI differs between mobile and desktop.
							if (isAndroid || isIOS)
								AddToStr += "<div class='imagediv' style='width:" + getWidth + "px;height:" + getHeight + "px;'><img src='data:image/png;base64, " + Convert.ToBase64String(byteImage) + "'/></div>";
							else
								AddToStr += "<div class='imagediv' style='width:" + getWidth + "px;height:" + getHeight + "px;'><img src='data:image/gif;base64, " + Convert.ToBase64String(byteImage) + "'/></div>";
                    		
                    		
							
                    	} else {
	                    	 // The backslash, $ and { are mapped first, before any LaTeX commands
	                    	 // or braces are inserted; running these replacements later would
	                    	 // corrupt that output. "{" stands for division here.
	                    	 getCurrentWord = getCurrentWord.Replace("\\", " \\pm ").Replace("$", " \\neq ").Replace("{"," \\div ");
	                    	getCurrentWord = getCurrentWord.Replace("%"," \\% ");
	                    	
	                    	// Each structure tag is rewritten by TagWithinString. Determinant
	                    	// matrices (<M>D,) get vmatrix, and the remaining <M> tags get
	                    	// bmatrix.
	                    	if (getCurrentWord.Contains("<M>D,")) getCurrentWord = TagWithinString(getCurrentWord, "<M>", "<m>", "<M>D,");
	                    	if (getCurrentWord.Contains("<M>")) getCurrentWord = TagWithinString(getCurrentWord, "<M>", "<m>", "<M>");
	                    	if (getCurrentWord.Contains("<W>")) getCurrentWord = TagWithinString(getCurrentWord, "<W>", "<w>", "<W>");
	                    	// Each listed colour number is mapped to the hex colour written beside
	                    	// it. Any <C> left after that opens red, and each <c> closes the
	                    	// colour group.
	                    	if (getCurrentWord.Contains("<C>")) {
	                    		getCurrentWord = getCurrentWord.Replace("<C><I>-16572022<i>", " \\color{#16387C}{");
	                    		getCurrentWord = getCurrentWord.Replace("<C><I>-8355712<i>", " \\color{#808080}{");
	                    		getCurrentWord = getCurrentWord.Replace("<C><I>-10746876<i>", " \\color{#FF0000}{");
	                    		getCurrentWord = getCurrentWord.Replace("<C><I>-15320964<i>", " \\color{#16387C}{");
	                    		getCurrentWord = getCurrentWord.Replace("<C><I>18233468<i>", " \\color{#16387C}{");
	                    		getCurrentWord = getCurrentWord.Replace("<C><I> 18233468 <i>", " \\color{#16387C}{");
	                    		getCurrentWord = getCurrentWord.Replace("<C>", " \\color{#FF0000}{").Replace("<c>", "} ");
	                    	}
	                    	// Exponents run before the <F> pass because the exponent branch turns
	                    	// fractions inside it into \frac; if the <F> pass ran first, those
	                    	// fractions would already be \dfrac.
	                    	if (getCurrentWord.Contains("<E>")) getCurrentWord = TagWithinString(getCurrentWord, "<E>", "<e>", "<E>");
	                    	if (getCurrentWord.Contains("<S>")) getCurrentWord = getCurrentWord.Replace("<S>", "_{").Replace("<s>", "}");
                    		if (getCurrentWord.Contains("<X>")) getCurrentWord = getCurrentWord.Replace("<X>", " \\cancel{").Replace("<x>", "} ");
	                    	// "<R><I>3<i>8<r>" becomes "\sqrt[3]{8}"; a root with no index tag
	                    	// becomes "\sqrt{...}".
	                    	if (getCurrentWord.Contains("<R>")) getCurrentWord = getCurrentWord.Replace("<R><I>", " \\sqrt[").Replace("<i>", "]{").Replace("<r>", "} ").Replace("<R>", " \\sqrt{");
	                    	if (getCurrentWord.Contains("<F>")) getCurrentWord = TagWithinString(getCurrentWord, "<F>", "<f>", "<F>");
	                    	if (getCurrentWord.Contains("<V>sci")) getCurrentWord = TagWithinString(getCurrentWord, "<V>", "<v>", "<V>sci");
	                    	if (getCurrentWord.Contains("<J>")) getCurrentWord = TagWithinString(getCurrentWord, "<J>", "<j>", "<J>");
	                    	if (getCurrentWord.Contains("<O>")) getCurrentWord = TagWithinString(getCurrentWord, "<O>", "<o>", "<O>");
	                    	if (getCurrentWord.Contains("<B>")) getCurrentWord = TagWithinString(getCurrentWord, "<B>", "<b>", "<B>");
	                    	if (getCurrentWord.Contains("<A>sum")) getCurrentWord = TagWithinString(getCurrentWord, "<A>", "<a>", "<A>sum");
	                    	if (getCurrentWord.Contains("<A>integral")) getCurrentWord = TagWithinString(getCurrentWord, "<A>", "<a>", "<A>integral");
	                    	if (getCurrentWord.Contains("<L>")) getCurrentWord = TagWithinString(getCurrentWord, "<L>", "<l>", "<L>");
	                    	
	                    	// The backquote is pi and the asterisk is a centred multiplication
	                    	// dot.
	                    	getCurrentWord = getCurrentWord.Replace("`", " \\pi ").Replace("*", " \\cdot ");
	                    	
	                    	getCurrentWord = getCurrentWord.Replace("<U>over,", " \\overline{");
                    		getCurrentWord = getCurrentWord.Replace("<u>", "} ");
                    		getCurrentWord = getCurrentWord.Replace("<U>arc,", " \\stackrel \\frown {");
	                    	// Structures with content (SET, ISET, table) are converted before the
	                    	// fixed symbol names. FixInput wraps bare I, T and L, so SIM, CIRC and
	                    	// ITAL arrive as "<Z>S<Z>I<z>M<z>", "<Z>C<Z>I<z>RC<z>" and
	                    	// "<Z>ITA<Z>L<z>,", and both spellings are matched. The final "<z>"
	                    	// replacement closes the braces opened by BOLD and ITAL.
	                    	if (getCurrentWord.Contains("<Z>")) {
                    			if (getCurrentWord.Contains("<Z>SET")) getCurrentWord = TagWithinString(getCurrentWord, "<Z>", "<z>", "<Z>SET");
		                    	if (getCurrentWord.Contains("<Z>ISET")) getCurrentWord = TagWithinString(getCurrentWord, "<Z>", "<z>", "<Z>ISET");
		                    	if (getCurrentWord.Contains("<Z>table")) getCurrentWord = TagWithinString(getCurrentWord, "<Z>", "<z>", "<Z>table");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>PERP<z>", " \\perp ").Replace("<Z>PARA<z>", " \\parallel ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>ANGLE<z>", " \\angle ").Replace("<Z>CONGRUENT<z>", " \\cong ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>SIM<z>", " \\sim ").Replace("<Z>S<Z>I<z>M<z>", " \\sim ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>CIRC<z>", " \\bigodot ").Replace("<Z>C<Z>I<z>RC<z>", " \\bigodot ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>T<z>", " \\theta ").Replace("<Z>I<z>", " \\infty ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>CI<z>", " \\tilde{ \\infty} ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>U<z>", " \\cup ").Replace("<Z>X<z>", " \\cap ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>BOLD,", " \\mathbf{");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>ITA<Z>L<z>,", " {").Replace("<Z>ITAL,", " {");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>L<z>", " \\lambda ").Replace("<Z>TRI<z>", " \\Delta ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>alpha<z>", " \\alpha ").Replace("<Z>mu<z>", " \\mu ").Replace("<Z>sigma<z>", " \\sigma ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>E<z>", " \\in ").Replace("<Z>R<z>", " \\mathbb{R} ");
	                    		getCurrentWord = getCurrentWord.Replace("<Z>EPS<z>", " \\epsilon ").Replace("<Z>APPR<z>", " \\approx ");
	                    		getCurrentWord = getCurrentWord.Replace("<z>", "} ");
	                    	}
	                    	// Function names become LaTeX operators. Inverse functions come out as
	                    	// "arc \sin (", and the "arc \" rule joins them, so "arcsin(x)"
	                    	// becomes " \arcsin (x)". arcsec, arccsc and arccot are then written
	                    	// with \operatorname because LaTeX has no command for them.
	                    	getCurrentWord = getCurrentWord.Replace("log(", " \\log (").Replace("ln(", " \\ln (");
	                    	getCurrentWord = getCurrentWord.Replace("sin(", " \\sin (").Replace("cos(", " \\cos (").Replace("tan(", " \\tan (");
	                    	getCurrentWord = getCurrentWord.Replace("sin^", " \\sin ^").Replace("cos^", " \\cos ^").Replace("tan^", " \\tan ^");
	                    	getCurrentWord = getCurrentWord.Replace("csch(", " \\operatorname{ csch} (").Replace("sech(", " \\operatorname{ sech} (").Replace("coth(", " \\operatorname{ coth} (");
	                    	getCurrentWord = getCurrentWord.Replace("csc(", " \\csc (").Replace("sec(", " \\sec (").Replace("cot(", " \\cot (");
	                    	getCurrentWord = getCurrentWord.Replace("csc^", " \\csc ^").Replace("sec^", " \\sec ^").Replace("cot^", " \\cot ^");
	                    	getCurrentWord = getCurrentWord.Replace("arc \\", " \\arc");
	                    	getCurrentWord = getCurrentWord.Replace("\\arcsec", "\\operatorname{ arcsec}");
	                    	getCurrentWord = getCurrentWord.Replace("\\arccsc", "\\operatorname{ arccsc}");
	                    	getCurrentWord = getCurrentWord.Replace("\\arccot", "\\operatorname{ arccot}");
	                    	// "<->" is matched before "->" and "=>". A bare "<" or ">" is spaced
	                    	// last, so it cannot break the longer operators; all tags have been
	                    	// converted by this point.
	                    	getCurrentWord = getCurrentWord.Replace(">=", " \\geq ").Replace("<=", " \\leq ");
	                    	getCurrentWord = getCurrentWord.Replace("y intercept", "y-intercept");
	                    	getCurrentWord = getCurrentWord.Replace("<->", " \\leftrightarrow ");
	                    	getCurrentWord = getCurrentWord.Replace("=>", " \\rightarrow ");
	                    	getCurrentWord = getCurrentWord.Replace("->", " \\rightarrow ");
	                    	getCurrentWord = getCurrentWord.Replace("<", " < ");
	                    	getCurrentWord = getCurrentWord.Replace(">", " > ");
	                    	
	                		// Each converted word becomes its own inline math span.
	                		AddToStr += "$" + getCurrentWord + "$";
                    	}
                    } else {
                        isOpenTag = true;
                    }
                } else {
                	
                	string getCurrentWord = str[i];
                	
					AddToStr += " " + getCurrentWord + " ";
                }
            }
            // Marker words become markup: BREAK becomes a line break, and the DIVFORINFO pair
            // becomes an opening and closing DetailStep div.
            AddToStr = AddToStr.Replace("BREAK", " <br/> ");
            AddToStr = AddToStr.Replace(" DIVFORINFO ", "<div class='DetailStep'>");
            AddToStr = AddToStr.Replace(" CLOSINGDIVFORINFO ", "</div>");
		}
		
		/// <summary>
		/// Repeatedly takes the last occurrence of LoopUntilStr, finds its matching CloseTag,
		/// rewrites that span by OpenTag type and splices it back, until LoopUntilStr is gone.
		/// Working from the last occurrence means nested and later structures are converted first.
		/// Each branch must remove LoopUntilStr from its span, or the outer loop never ends.
		/// </summary>
		private string TagWithinString(string getStr, string OpenTag, string CloseTag, string LoopUntilStr) {
			string returnStr = null;
			string origStr = getStr;
			while (origStr.Contains(LoopUntilStr)) {
				returnStr = "";
				
				int i = 0;
				int closeTagFPos = 0;
				int openPos = 0;
				int j = 0;
				
				// Finds the last occurrence. After the first search, each search starts one
				// LoopUntilStr length past the previous hit. For "<E>a<e>+<E>b<e>" with "<E>", it
				// hits 0, then 8, then -1, so openPos is 8.
				while (i != -1) {
					i = origStr.IndexOf(LoopUntilStr, i + j);
					if (i != -1) openPos = i;
					j = LoopUntilStr.Length;
				}
				i = openPos;

				// Scans for the close tag while counting nested open tags, stopping at Length-3
				// because every tag is three characters. For "<Z>SET,1,<Z>I<z><z>", the inner <Z>
				// at 9 raises miss, the <z> at 13 lowers it, and the <z> at 16 closes the span.
				int miss = 0;
				for (j = i + OpenTag.Length; j <= origStr.Length - 3; j++) {
					if (origStr.Substring(j, OpenTag.Length) == OpenTag) {
						miss += 1;
					} else if (origStr.Substring(j, CloseTag.Length) == CloseTag) {
						if (miss == 0) {
							closeTagFPos = j;
							break;
						} else {
							miss -= 1;
						}
					}
				}
				
				returnStr += origStr.Substring(0, i);
				// When no close tag was found after the open position, the original text is
				// returned unchanged.
				if (closeTagFPos < i) return getStr;
				string getSubStr = origStr.Substring(i, closeTagFPos - i + CloseTag.Length);
				
				// Matrix body: the close tag is dropped, then "<M>D," or "<M>" and an optional
				// single-digit tag. Commas become column separators and colons become row breaks,
				// with an empty cell shown as a red "?". Example: "<M>1,2:3,4<m>" becomes
				// "\begin{bmatrix} 1 & 2 \\ 3 & 4\end{bmatrix}".
				if (OpenTag == "<M>") {
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	if (getSubStr.StartsWith("<M>D")) {
		        		getSubStr = getSubStr.Remove(0, 5);
		        		getSubStr = getSubStr.Replace(",:", ",<C>?<c>:").Replace(":,", ":<C>?<c>,").Replace(",", " & ").Replace(":", " \\\\ ");
		        		getSubStr = " \\begin{vmatrix} " + getSubStr + "\\end{vmatrix} ";
		        	} else {
		        		getSubStr = getSubStr.Remove(0, 3);
				        if (getSubStr[0].ToString() == "<" & Char.IsNumber(getSubStr[1]) & getSubStr[2].ToString() == ">") getSubStr = getSubStr.Remove(0, 3);
		        		getSubStr = getSubStr.Replace(",:", ",<C>?<c>:").Replace(":,", ":<C>?<c>,").Replace(",", " & ").Replace(":", " \\\\ ");
		        		getSubStr = " \\begin{bmatrix} " + getSubStr + "\\end{bmatrix} ";
		        	}
		        } else if (OpenTag == "<V>") {
		        	// "<V>sci,3,5<v>" has "<V>sci," and "<v>" removed, leaving "3,5", which
		        	// becomes "3 \times 10^{5}".
		        	if (getSubStr.StartsWith("<V>sci")) {
		        		getSubStr = getSubStr.Remove(0, 7);
		        		getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        		getSubStr = getSubStr.Replace(",", " \\times 10^{") + "}";
		        	}
		        } else if (OpenTag == "<L>") {
		        	// "<L>x:0,f<l>" becomes "\displaystyle\lim_{x \to 0} f". Without a comma, the
		        	// subscript is empty and the colon becomes \to in the body.
		        	getSubStr = getSubStr.Remove(0, 3);
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	if (!getSubStr.Contains(","))
		        		getSubStr = " \\displaystyle\\lim_{" + "" + "}" + getSubStr.Replace(":", " \\to ");
		        	else
		        		getSubStr = " \\displaystyle\\lim_{" + getSubStr.Replace(":", " \\to ").Replace(",", "} ");
		        } else if (OpenTag == "<W>") {
		        	getSubStr = getSubStr.Remove(0, 3);
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	getSubStr = getSubStr.Replace(",:", ",<C>?<c>:").Replace(":,", ":<C>?<c>,").Replace(",", " & ").Replace(":", " \\\\ ");
		        	getSubStr = " \\begin{cases} " + getSubStr + "\\end{cases} ";
		        } else if (OpenTag == "<A>") {
		        	// Comma parts are the tag name, lower bound, upper bound and body.
		        	// "<A>sum,n=1,10,n<a>" becomes "\displaystyle\sum_{n=1}^{10} n". With fewer
		        	// parts the body, then the upper bound, are left empty.
		        	if (getSubStr.StartsWith("<A>sum")) {
		        		getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        		string[] splitIt = null;
		        		splitIt = getSubStr.Split(Convert.ToChar(","));
		        		if (splitIt.Length >= 4) {
		        			getSubStr = " \\displaystyle\\sum_{" + splitIt[1] + "}^{" + splitIt[2] + "} " + splitIt[3];
		        		} else if (splitIt.Length == 3) {
		        			getSubStr = " \\displaystyle\\sum_{" + splitIt[1] + "}^{" + splitIt[2] + "} ";
		        		} else if (splitIt.Length == 2) {
		        			getSubStr = " \\displaystyle\\sum_{" + splitIt[1] + "}^{ } ";
		        		}
		        	} else  if (getSubStr.StartsWith("<A>integral")) {
		        		// "<A>integral,0,1,x^2,t<a>" gives bounds 0 and 1 and "x^2\ dt". Four
		        		// parts use dx, and three parts give empty bounds with the body and
		        		// variable from parts 1 and 2.
		        		getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        		string[] splitIt = null;
		        		splitIt = getSubStr.Split(Convert.ToChar(","));
		        		if (splitIt.Length >= 5) {
		        			getSubStr = " \\displaystyle\\int_{" + splitIt[1] + "}^{" + splitIt[2] + "} " + splitIt[3] + "\\ d" + splitIt[4];
		        		} else if (splitIt.Length == 4) {
		        			getSubStr = " \\displaystyle\\int_{" + splitIt[1] + "}^{" + splitIt[2] + "} " + splitIt[3] + "\\ dx";
		        		} else if (splitIt.Length == 3) {
		        			getSubStr = " \\displaystyle\\int_{" + "" + "}^{" + "" + "} " + splitIt[1] + "\\ d" + splitIt[2];
		        		}
		        	}
		        } else if (OpenTag == "<Z>") {
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	// SET drops "<Z>SET," (7 characters) and wraps the rest in braces; ISET drops
		        	// 8 characters and adds angle brackets outside the braces.
		        	if (getSubStr.StartsWith("<Z>SET")) {
		        		getSubStr = getSubStr.Remove(0, 7);
		        		getSubStr = " \\left \\{" + getSubStr + " \\right \\} ";
		        	} else  if (getSubStr.StartsWith("<Z>ISET")) {
		        		getSubStr = getSubStr.Remove(0, 8);
		        		getSubStr = " < \\left \\{" + getSubStr + " \\right \\} > ";
		        	} else  if (getSubStr.StartsWith("<Z>table")) {
		        		// The part before ":" holds the first column and the part after holds the
		        		// second; pairs are taken up to the shorter list. "x,1:y,2" becomes "x & y
		        		// \\ \hline 1 & 2", so the first pair is the header row.
		        		getSubStr = getSubStr.Remove(0, 9);
		        		string[] splitIt = null;
		        		string[] getCols = null;
		        		string[] getRows = null;
		        		splitIt = getSubStr.Split(Convert.ToChar(":"));
		        		getCols = splitIt[0].Split(Convert.ToChar(","));
		        		if (splitIt.Length > 1) {
		        			getRows = splitIt[1].Split(Convert.ToChar(","));
		        		} else {
		        			getRows = "".Split(Convert.ToChar(","));
		        		}
		        		string newTable = "";
		        		for (int i2 = 0; i2 <= Math.Min(getCols.Length, getRows.Length) - 1; i2++) {
		        			newTable += getCols[i2] + " & " + getRows[i2];
		        			if (i2 < getCols.Length - 1) newTable += " \\\\ ";
		        			if (i2 == 0 && Math.Min(getCols.Length, getRows.Length) - 1 > 0) newTable += "\\hline ";
		        		}
		        		getSubStr = " \\begin{array}{c|c} " + newTable + " \\end{array} ";
		        	}
		        } else if (OpenTag == "<J>") {
		        	getSubStr = getSubStr.Remove(0, 3);
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	// Removes the comma between a parenthesized group and a following fraction
		        	// that the J tag carried.
		        	getSubStr = getSubStr.Replace(", \\dfrac", " \\dfrac");
		        } else if (OpenTag == "<O>") {
		        	getSubStr = getSubStr.Remove(0, 3);
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	// Composition mode drops "fogmode," and turns every lowercase o into \circ.
		        	// Otherwise "f,x" becomes "f(x)".
		        	if (getSubStr.Contains("fogmode"))
		        		getSubStr = getSubStr.Replace("fogmode,", "").Replace("o", " \\circ ");
		        	else
		        		getSubStr = getSubStr.Replace(",", "(") + ")";
		        } else if (OpenTag == "<B>") {
		        	// B-tagged spans are dropped from the LaTeX output entirely.
		        	getSubStr = "";
		        } else if (OpenTag == "<E>") {
		        	// "<E><F>1/2<f><e>" becomes "^{ \frac{1}{2} }". Every "/" inside the exponent
		        	// becomes a fraction split.
		        	getSubStr = getSubStr.Remove(0, 3);
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	getSubStr = "^{" + getSubStr + "}";
		        	if (getSubStr.Contains("<F>")) {
		        		getSubStr = getSubStr.Replace("<F>", " \\frac{").Replace("<f>", "} ").Replace("/", "}{");
		        	}
		        } else if (OpenTag == "<F>") {
		        	// Spaces become LaTeX spaces, and "/" splits levels. "a/b" gives one \dfrac,
		        	// and "a/b/c" gives \dfrac{\dfrac{a}{b}}{c}, nesting up to six parts. Other
		        	// part counts leave the stripped text as it is.
		        	getSubStr = getSubStr.Remove(0, 3);
		        	getSubStr = getSubStr.Remove(getSubStr.Length - 3);
		        	getSubStr = getSubStr.Replace(" ", " \\ ");
		        	string[] splitIt = null;
		        	splitIt = getSubStr.Split(Convert.ToChar("/"));
		        	if (splitIt.Length == 2) {
		        		getSubStr = " \\dfrac{" + splitIt[0] + "}{" + splitIt[1] + "} ";
		        	} else if (splitIt.Length == 3) {
		        		getSubStr = " \\dfrac{ \\dfrac{" + splitIt[0] + "}{" + splitIt[1] + "} }{ " + splitIt[2] + "} ";
		        	} else if (splitIt.Length == 4) {
		        		getSubStr = " \\dfrac{ \\dfrac{" + splitIt[0] + "}{" + splitIt[1] + "} }{ \\dfrac{" + splitIt[2] + "}{" + splitIt[3] + "} } ";
		        	} else if (splitIt.Length == 5) {
		        		getSubStr = " \\dfrac{ \\dfrac{ \\dfrac{" + splitIt[0] + "}{" + splitIt[1] + "} }{ \\dfrac{" + splitIt[2] + "}{" + splitIt[3] + "} } }{ " + splitIt[4] + "} ";
		        	} else if (splitIt.Length == 6) {
		        		getSubStr = " \\dfrac{ \\dfrac{ \\dfrac{" + splitIt[0] + "}{" + splitIt[1] + "} }{ \\dfrac{" + splitIt[2] + "}{" + splitIt[3] + "} } }{ \\dfrac{" + splitIt[4] + "}{" + splitIt[5] + "} } ";
		        	}
		        }
				returnStr += getSubStr;
				
				// Appends everything after the close tag; the rebuilt string becomes the input of
				// the next loop pass.
				returnStr += origStr.Substring(closeTagFPos + CloseTag.Length, origStr.Length - closeTagFPos - CloseTag.Length);
				
				origStr = returnStr;
			}
			
			return origStr;
		}
		
		/// <summary>
		/// Returns false when a word can be shown as plain text. This covers an empty word, a
		/// number with a trailing period such as "3.", and a word that after trimming is only
		/// letters, whitespace and apostrophes. Trimming removes up to two trailing punctuation
		/// marks, one leading quote or parenthesis, and hyphens when more than 5 characters remain.
		/// So "value," and "well-known" are plain, while "x-y" and "x^2" are math.
		/// </summary>
		private bool ContainsSpecialCharsTex(string getStr) {
			if (String.IsNullOrEmpty(getStr))
				return false;
            if (getStr.EndsWith(".")) {
                getStr = getStr.Remove(getStr.Length - 1);
                if (clsFprint.FIsNumeric(getStr))
                    return false;
            }
            for (int i = 1; i <= 2; i++) {
                if (getStr.EndsWith(".") | getStr.EndsWith(",") | getStr.EndsWith(";") | getStr.EndsWith(":") | getStr.EndsWith("'") | getStr.EndsWith(")"))
                    getStr = getStr.Remove(getStr.Length - 1);
            }
            if (getStr.StartsWith("'") | getStr.StartsWith("("))
                getStr = getStr.Remove(0, 1);
            if (getStr.Length > 5)
                getStr = getStr.Replace("-", "");
            Regex r = new Regex("^[a-zA-Z\\s']+$");
            if (r.IsMatch(getStr))
                return false;
            return true;
		}
		
		/// <summary>
		/// Non-LaTeX rendering: colour-tagged plain words become font-class spans, math words
		/// become images, and other words are HTML-escaped text, all appended to AddToStr.
		/// </summary>
		public void ImageOrText(string getStr, ref string AddToStr, bool isInput, bool IS_SYVILIN, bool LATEX_MODE)
		{
			if (LATEX_MODE) {
				LatexOutput(getStr, ref AddToStr, isInput, IS_SYVILIN);
				return;
			}
			if (String.IsNullOrEmpty(getStr))
                return;
            
            // Function-notation tags for f and g become literal "f(x)" and "g(x)" before
            // splitting.
            getStr = getStr.Replace("<O>f,x<o>", "f(x)").Replace("<O>g,x<o>", "g(x)");
            if (getStr.IndexOf("<Q>") == -1) {
				getStr = getStr.Replace("<N>", " BREAK ").Replace("<n>", "");
			}
			string[] str = null;
            bool isOpenTag = false;
            str = getStr.Split(Convert.ToChar(" "));
            
            for (int i = 0; i <= str.Length - 1; i++) {
                if (isOpenTag) {
                    isOpenTag = false;
                    str[i] = str[i - 1] + " " + str[i];
                }
                int color = 0;
                string getCurrentWord = str[i];
                getCurrentWord = getCurrentWord.Replace("<C><I>-16572022<i>", "").Replace("<C><I>-8355712<i>", "").Replace("<C><I>-10746876<i>", "").Replace("<c>", "").Replace("<C>", "");
                // Because | binds tighter than &&, this reads (no "<" or no ">") and no special
                // characters and no open tag and the word had colour tags stripped. The colour
                // number in the raw word then picks the class; a bare <C> gives 2, which keeps red
                // spans inside the word.
                if (getCurrentWord.IndexOf("<") == -1 | getCurrentWord.IndexOf(">") == -1 && ContainsSpecialChars(getCurrentWord) == false && HasOpenTag(str[i]) == false && getCurrentWord != str[i])
                    if (str[i].IndexOf("<I>-16572022<i>") > -1)
                        color = 1;
                    else if (str[i].IndexOf("<I>-8355712<i>") > -1)
                        color = 3;
                    else if (str[i].IndexOf("<I>-10746876<i>") > -1)
                        color = 4;
                    else
                        color = 2;
                if (color == 1) {
                    AddToStr += " <font class='explanationText'>" + EscapeAngleBrackets(getCurrentWord) + "</font> ";
                } else if (color == 2) {
                    AddToStr += " " + EscapeAngleBrackets(str[i]).Replace("&lt;C&gt;", "<font class='redInputText'>").Replace("&lt;c&gt;", "</font>") + " ";
                } else if (color == 3) {
                    AddToStr += " <font class='greyInputText'>" + EscapeAngleBrackets(getCurrentWord) + "</font> ";
                }  else if (color == 4) {
                    AddToStr += " <font class='darkredInputText'>" + EscapeAngleBrackets(getCurrentWord) + "</font> ";
                } else {
                    // & binds tighter than |, so a word goes here when it has both angle brackets
                    // or any special character.
                    if (str[i].IndexOf("<") > -1 & str[i].IndexOf(">") > -1 | ContainsSpecialChars(str[i])) {
                        bool isProblem = true;
                        // Words whose only specials are "*" and "{" stay text: "3*4" becomes "3
                        // &middot; 4" and "{" becomes a division sign.
                        if (str[i].IndexOf("<") == -1 | str[i].IndexOf(">") == -1)
                        {
                            string temp = str[i].Replace("*", "").Replace("{","");
                            if (!ContainsSpecialChars(temp)) {
                                AddToStr += " " + str[i].Replace("*", " &middot; ").Replace("{","&divide;") + " ";
                                isProblem = false;
                            }
                        }
                        if (isProblem) {
	                        if (HasOpenTag(str[i]) == false) {
	                            Syvilin.clsFprint Input = new Syvilin.clsFprint();
	                            Input.AllowedBegin = "";
	                            Input.AllowedKeyString = "1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ()[]./*+-^~,`|{<>=?:&_%!;°";
	                            Input.AllowedPhrases = "";
	                            Input.Explanation = "";
	                            Input.Font = new MWFont("Microsoft Sans Serif", 12);
	                            Input.X = 0;
	                            // Draws on the shared one-pixel surface only to get the width; the
	                            // height comes from returnVertical with a fixed adjustment.
	                            Input.fPrint(str[i], InputGraphic, true);
	                            int getWidth = Convert.ToInt32(Input.MaxX) + 6;
	                            int getHeight = Convert.ToInt32(Input.returnVertical(str[i], Input.Font)) - 34;
	                            // IS_SYVILIN points the image at a page that receives the encoded
	                            // text, width and height separated by "?p="; otherwise MathImage
	                            // renders it and the bytes are inlined as base64.
	                            if (IS_SYVILIN) {
	                            	AddToStr += "<img src='math_image.aspx?p=" + FPRINTtoURL(str[i]) + "?p=" + getWidth + "?p=" + getHeight + "' width='" + getWidth + "' height='" + getHeight + "' border='0' style='vertical-align:middle' />";
	                            } else {
	                            	AddToStr += "<img src='data:image/gif;base64, " + Convert.ToBase64String(MathImage(FPRINTtoURL(str[i]), getWidth, getHeight)) + "' width='" + getWidth + "' height='" + getHeight + "' border='0' style='vertical-align:middle' />";
	                            }
	                        } else {
	                        	isOpenTag = true;
	                        }
	                    }
                    } else {
                        // Any other word is written as escaped text with a space on each side.
                        string strPrint = str[i].Replace("<", "&lt;").Replace(">", "&gt;");
                        AddToStr += " " + strPrint + " ";
                    }
                }
            }
            AddToStr = AddToStr.Replace("BREAK", "<br>");
        }
        
        /// <summary>
        /// Only angle brackets are replaced; other characters pass through unchanged.
        /// </summary>
        private string EscapeAngleBrackets(string getStr) {
            return getStr.Replace("<", "&lt;").Replace(">", "&gt;");
        }
        
        /// <summary>
        /// Decodes the URL form, paints a white background, then draws a blank before the real
        /// text. Y and saveBottomY are both moved up by 20 between the two fPrint calls. The saved
        /// bytes are returned after the bitmap and graphics are disposed.
        /// </summary>
        private byte[] MathImage(string getInput, int getWidth, int getHeight) {
            byte[] byteImage = null;
            getInput = URLtoFPRINT(getInput);
            MWBitmap graphicsImage = new MWBitmap(getWidth, getHeight);
            MWGraphics myGraphics = new MWGraphics(graphicsImage);
            myGraphics.FillRectangle(new MWSolidBrush(MWColor.White), 0, 0, getWidth, getHeight);
            Syvilin.clsFprint Input = new Syvilin.clsFprint();
            Input.X = 1;
            Input.Y = 15;
            Input.Font = new MWFont("Microsoft Sans Serif", 12);
            Input.fPrint(" ", myGraphics, true);
            Input.Y -= 20;
            Input.saveBottomY -= 20;
            Input.fPrint(getInput, myGraphics, true);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            graphicsImage.Save(ref ms);
            byteImage = ms.ToArray();
            graphicsImage.Dispose();
            myGraphics.Dispose();
            return byteImage;
        }
        
        /// <summary>
        /// For each glossary term, longest first, that appears in the sentence ignoring case,
        /// occurrences are wrapped in link markup for the current mode. Each replacement is kept
        /// only if the result's angle brackets stay balanced. That undoes a shorter term matched
        /// inside markup already added for a longer one. Returns the sentence unchanged when no
        /// glossary is loaded.
        /// </summary>
        public string FindGlossaryTerms(string getSentence, bool IS_SYVILIN, bool LATEX_MODE)
        {
            string str = getSentence;
            if (gGlossaryText != null)
            {
                str = str.Replace("  ", " ");
                bool frequencyExists = false;
                for (int i = 0; i <= gGlossaryTextOrdered.Count - 1; i++)
                {
                	string getGlossaryItem = gGlossaryTextOrdered[i].ToString();
                    if (str.ToUpper().Contains(getGlossaryItem.ToUpper()))
                    {
                    	string beginStr = "";
                    	string endStr = "";
                    	int glossaryCount;
                        if (IS_SYVILIN) {
                        	// Finds the term's line by stepping through even indexes. That index
                        	// goes into the span attribute, and the line after it supplies the
                        	// tooltip definition.
                        	glossaryCount = -1;
                        	int j = 0;
                            while (j <= gGlossaryText.Length - 1) {
                            	if (gGlossaryText[j] == getGlossaryItem)
                            		break;
                            	j += 2;
                            }
                            glossaryCount = j;
                            
                            if (isNewSyvilin) {
                            	// Hides a capitalized "Frequency" as "F&requency" while the
                            	// frequency term is processed, so the capitalized-form
                            	// replacements cannot wrap it; it is restored after the loop.
                            	if (getGlossaryItem == cFrequency & str.IndexOf("Frequency") > -1) {
                            		frequencyExists = true;
                            		str = str.Replace("Frequency", "F&requency");
                            	}
                            	beginStr = "<span class='GlossaryTerm' index='" + glossaryCount + "'>";
                            	endStr = "</span>";
                            } else {
                            	beginStr = "<a class='tooltip' href='#' style='text-decoration: none;'>";
                            	endStr = "<span class='custom info'><img class='imageIcon' src='images/new_glossary.gif' alt='Glossary' height='32' width='32' /><font class='toolTitle'>" + getGlossaryItem + "</font>" + HoverGlossaryFprint(gGlossaryText[glossaryCount + 1], IS_SYVILIN, LATEX_MODE) + "</span></a>";	
                            }
                        } else {
                        	beginStr = "<a href='javascript:window.external.DisplayGlossaryTerm(&quot;" + getGlossaryItem + "&quot;);'>";
                        	endStr = "</a>";
                        }
                        string SaveFullStr = str;
                        
                        // Replacements are case-sensitive even though the test above ignores case.
                        // A term is matched between spaces, before punctuation, with a plural s,
                        // or in parentheses, and the punctuation stays outside the link. Example:
                        // " slope," becomes " " + link("slope") + ",".
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + " ", " " + beginStr + getGlossaryItem + endStr + " ");
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + ".", " " + beginStr + getGlossaryItem + endStr + ".");
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + ",", " " + beginStr + getGlossaryItem + endStr + ",");
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + ";", " " + beginStr + getGlossaryItem + endStr + ";");
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + ":", " " + beginStr + getGlossaryItem + endStr + ":");
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + ")", " " + beginStr + getGlossaryItem + endStr + ")");
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + "s", " " + beginStr + getGlossaryItem + "s" + endStr);
                        DoReplace(ref str, ref SaveFullStr, " " + getGlossaryItem + "s.", " " + beginStr + getGlossaryItem + "s" + endStr + ".");
                        DoReplace(ref str, ref SaveFullStr, "(" + getGlossaryItem + ")", "(" + beginStr + getGlossaryItem + endStr + ")");
                        
                        // Repeats the space and plural forms with the first letter capitalized,
                        // for terms starting a sentence.
                        string newStr = getGlossaryItem.Substring(0, 1).ToUpper() + getGlossaryItem.Substring(1, getGlossaryItem.Length - 1);
                        DoReplace(ref str, ref SaveFullStr, " " + newStr + " ", " " + beginStr + newStr + endStr + " ");
                        DoReplace(ref str, ref SaveFullStr, " " + newStr + "s", " " + beginStr + newStr + "s" + endStr);
                    }
                }
                if (frequencyExists)
                	str = str.Replace("F&requency", "Frequency");
            }
            
            return str;
        }
        
        /// <summary>
        /// SaveStr holds the last accepted text. A replacement that changed nothing leaves both
        /// strings as they were. One that unbalances the brackets is reverted to SaveStr, and one
        /// that keeps them balanced becomes the new SaveStr.
        /// </summary>
        private void DoReplace(ref string NewStr, ref string SaveStr, string begStr, string endStr)
        {
        	string str = NewStr;
            NewStr = NewStr.Replace(begStr, endStr);
            if (str != NewStr) {
                if (!BalancedTags(NewStr)) {
                    NewStr = SaveStr;
                    return;
                }
                SaveStr = NewStr;
            }

        }
        
        /// <summary>
        /// Tracks bracket depth and stops as soon as it leaves 0 or 1; the text is balanced only if
        /// the depth ends at 0. "&lt;a&gt;x&lt;/a&gt;" passes, while "&lt;a &lt;b&gt;&gt;" reaches
        /// depth 2 and "&gt;" alone reaches -1, and both fail.
        /// </summary>
        private bool BalancedTags(string getStr)
        {
        	int myCount = 0;
            for (int i = 0; i <= getStr.Length - 1; i++) {
                char charAt = getStr[i];
                if (charAt.ToString() == "<") {
                    myCount += 1;
                } else if (getStr[i].ToString() == ">") {
                    myCount -= 1;
                }
                if (myCount != 0 & myCount != 1)
                    break;
            }
            if (myCount == 0)
                return true;
            return false;
        }
        
        /// <summary>
        /// Links a single word to its glossary entry. Unless the word is "E", a word found in the
        /// stop list is returned unchanged. That test is a substring search of the comma list, so
        /// an empty word also returns unchanged.
        /// </summary>
        private string AddHyperLink(string AddToString, bool IS_SYVILIN, bool LATEX_MODE)
		{
            string strNoLink;
            if (AddToString.ToUpper() != "E") {
                strNoLink = "THIS,THEN,THAN,THAT,TO,MANY,ARE,ALL,OF,BY,WITHOUT,INTO,AROUND,WHEN,WHAT,WHICH,WHERE,BUT,FOR,FROM,DOES,CANNOT,SINCE,REORDER,EACH,GET,REMOVE,BOTH,LEFT-HAND,RIGHT-HAND,INSIDE,ALPHABETICALLY,SIDE,SWITCH,STARTING,HIGHEST,CONTAINING,SIMPLIFYING,ADDING,SUBTRACTING,SOLVE,CANCELING,NEXT,FIRST,PULL,CASE,FIND,USING";
                if (strNoLink.IndexOf(AddToString.Trim().ToUpper()) > -1)
                    return AddToString;
            }
            if (gGlossaryText == null)
                return AddToString;
            
            string remStartStr = "";
			// A leading quote or parenthesis is set aside and put back outside the link at the
			// end.
			if (AddToString.StartsWith("'") | AddToString.StartsWith("(")) {
				remStartStr = AddToString.Substring(0, 1);
				AddToString = AddToString.Remove(0, 1);
			}

            if (AddToString.Length > 0) {
                // Walks term lines in order and stops once the word sorts before the current term.
                // The term lines must therefore be in ascending order by uppercased comparison, or
                // later terms are never reached.
                for (int i = 0; i <= gGlossaryText.Length - 1; i += 2) {
                    if (AddToString.ToUpper().Trim().CompareTo(gGlossaryText[i].ToUpper().Trim()) < 0)
                        break;
                    if (AddToString.ToUpper().StartsWith(gGlossaryText[i].ToUpper().Trim())) {
                        // An exact-length prefix match links the whole word; new mode writes a
                        // span with the term's even index.
                        if (AddToString.Length == gGlossaryText[i].Trim().Length) {
                            if (IS_SYVILIN) {
                            	if (isNewSyvilin) {
                            		AddToString = "<span class='GlossaryTerm' index='" + i + "'>" + AddToString + "</span>";
                            		break;		
                            	}
                                AddToString = "<a class='tooltip' href='#' style='text-decoration: none;'>" + AddToString + "<span class='custom info'><img class='imageIcon' src='images/new_glossary.gif' alt='Glossary' height='32' width='32' /><font class='toolTitle'>" + gGlossaryText[i] + "</font>" + HoverGlossaryFprint(gGlossaryText[i + 1], IS_SYVILIN, LATEX_MODE) + "</span></a>";
                                break;
                            } else {
                                AddToString = "<a href='javascript:window.external.DisplayGlossaryTerm(&quot;" + gGlossaryText[i] + "&quot;);'>" + AddToString + "</a>";
                                break;
                            }
                        } else if ((AddToString.Length - gGlossaryText[i].Trim().Length <= 2) & (AddToString.EndsWith(",") | AddToString.EndsWith(".") | AddToString.EndsWith(";") | AddToString.EndsWith(":") | AddToString.EndsWith(")")) | (AddToString.Length - gGlossaryText[i].Trim().Length <= 1) & AddToString.ToUpper().EndsWith("S")) {
                        	if (IS_SYVILIN) {
                                string addText;
                                addText = AddToString.Substring(0, gGlossaryText[i].Trim().Length) + AddToString.Substring(gGlossaryText[i].Trim().Length, AddToString.Length - gGlossaryText[i].Trim().Length);
                                string addEnd = addText.Substring(addText.Length - 1);
                                // Moves trailing punctuation outside the link, plus one quote or
                                // parenthesis before it. "slope)." gives addText "slope" and
                                // addEnd ").".
                                if (addEnd == "," | addEnd == "." | addEnd == ";" | addEnd == ":" | addEnd == ")" | addEnd == "'") {
                                    addText = addText.Remove(addText.Length - 1);
                                    if (addText.EndsWith("'") | addText.EndsWith(")")) {
                                        addEnd = addText.Substring(addText.Length - 1) + addEnd;
                                        addText = addText.Remove(addText.Length - 1);
                                    }
                                } else {
                                    addEnd = "";
                                }
                                if (isNewSyvilin) {
                                	AddToString = "<span class='GlossaryTerm' index='" + i + "'>" + addText + "</span>" + addEnd;
                                	break;
                                }
                                AddToString = "<a class='tooltip' href='#' style='text-decoration: none;'>" + addText + "<span class='custom info'><img class='imageIcon' src='images/new_glossary.gif' alt='Glossary' height='32' width='32' /><font class='toolTitle'>" + gGlossaryText[i] + "</font>" + HoverGlossaryFprint(gGlossaryText[i + 1], IS_SYVILIN, LATEX_MODE) + "</span></a>" + addEnd;
                                break;
                            } else {
                                string addText = AddToString.Substring(0, gGlossaryText[i].Trim().Length) + AddToString.Substring(gGlossaryText[i].Trim().Length, AddToString.Length - gGlossaryText[i].Trim().Length);
                                AddToString = "<a href='javascript:window.external.DisplayGlossaryTerm(&quot;" + gGlossaryText[i] + "&quot;);'>" + addText + "</a>";
                                break;
                            }
                        }
                    }
                }
            }
            
            if (!String.IsNullOrEmpty(remStartStr))
				AddToString = remStartStr + AddToString;
            
            return AddToString;
        }
        
        /// <summary>
        /// Removes two colour markers from the definition, gives every &lt;C&gt; the colour from
        /// the ARGB value built here, and renders it through ImageOrText in the current mode.
        /// </summary>
        private string HoverGlossaryFprint(string getStr, bool IS_SYVILIN, bool LATEX_MODE)
        {
            getStr = getStr.Replace("<I>-16572022<i>", "");
            getStr = getStr.Replace("<I>-10746876<i>", "");
            getStr = getStr.Replace("<C>", "<C><I>" + MWColor.FromArgb(3, 33, 138).ToArgb().ToString() + "<i>");
            string returnStr = "";
            ImageOrText(getStr, ref returnStr, true, IS_SYVILIN, LATEX_MODE);
            return returnStr;
        }
        
        /// <summary>
        /// GlossaryIndex must be a term's even index, as written into the index attributes. The
        /// definition is on the next line; an index outside the array throws.
        /// </summary>
        public string GlossaryDefinition(int GlossaryIndex, bool IS_SYVILIN, bool LATEX_MODE, bool isInput = true)
        {
        	string finalStr = "";
            string ftStr = "";
            finalStr = "<span style='font-weight:bold;font-size:13;'>" + gGlossaryText[GlossaryIndex] + "</span><br/>";
            ftStr = gGlossaryText[GlossaryIndex + 1].Replace("<C>", "<C><I>" + MWColor.FromArgb(22, 56, 124).ToArgb().ToString() + "<i>");
            ImageOrText(ftStr, ref finalStr, isInput, IS_SYVILIN, LATEX_MODE);
            return "<span>" + finalStr + "</span>";
        }
        
        /// <summary>
        /// True when the word contains any operator or marker that needs math rendering in
        /// ImageOrText.
        /// </summary>
        private bool ContainsSpecialChars(string getStr)
        {
            if (getStr.IndexOf("*") > -1 | getStr.IndexOf("\\") > -1 | getStr.IndexOf(">=") > -1 | getStr.IndexOf("<=") > -1 | getStr.IndexOf("$") > -1 | getStr.IndexOf("`") > -1 | getStr.IndexOf("{") > -1 | getStr.IndexOf("@") > -1 | getStr.IndexOf("=>") > -1) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// For each letter A through Z, counts "&lt;X&gt;" openings and "&lt;x&gt;" closings at
        /// every position, and returns true as soon as any letter has more openings. "&lt;F&gt;a"
        /// is open; "&lt;F&gt;a&lt;f&gt;" is not. Letter codes start at 65, so i + 64 runs from A
        /// to Z.
        /// </summary>
        private bool HasOpenTag(string getStr) {
        	for (int i = 1; i <= 26; i++) {
            	int myOpen = 0;
                int myClose = 0;
                char charLetter;
                charLetter = Convert.ToChar(i + 64);
                string spLetter = "<" + charLetter + ">";
                if (getStr.Contains(spLetter)) {
                    for (int j = 0; j <= getStr.Length - 1; j++) {
                        if (getStr.IndexOf(spLetter, j) == j) {
                            myOpen += 1;
                        } else if (getStr.IndexOf("<" + char.ToLower(charLetter) + ">", j) == j) {
                            myClose += 1;
                        }
                    }
                }
                if (myOpen > myClose)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns a flat array of (display text, id) pairs followed by the array position of the
        /// selected pair's display text. With two subjects and a match on the second, the result is
        /// {A, 1, B, 2, "2"}. Empty input, input the menu marks with colour tags, and any exception
        /// all return {"", "0"}.
        /// </summary>
        public string[] PopulateSubjects(string getStr, string getURLtitle, string getExampleID, string getExampleText, ProductName ProductInfo, ref Collection<WordInfo> ProbBreakArray)
        {
        	try {
        		
        		// Without product info, the subject is read from the page title.
        		if (ProductInfo == null)
		        	ProductInfo = ResetProdID(getURLtitle);
		        string[] returnChoices = new string[1];
		        returnChoices[0] = "";
		        Solver.Input.ChapterMenu myChapterDropMenu = new Solver.Input.ChapterMenu(ProductInfo, false);
		        myChapterDropMenu.TimeOutLength = 5000;
				myChapterDropMenu.Breakdown = ProbBreakArray;
				// The problem reaches the menu as parsed MathML from SolverMathML, not as the raw
				// typed text.
				Solver.Solver2.Explanations.Explanation problem = Problem.MathMLtoExplanation(SolverMathML(getStr, ProductInfo));
				if (ProductInfo.isChemistry) {
					// Chemistry is found in the text as typed, which the chemistry methods read.
					myChapterDropMenu.UserProbExplanation = problem;
					myChapterDropMenu.ProbIn = Problem.ChemistryText(problem.ToSolverFormat());
				} else
					myChapterDropMenu.SetExplProbIn(problem);
                if (String.IsNullOrEmpty(myChapterDropMenu.ProbIn) | myChapterDropMenu.ProbIn.IndexOf("<C>") > -1)
                {
                    Array.Resize(ref returnChoices, 2);
                    returnChoices[1] = "0";
                    return returnChoices;
                }
                int i = 0;
                string selectedIndex = "0";
                string getExampleProbID = getExampleID;
                bool isSelected = false;
                foreach (Solver.Subject CurrObject in myChapterDropMenu.GetUserChoiceList())
                {
                    Array.Resize(ref returnChoices, i + 2);
                    returnChoices[i] = CurrObject.userScreen;
                    returnChoices[i+1] = CurrObject.id.ToString();
                    // Matches the example's id or text against either entry of each pair; only the
                    // first match is selected, and the default is the first pair.
                    if ((getExampleProbID == returnChoices[i] | getExampleProbID == returnChoices[i+1] | getExampleText == returnChoices[i] | getExampleText == returnChoices[i+1]) & !isSelected) {
                        selectedIndex = i.ToString();
                        isSelected = true;
                    }
                    i += 2;
                }
                Array.Resize(ref returnChoices, i + 1);
                returnChoices[i] = selectedIndex;
                return returnChoices;
        	} catch (Exception ex) {
        		string[] getError = {"", "0"};
        		return getError;
        	}
        }
        
        /// <summary>
        /// The typed problem as the MathML the Solver reads (what the editor hands ZalleTo): FixInput
        /// writes it in the display tags; the Solver's replaceExpTags turns the exponent tags into its
        /// text, where a fraction is "a/b" and a root "~x~" ("~;n;x~" of index n); the Solver's reader
        /// of its text makes the node, which writes the MathML. Text it can't read gives no MathML,
        /// which the Solver reports.
        /// </summary>
        public string SolverMathML(string getStr, ProductName ProductInfo)
        {
            Collection<WordInfo> ProbBreakArray = new Collection<WordInfo>();
            string DefaultQueryAsEntered = "";
            // Runs FixInput with the final check on and parentheses kept. Graph restrictions apply
            // only to graphing products, and the explanations are discarded.
            string tags = FixInput(getStr, true, false, ref DefaultQueryAsEntered, ProductInfo.isGraphing, false, ProductInfo, ref ProbBreakArray);
            if (ProbBreakArray.Any(word => !word.isProblem))
                // Words FixInput split out (a word problem, "add 3 and 5") stay text, as in the
                // editor's MathML, around each piece of math read alone.
                return "<div>" + string.Join(" ", ProbBreakArray.Select(word => word.isProblem ? SolverMathML(word.text, ProductInfo) : System.Security.SecurityElement.Escape(word.text))) + "</div>";
            try {
                // "<R><I>" is replaced before "<i>" and "<R>", so "<R><I>3<i>8<r>" becomes
                // "~;3;8~". Subscripts become the corner brackets 「 and 」, and the infinity and
                // theta symbol tags become their Solver forms.
                string text = Problem.replaceExpTags(tags, true).Replace("<F>", "").Replace("<f>", "").Replace("<R><I>", "~;").Replace("<i>", ";").Replace("<R>", "~").Replace("<r>", "~").Replace("<M>", "MATRIX").Replace("<m>", "ENDMATRIX").Replace("<L>", "LIMIT").Replace("<l>", "ENDLIMIT").Replace("<Z>I<z>", "INFINITY").Replace("<Z>T<z>", "θ").Replace("<S>", "「").Replace("<s>", "」");
                // A triangle <G>tri,...<g> (angles A, C, B and sides AC, CB, AB, as TriangleStr reads them)
                // is no math: the editor writes the class "tri" before the table of its angles and sides,
                // which MathMLParser reads into a ShapeLiteral.
                if (text.StartsWith("<G>tri,")) {
                    // Cuts "<G>tri," (7 characters) and the closing "<g>" (3 characters), then
                    // splits the six comma values. Fewer values throw, and the catch returns "".
                    string[] values = text.Substring(7, text.Length - 10).Split(',');
                    string[] names = {"A", "C", "B", "AC", "BC", "AB"};
                    string rows = "";
                    for (int i = 0; i < names.Length; i++)
                        rows += "<mtr><mtd><mi>" + names[i] + "</mi><mo>=</mo></mtd><mtd>" + Solver2.Parser.SolverParser.MakeNode(values[i]).ToMathML(System.Globalization.CultureInfo.InvariantCulture) + "</mtd></mtr>";
                    return "<div><span class=\"tri\"></span><math><mtable>" + rows + "</mtable></math></div>";
                }
                // Invariant culture keeps number formatting in the MathML independent of the
                // server's locale.
                return "<math>" + Solver2.Parser.SolverParser.MakeNode(text).ToMathML(System.Globalization.CultureInfo.InvariantCulture) + "</math>";
            } catch (Exception ex) {
                return "";
            }
        }

        /// <summary>
        /// Reads the subject from the text after the first ": " in the title, so "X: Calculus II"
        /// sets isCalculus. A title without ": " throws on index 1. An unmatched subject leaves the
        /// flags at their defaults.
        /// </summary>
        public ProductName ResetProdID(string getTitle) {
            ProductName myInfo = new ProductName();
            string[] splitCookie = getTitle.Split(new string[] { ": " }, StringSplitOptions.None);
            if (splitCookie[1].StartsWith("Basic Math")) {
            	SetProductName(ref myInfo, ref myInfo.isBasicMath);
            } else if (splitCookie[1].StartsWith("Pre-Algebra")) {
            	SetProductName(ref myInfo, ref myInfo.isPreAlgebra);
            } else if (splitCookie[1].StartsWith("Algebra")) {
            	SetProductName(ref myInfo, ref myInfo.isAlgebra);
            } else if (splitCookie[1].StartsWith("Trigonometry")) {
            	SetProductName(ref myInfo, ref myInfo.isTrigonometry);
            } else if (splitCookie[1].StartsWith("Precalculus")) {
            	SetProductName(ref myInfo, ref myInfo.isPreCalculus);
            } else if (splitCookie[1].StartsWith("Calculus")) {
            	SetProductName(ref myInfo, ref myInfo.isCalculus);
            } else if (splitCookie[1].StartsWith("Statistics")) {
            	SetProductName(ref myInfo, ref myInfo.isStatistics);
            } else if (splitCookie[1].StartsWith("Graphing")) {
                SetProductName(ref myInfo, ref myInfo.isGraphing);
            }
            return myInfo;
        }
	}
}
