/*
 * Renders a tagged markup string onto an MWGraphics surface by moving a pen position (X, Y) and
 * drawing text, lines and arcs for fractions, roots, exponents, subscripts, long division, colour,
 * underlines and pointer marks. fPrint stores the surface and calls startFprint, which resets the
 * context flags and either draws the string as plain text or spaces down to a new line and hands
 * the string to fControl. The helpers call fControl on their inner text, often twice: once with
 * printIt false to measure and once with printIt true to draw. They share mutable state (X, Y,
 * Font, whichBrush, topY, bottomY, SaveRootTopY, SaveRootBottomY, saveBottomY), and each one saves
 * and restores the parts it changes around its nested calls. Inverter sets the sign of many
 * vertical offsets, and the bounds merging in fLongDivide depends on it.
 */
using System;
using System.Collections;
using System.Timers;
using System.Collections.Generic;
using MWAliases;

namespace Syvilin
{
	public partial class clsFprint
	{
		/// <summary>
		/// Read by fExponent: when true, a lone "+" or "-" superscript is shrunk like other
		/// superscripts instead of being raised at full size.
		/// </summary>
		public bool isChemistry;
		public bool allowSpaces;
		/// <summary>
		/// Current horizontal pen position; every drawing helper advances it past what it drew.
		/// </summary>
		public float X;
		/// <summary>
		/// Reset to 0 at the start of each startFprint call.
		/// </summary>
		public float MaxX;
		/// <summary>
		/// Current vertical pen position; helpers that shift it for sub-parts restore it afterwards
		/// so the following text stays on the same baseline.
		/// </summary>
		public float Y;
		/// <summary>
		/// PencilX and PencilY are set by fPointer to the pen position where a pointer mark without
		/// "Q" appears.
		/// </summary>
		public float PencilX;
		public float PencilY;
		public MWColor ForeColor;
		public MWColor CTagColor;
		public MWFont Font;
		/// <summary>
		/// When false, startFprint draws the string verbatim and no tags are interpreted.
		/// </summary>
		public bool IsFormatted;
		public string AllowedKeyString;
		public string AllowedPhrases;
		public string AllowedBegin;
		/// <summary>
		/// currentX and currentY form the point that startFprint returns; the unformatted path,
		/// fGreatLessThan and fDotMultiply set them.
		/// </summary>
		private float currentY;
		private float currentX;
		/// <summary>
		/// Bottom bound recorded while a root or long-division body is measured; 0 means no bottom
		/// has been recorded yet, and the callers then fall back to bottomY.
		/// </summary>
		private float SaveRootBottomY;
		/// <summary>
		/// Bottom of the line printed last; spaceLine starts the next line from it, and startFprint
		/// skips auto spacing while it is 0.
		/// </summary>
		public float saveBottomY;
		/// <summary>
		/// Bottom edge reached by the latest stacked fraction part or long-division row.
		/// </summary>
		private float bottomY;
		private float SaveRootTopY;
		private float topY;
		/// <summary>
		/// Surface used for all drawing and measuring; set by fPrint or checkHorizontalFit before
		/// any helper runs.
		/// </summary>
		private MWGraphics gr;
		/// <summary>
		/// Brush for text and most lines; rebuilt from ForeColor on each startFprint and swapped
		/// temporarily by fColor.
		/// </summary>
		private MWSolidBrush whichBrush;
		/// <summary>
		/// Left margin, captured from X the first time it is 0; spaceLine returns X to it at every
		/// new line.
		/// </summary>
		private float startX;
		private int MatrixTab;
		public bool InMatrix;
		public bool InLimit;
		public bool InSummation;
		public bool InShape;
		public bool InBracket;
		public bool IsAndroid;
		public bool IsIOS;
		private int LowestY;

		private ArrayList AllObjects = new ArrayList();
		/// <summary>
		/// Width of the drawing area, used by checkHorizontalFit; both sizes default to 2000.
		/// </summary>
		public MWPoint ObjectDimensions = new MWPoint();
		/// <summary>
		/// Receives the pen position of each blank underline drawn by fUnderline while printing.
		/// </summary>
		public ArrayList ComboBoxLocation = new ArrayList();
		public string Explanation = "";
		public bool CheckLinks = true;

		public bool FixedWidth = false;
		public int FixedWidthSize = 20;

		private string AllTagStr = "FERCPNXUBSHOWDTYMZLAGJVQ";
		private string TagStr = "FRCEISMZLAGJW";

		public float FontOffset = 0.9f;
		/// <summary>
		/// +1 normally; multiplying vertical offsets by it lets a surface whose Y axis runs the
		/// other way set it to -1.
		/// </summary>
		public float Inverter = +1;
		public float ScaleFactor = 1;



		public clsFprint()
		{
			X = 0;
			Y = 0;

			ObjectDimensions.X = 2000;
			ObjectDimensions.Y = 2000;

			ForeColor = MWColor.Black;
			CTagColor = MWColor.Red;

			Font = new MWFont("GalmevexFont", 12);

			IsFormatted = true;

			if (IsIOS) {
				Font = new MWFont("MONOSPACE", 17);
				Inverter = -1;
			}

			if (IsAndroid) {
				Font = new MWFont ("Corporate Mono", 17);
				ScaleFactor = 0.5f;
			}
		}


		/// <summary>
		/// Stores the surface, then renders; returns the final pen position as whole numbers.
		/// </summary>
		public MWPoint fPrint(string getString, MWGraphics getGraphics, bool autoSpace = true)
		{
			gr = getGraphics;
			return startFprint(getString, autoSpace);
		}

		private MWPoint startFprint(string getString, bool autoSpace = true)
		{
			// Flags are cleared each call so context from a previous string cannot carry into this
			// one.
			InMatrix = false;
			InLimit = false;
			InSummation = false;
			InShape = false;
			InBracket = false;


			MaxX = 0;



			// Built fresh from ForeColor so a colour set by fColor never outlives the string that
			// set it.
			whichBrush = new MWSolidBrush(this.ForeColor);

			// startX is taken only while it is 0, so later calls keep the first margin even if X
			// has moved; a margin of 0 is simply captured again next time.
			if (startX == 0)
			{
				startX = X;
			}

			// Plain text path: one DrawString call, and the returned point and the line bottom are
			// both set to the start position.
			if (!IsFormatted)
			{
				gr.DrawString(getString, this.Font, whichBrush, X, Y);
				currentY = Y;
				currentX = X;
				saveBottomY = Y;
			}
			else
			{
				// Any exception while formatting is swallowed, so a malformed string leaves
				// whatever was already drawn and returns the last currentX and currentY.
				try
				{

					// The first line (saveBottomY still 0) is drawn at Y as given; later calls
					// move down one line below the previous bottom before drawing.
					if (autoSpace  && saveBottomY != 0)
					{
						spaceLine(getString);
					}
					// Records this line's start as the base bottom; fFraction and fLongDivide can
					// only raise it while fControl runs.
					saveBottomY = Y;
					fControl(getString, true, false);
				}
				catch (Exception)
				{
				}
			}
			// Convert.ToInt32 rounds the float coordinates to the nearest integer.
			MWPoint fPrint = new MWPoint(Convert.ToInt32(currentX), Convert.ToInt32(currentY));
			return fPrint;
		}

		/// <summary>
		/// Measures how much height a string needs by rendering it through a throwaway instance
		/// onto a 1x1 bitmap; the result is that instance's final line bottom plus three font
		/// sizes, for example 40 + 12 * 3 = 76 for a 12 point font.
		/// </summary>
		public float returnVertical(string getString, MWFont getFont)
		{
			MWBitmap myBitmap = new MWBitmap(1, 1, MWPixelFormat.Format24bppRgb);

			
			clsFprint h = new clsFprint();
			h.Font = getFont;
			h.CheckLinks = false;

			MWGraphics g1 = new MWGraphics(myBitmap);
			// The leading space and the <N>...<n> wrapper are part of what gets measured.
			h.fPrint(" <N>" + getString + "<n>", g1, true);

			return h.saveBottomY + getFont.Size * 3;
		}

		/// <summary>
		/// Runs a measure-only pass and reports whether the pen start plus the measured width plus
		/// the margin stays within ObjectDimensions.X; with X 100, width 1850 and margin 60, 2010
		/// exceeds 2000 and the result is false.
		/// </summary>
		public bool checkHorizontalFit(string getString, MWGraphics getGraphics, int getMargin)
		{
			//the purpose of this function is to determine whether a string will fit on a line and not be cut off at the right
			//it accomplishes this by seeing if the last X will be more than the width of the drawing area

			gr = getGraphics;
			// A measure pass still moves the pen and the vertical bounds, so all of them are saved
			// here and put back after the test.
			float saveX = X;
			float saveY = Y;
			float saveBottomY = bottomY;
			float saveTopY = topY;
			float saveSaveBottomY = this.saveBottomY;
			float saveSaveRootTopY = SaveRootTopY;
			float saveSaveRootBottomY = SaveRootBottomY;
			bool checkHorizontalFit = true;

			if (X + fControl(getString, false, false).X + getMargin > ObjectDimensions.X)
			{
				checkHorizontalFit = false;
			}

			X = saveX;
			Y = saveY;
			bottomY = saveBottomY;
			topY = saveTopY;
			this.saveBottomY = saveSaveBottomY;
			SaveRootTopY = saveSaveRootTopY;
			SaveRootBottomY = saveSaveRootBottomY;

			return checkHorizontalFit;
		}

		/// <summary>
		/// Returns 1 plus the number of slash groups counted. Inside &lt;F&gt; text every "F"
		/// character raises the depth and every "f" lowers it, and slashes between "E" and "e" are
		/// ignored. A slash at depth 0 always counts, while a slash at depth above 0 counts only
		/// when the depth differs from the one at the last counted slash. For example
		/// "&lt;F&gt;a/b&lt;f&gt;" returns 2, and "&lt;F&gt;a/b/c&lt;f&gt;" also returns 2, because
		/// the second slash is at the same depth.
		/// </summary>
		private int GetFractionLevels(string getString)
		{
			// This count's the / that are not in any way part of the top or bottom of a fraction
			int counter = 0;
			int count = 0;
			int l = 0;
			int dCount = 1;
			int ecount = 0;
			if (getString.IndexOf("<F>") >= 0)
			{
				for (l = 0; l <= getString.Length - 1; l++)
				{
					if (getString.Substring(l, 1) == "F")
					{
						counter += 1;
					}
					else if (getString.Substring(l, 1) == "E")
					{
						ecount += 1;
					}
					else if (getString.Substring(l, 1) == "e")
					{
						ecount -= 1;
					}
					else if (getString.Substring(l, 1) == "/" & ecount <= 0)
					{
						if (counter > 0)
						{
							if (count != counter)
							{
								dCount += 1;
								count = counter;
							}
						}
						else
						{
							count = 0;
							dCount += 1;
						}
					}
					else if (getString.Substring(l, 1) == "f")
					{
						counter -= 1;
					}
				}
			}
			else if (getString.IndexOf("/") >= 0)
			{
				// Without <F> tags every slash counts, so "a/b/c" gives 3.
				for (l = 0; l <= getString.Length - 1; l++)
				{
					if (getString.Substring(l, 1) == "/")
					{
						dCount += 1;
					}
				}
			}
			return dCount;
		}

		/// <summary>
		/// Draws a vertical stack of slash-separated parts: each part is centred within the widest
		/// part, a bar is drawn between neighbouring parts, and afterwards the pen sits right of
		/// the stack on the original baseline.
		/// </summary>
		private void fFraction(string getString, bool printIt)
		{
			string saveString = getString;

			string[] parts = null;
			int l = 0;
			float getSaveTopY = 0;
			float getSaveX = 0;

			ArrayList partWidth = new ArrayList();
			ArrayList sortWidth = new ArrayList();

			string newString = "";
			int counter = 0;
			int count = 0;

			//The idea behind this is to find which slashes are actually part of the fraction, and which are contained within other expressions
			if (getString.IndexOf("<F>") >= 0)
			{
				// A tag letter counts only when it sits between "<" and ">", so here plain letters
				// do not change the depth, unlike GetFractionLevels.
				for (l = 0; l <= getString.Length - 1; l++)
				{
					if (l > 0 & l < getString.Length - 1 && getString.Substring(l - 1, 1) == "<" & getString.Substring(l + 1, 1) == ">")
					{
						if (getString.Substring(l, 1) == "F")
						{
							counter += 1;
						}
						else if (getString.Substring(l, 1) == "f")
						{
							counter -= 1;
						}
					}
					//Until we encounter a real slash (as far as the fractions are concerned) we add all characters
					//When we do encounter a relevant slash we replace it with a temporary marker "<TEMP>"
					if (getString.Substring(l, 1) == "/")
					{
						if (counter > 0)
						{
							newString += "<TEMP>";
							if (count != counter)
							{
								count = counter;
							}
						}
						else
						{
							count = 0;
						}
					}
					newString += getString.Substring(l, 1);
				}
				// Each slash inside <F> was emitted as "<TEMP>/"; collapsing the pair removes the
				// slash so Split below leaves it alone.
				getString = newString.Replace("<TEMP>/", "<TEMP>");
			}
			getSaveTopY = Y;

			getSaveX = X;
			parts = getString.Split("/".ToCharArray());
			for (l = 0; l <= parts.Length - 1; l++)
			{
				// Empty parts become a space so they still measure a height and width and leave a
				// blank slot.
				if (string.IsNullOrEmpty(parts[l]))
				{
					parts[l] = " ";
				}
				//This sets the markers back from <TEMP> to / so that the fControl Function can correctly do the math and then ignore the / type operator within the division symbol
				parts[l] = parts[l].Replace("<TEMP>", "/");
				
				
			}
			// Lifts the stack by half a line per extra level so it is centred on the baseline;
			// with a height of 20 and 3 levels, Y moves up 20.
			Y = Y - gr.MeasureString(parts[0], Font).Height * (GetFractionLevels(saveString) - 1) * Convert.ToSingle(0.5);
			// A summation in the top part needs extra room, so the stack is raised a further 0.4
			// of an "o" height.
			if (parts[0].IndexOf("<A>sum") > - 1)
			{
				Y = Y - gr.MeasureString("o", Font).Height * Convert.ToSingle(0.4);
			}
			topY = Math.Min(topY, Y);

			// Widths come from measure-only passes; partWidth keeps the part order and sortWidth
			// is sorted so its last entry is the widest.
			for (l = 0; l <= parts.Length - 1; l++)
			{
				partWidth.Add(fControl(parts[l], false, false).X);
				sortWidth.Add(fControl(parts[l], false, false).X);
			}
			//'this gets dimensions
			sortWidth.Sort();

			// Centres the first part; with a widest width of 60 and a first part of 40, X starts
			// 10 right of the saved X.
			X = getSaveX + (Convert.ToSingle((sortWidth[sortWidth.Count - 1])) - Convert.ToSingle(partWidth[0])) / 2;

			//allows for subscripts in the denominator and greater-level roots
			
			
			for (l = 0; l <= parts.Length - 1; l++)
			{
				// A part with nested levels gets half a line of space before and after it, so its
				// own stack does not overlap its neighbours.
				int subscripts = GetFractionLevels(parts[l]);
				//Move down
				Y = Y + gr.MeasureString(parts[l], Font).Height * (subscripts - 1) * Convert.ToSingle(0.5);
				if (parts[0].IndexOf("<A>sum") > -1)
				{
					Y = Y + gr.MeasureString("o", Font).Height * Convert.ToSingle(0.4);
				}
				fControl(parts[l], printIt, false);
				Y = Y + gr.MeasureString(parts[l], Font).Height * (subscripts - 1) * Convert.ToSingle(0.5);
				if (parts[0].IndexOf("<A>sum") > -1)
				{
					Y = Y + gr.MeasureString("o", Font).Height * Convert.ToSingle(0.4);
				}

				if (l < parts.Length - 1)
				{
					// The bar lies at gotSum of the part height below the part's top: 2 px
					// antialiased for GalmevexFont, 1 px without smoothing otherwise.
					if (printIt)
					{
						//'This is the horizontal line for the fraction

						float gotSum = 0;
						int gotIt = 0;

						if (Font.Name == "GalmevexFont")
						{
							gotSum = (float)0.8;
							gotIt = 2;
							gr.SmoothingMode = MWSmoothingMode.AntiAlias;
						}
						else
						{
							gotSum = (float)0.9;
							gotIt = 1;
							gr.SmoothingMode = MWSmoothingMode.None;
						}

						bool isExponent = false;

						// When either neighbour holds a nested fraction, the bar starts a little
						// left of the stack and runs past the widest part.
						if (GetFractionLevels(parts[l+1]) > 1)
						{
							isExponent = true;
						}
						if (GetFractionLevels(parts[l]) > 1)
						{
							isExponent = true;
						}

						if (isExponent)
						{
							// This fixes the underlines in the second level fractions
							gr.DrawLine(new MWPen(whichBrush, gotIt), Convert.ToSingle(getSaveX - gr.MeasureString("_", Font).Width * 0.1), Y + Convert.ToSingle(gr.MeasureString(parts[l], Font).Height * gotSum), getSaveX + Convert.ToSingle(sortWidth[sortWidth.Count - 1]) + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.35), Y + Convert.ToSingle(gr.MeasureString(parts[l], Font).Height * gotSum));

						}
						else
						{
							// need the formatting for the simple fractions the way it was previously
							gr.DrawLine(new MWPen(whichBrush, gotIt), Convert.ToSingle(getSaveX + gr.MeasureString("_", Font).Width * 0.2), Y + Convert.ToSingle(gr.MeasureString(parts[l], Font).Height * gotSum), getSaveX + Convert.ToSingle(sortWidth[sortWidth.Count - 1]), Y + Convert.ToSingle(gr.MeasureString(parts[l], Font).Height * gotSum));

						}
						gr.SmoothingMode = MWSmoothingMode.None;
					}
					// Moves down one full line before the next part; bottomY follows, so the merge
					// at the end sees the lowest part.
					Y = Y + gr.MeasureString(parts[l], Font).Height;
					bottomY = Y;


					// The next part is centred in the same way as the first.
					X = getSaveX + (Convert.ToSingle((sortWidth[sortWidth.Count - 1])) - Convert.ToSingle(partWidth[l + 1])) / 2;
				}
				
			}
			// The pen leaves the stack at its right edge and back on the baseline, so the
			// following text continues on the same line.
			X = getSaveX + Convert.ToSingle(sortWidth[(sortWidth.Count - 1)]);
			
			Y = getSaveTopY;

			// The bounds only grow: the bottoms take the maximum and the root top takes the
			// minimum.
			this.saveBottomY = Math.Max(this.saveBottomY, bottomY);

			SaveRootBottomY = Math.Max(SaveRootBottomY, bottomY);

			SaveRootTopY = Math.Min(SaveRootTopY, topY);
		}

		/// <summary>
		/// Draws a radical around getString, with an optional index given as a
		/// "&lt;I&gt;index&lt;i&gt;" prefix.
		/// </summary>
		private void fRoot(string getString, bool printIt)
		{
			//supports
			// 1) SQR a
			// 2) CUBE a	
			//3) 4 TH a
			// 4) x TH a

			string exponent = "";
			int l = 3;
			if (getString.IndexOf("<") == 0 & getString.IndexOf("I") == 1 & getString.IndexOf(">") == 2)
			{
				// Collects the index one character at a time until "<i>" follows; for "<I>3<i>x"
				// the index is "3" and getString becomes "x". The index needs at least one
				// character.
				while (l < getString.Length - 3)
				{
					exponent += getString.Substring(l, 1);
					l += 1;
					if (getString.Substring(l, 1) == "<" & getString.Substring(l + 1, 1) == "i" & getString.Substring(l + 2, 1) == ">")
					{
						getString = getString.Substring(l + 3);
						break;
					}
				} 
			}

			float saveY = 0, saveX = 0;

			saveX = X;
			saveY = Y;
			// When drawing, the root bounds are reset so the measure pass below records only the
			// radicand's extent.
			if (printIt)
			{
				topY = Y;
				SaveRootBottomY = 0;
				SaveRootTopY = Y;
			}
		 
			fControl(getString, false, false);
			// If the measure pass left no root bottom, the bottom of the last stacked part is used
			// instead.
			if (printIt & SaveRootBottomY == 0)
			{
				SaveRootBottomY = bottomY;
			}
			X = saveX;
			Y = saveY;

			MWFont smallFont;
			MWFont saveNormalFont;
			// The index is drawn at 0.65 size, slightly raised, and the pen then steps back half a
			// dash width so the radical sign overlaps its end.
			if (printIt && exponent.Length > 0)
			{
				smallFont = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.65));

				saveNormalFont = Font;
				saveY = Y;
				Y = Y - gr.MeasureString("-", Font).Width * Convert.ToSingle(0.1);
				Font = smallFont;

				fControl(exponent, printIt, false);
				Y = saveY;
				Font = saveNormalFont;
				X = X - gr.MeasureString("-", Font).Width * Convert.ToSingle(0.5);

			}

			if (Font.Name == "GalmevexFont")
			{
				X = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.5);
			}
			else
			{
				X = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.35);
			}

			// saveXStart is where the top bar begins; saveX1 is the lowest point of the check
			// stroke.
			float saveXStart = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.3);
			float saveX1 = X;
			float saveXY = SaveRootTopY;

			X = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.2);
			// The radicand is drawn after a small gap, and X ends at its right edge, which is
			// where the top bar ends.
			fControl(getString, printIt, false);


			if (printIt)
			{
				MWPen whichPen;
				float multiplyIt = 0;
				if (Font.Name == "GalmevexFont")
				{
					whichPen = new MWPen(whichBrush, 2);
					saveXY = saveXY - gr.MeasureString("~", Font).Height * Convert.ToSingle(0.08);
					multiplyIt = 0.65f;
					gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				}
				else
				{
					whichPen = new MWPen(whichBrush, 1);
					saveXY = saveXY + gr.MeasureString("~", Font).Height * Convert.ToSingle(0.02);
					multiplyIt = 0.8f;
					gr.SmoothingMode = MWSmoothingMode.None;
				}
				// Three strokes are drawn: the top bar at the root's top bound, a diagonal down to
				// saveX1 below the measured bottom, and a short tick back up and to the left.
				gr.DrawLine(whichPen, saveXStart, saveXY, X, saveXY);
				//instead of one line, there should be three;

				gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				gr.DrawLine(whichPen, saveXStart, saveXY, saveX1, SaveRootBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * multiplyIt));

				gr.DrawLine(whichPen, saveX1, SaveRootBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * multiplyIt), saveX1 - Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.2), SaveRootBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * (multiplyIt - 0.2)));


				gr.SmoothingMode = MWSmoothingMode.None;
			}
		}

		/// <summary>
		/// Draws a superscript with a smaller font, then puts back the font and Y so the following
		/// text stays on the baseline; X keeps the superscript's width.
		/// </summary>
		private void fExponent(string getString, bool printIt)
		{
			MWFont smallFont;
			MWFont saveNormalFont;
			float saveY;

			saveNormalFont = Font;
			// A fraction in an exponent is drawn at half size and moved down 0.21 font sizes,
			// because the fraction stack lifts itself around the baseline.
			if (getString.IndexOf("<F>") >= 0)
			{
				saveY = Y;
				Y = Y + Font.Size * Convert.ToSingle(0.21);
				smallFont = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.5));
				Font = smallFont;
				fControl(getString, printIt, false);
				Y = saveY;
			}
			else
			{
				saveY = Y;


				// A lone "o" superscript is raised a further 0.2 font sizes.
				if (getString == "o")
				{
					Y = Y - Font.Size * Convert.ToSingle(0.2);
				}
				

				// Pointer marks are removed before the test, so a "+" or "-" containing the caret
				// is still treated as a lone sign.
				string normalSuperScript = getString.Replace("<P>W|<p>", "").Replace("<P>|<p>", "");
				// Outside chemistry mode a lone sign keeps the full font size and is raised
				// instead; every other superscript is drawn at 0.65 size.
				if (!isChemistry && (normalSuperScript == "+" || normalSuperScript == "-"))
				{
					Y = Y - Font.Size * Convert.ToSingle(0.2);
				}
				else
				{
					smallFont = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.65));
					Font = smallFont;
				}
				if (IsAndroid)
				{
					Y = Y - 4;
				}
				fControl(getString, printIt, false);
				Y = saveY;
			}
			Font = saveNormalFont;
		}

		/// <summary>
		/// Renders getString in another colour, taken from an optional "&lt;I&gt;value&lt;i&gt;"
		/// prefix parsed as in fRoot; the previous brush is put back afterwards.
		/// </summary>
		private void fColor(string getString, bool printIt)
		{
			MWSolidBrush saveBrush = whichBrush;
			int l = 3;
			string colorString = "";
			if (getString.IndexOf("<") == 0 & getString.IndexOf("I") == 1 & getString.IndexOf(">") == 2)
			{
				while (l < getString.Length - 3)
				{
					colorString += getString.Substring(l, 1);

					l += 1;
					if (getString.Substring(l, 1) == "<" & getString.Substring(l + 1, 1) == "i" & getString.Substring(l + 2, 1) == ">")
					{
						getString = getString.Substring(l + 3);
						break;
					}
				} 
			}
			// A value that FIsNumeric accepts is read as a packed ARGB integer; with no prefix, or
			// a value it rejects, CTagColor is used.
			if (colorString.Length > 0 && FIsNumeric(colorString) == true)
			{
				whichBrush = new MWSolidBrush(MWColor.FromArgb(Convert.ToInt32(colorString)));
			}
			else
			{
				whichBrush = new MWSolidBrush(this.CTagColor);
			}
			fControl(getString, printIt, false);
			whichBrush = saveBrush;
		}

		/// <summary>
		/// Handles pointer marks: unless the text contains "Q", the current pen position is stored
		/// in PencilX and PencilY for the next edit.
		/// </summary>
		private void fPointer(string getString, bool printIt)
		{
			//This function is used to draw the mouse pointer
			//It requires beginning with W!
			//this signals Syvilin where the pointer should be during the next edit

			if (getString.IndexOf("Q") > - 1)
			{
				// With "Q" the mark shows as "?" and the stored pencil position is left unchanged.
				getString = getString.Replace("Q", "?");
			}
			else
			{
				PencilX = X;
				PencilY = Y;
			}
			string showIt = getString;
			// The bare "W|" mark is never drawn, but it is measured as "|" so it still takes
			// space.
			if (getString == "W|")
			{
				showIt = "|";
			}

			if (printIt && getString != "W|")
			{
				//Finally here is something to make the mouse pointer visible
				gr.DrawString(showIt, this.Font, new MWSolidBrush(MWColor.FromArgb(33, 93, 198)), X, Y);
			}
			
			// The pen advances half the mark's width, or three quarters of it for "?".
			if (showIt == "?")
			{
				X = X + gr.MeasureString(showIt, this.Font).Width * Convert.ToSingle(0.75);
			}
			else
			{
				X = X + gr.MeasureString(showIt, this.Font).Width * Convert.ToSingle(0.5);
			}
		}

		/// <summary>
		/// Moves to a new line at the left margin and then renders the string there.
		/// </summary>
		private void fSkipLine(string getString, bool printIt)
		{
			//this positions the next line appropriately, returning to the start X position, and skipping a line

			spaceLine(getString);
			fControl(getString, printIt, false);
		}

		/// <summary>
		/// Places the next line below the previous one: Y becomes saveBottomY plus one text height
		/// times Inverter, that becomes the new saveBottomY, and the Y of a measure-only pass is
		/// added. For example, a bottom of 100 and a height of 20 give 120 before that addition. X
		/// returns to startX.
		/// </summary>
		private void spaceLine(string getString)
		{
			Y = saveBottomY + Inverter * gr.MeasureString(getString, this.Font).Height;
			saveBottomY = Y;
			Y += Inverter * fControl(getString, false, false).Y;
			X = startX;
		}

		/// <summary>
		/// With an "IGNORE," prefix the rest is drawn literally without tag processing; otherwise
		/// the content is rendered and struck through with a rising diagonal line in ForeColor.
		/// </summary>
		private void fCrossOut(string getString, bool printIt)
		{
			if (getString.StartsWith("IGNORE,"))
			{
				getString = getString.Remove(0, 7);
				if (printIt)
				{
					gr.DrawString(getString, this.Font, whichBrush, X, Y);
				}
				// The typographic measure gives a tight width, so only a quarter space of padding
				// follows the literal text.
				X += gr.MeasureString(getString, this.Font, 1000, MWStringFormat.GenericTypographic).Width;
				X += gr.MeasureString(" ", this.Font).Width * Convert.ToSingle(0.25);
			}
			else
			{
				float getX = X;
				fControl(getString, printIt, false);
				if (printIt)
				{
					float multiplyIt;
					if (this.Font.Name == "GalmevexFont")
					{
						multiplyIt = 0.5f;
					}
					else
					{
						multiplyIt = 0.7f;
					}
					MWPen whichPen = new MWPen(ForeColor, 1);

					gr.SmoothingMode = MWSmoothingMode.AntiAlias;


					// The stroke runs from the lower left of the rendered span, at multiplyIt of
					// its height, up to the right end at 0.2 of its height.
					gr.DrawLine(whichPen, Convert.ToSingle(getX + gr.MeasureString(getString, this.Font).Height * 0.1), Convert.ToSingle(Y + gr.MeasureString(getString, this.Font).Height * multiplyIt), Convert.ToSingle(X + gr.MeasureString(getString, this.Font).Height * 0.05), Convert.ToSingle(Y + gr.MeasureString(getString, this.Font).Height * 0.2));


					gr.SmoothingMode = MWSmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Draws a line under the content; an "over," prefix moves it above, and "arc," draws an
		/// upward arc above instead of a line.
		/// </summary>
		private void fUnderline(string getString, bool printIt)
		{
			bool positionTop = false;
			bool arc = false;
			float changeColor = 0;

			if (getString.StartsWith("over,"))
			{
				getString = getString.Remove(0, 5);
				positionTop = true;
			}
			else if (getString.StartsWith("arc,"))
			{
				getString = getString.Remove(0, 4);
				positionTop = true;
				arc = true;
			}

			// Blank underlined content marks an input slot, so its position is recorded in
			// ComboBoxLocation.
			if (printIt && string.IsNullOrEmpty(getString.TrimEnd( )))
			{
				ComboBoxLocation.Add(new MWPoint(Convert.ToInt32(X), Convert.ToInt32(Y)));
			}

			float getX = X;
			fControl(getString, printIt, false);

			if (printIt)
			{
				// changeColor is the line's offset below Y as a fraction of the text height; it is
				// negative above the text for GalmevexFont and stays 0 for other fonts when
				// positionTop is set.
				if (Font.Name == "GalmevexFont")
				{
					if (positionTop)
					{
						changeColor = -(float)0.15;
					}
					else
					{
						changeColor = Convert.ToSingle(0.7);
					}
					// Content with a fraction is taller, so the offset is scaled (1.8 for
					// GalmevexFont, 1.65 otherwise) to clear the stack.
					if (getString.IndexOf("<F>") > - 1)
					{
						changeColor *= Convert.ToSingle(1.8);
					}
				}
				else
				{
					if (!positionTop)
					{
						if (this.Inverter == 1)
						{
							// had to shift in Android
							if (IsAndroid) 
							{
								changeColor = Convert.ToSingle(0.15);
							}
							else
							{
								changeColor = Convert.ToSingle(0.85);
							}
						}
						else
						{
							changeColor = Convert.ToSingle(1.15);
						}
					}
					if (getString.IndexOf("<F>") > - 1)
					{
						changeColor *= Convert.ToSingle(1.65);
					}
				}
				if (Font.Name == "GalmevexFont")
				{
					gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				}
			
				if (arc)
				{
					// Draws the top half of an ellipse (start 180, sweep 180) one third of the
					// text height tall, over the span from the content start to the pen.
					gr.DrawArc(new MWPen(whichBrush, 1), Convert.ToSingle(getX + gr.MeasureString(getString, this.Font).Height * 0.17), Convert.ToSingle(Y + Inverter * gr.MeasureString(getString, this.Font).Height * changeColor * 2), X - Convert.ToSingle(getX + gr.MeasureString(getString, this.Font).Height * 0.17), gr.MeasureString(getString, Font).Height / (float)3, 180, 180);
				}
				else
				{
					gr.DrawLine(new MWPen(whichBrush, 1), Convert.ToSingle(getX + gr.MeasureString(getString, this.Font).Height * 0.17), Convert.ToSingle(Y + Inverter * gr.MeasureString(getString, this.Font).Height * changeColor), X, Convert.ToSingle(Y + Inverter * gr.MeasureString(getString, this.Font).Height * changeColor));
				}
				gr.SmoothingMode = MWSmoothingMode.None;
			}
		}

		/// <summary>
		/// Lays out long division from comma-separated parts: parts[0] is the divisor, parts[1] the
		/// dividend, parts[2] to the second to last the working rows, and the last part the
		/// quotient drawn above. At least two parts are needed, or parts[1] throws. For example,
		/// "7,91,7,21,21,13" draws 7 outside the bracket, 91 inside it, rows 7, 21 and 21 beneath
		/// with 7 and the second 21 underlined, and 13 on top.
		/// </summary>
		private void fLongDivide(string getString, bool printIt)
		{
			float saveX;
			float saveY;
			string[] parts = null;
			bool hasSqrt = false;

			// "SQR," moves the bracket start to the right by an extra 0.2 underscore width.
			if (getString.StartsWith("SQR,"))
			{
				hasSqrt = true;
				getString = getString.Remove(0, 4);
			}

			parts = getString.Split(",".ToCharArray());

			// A non-empty quotient needs room above, so the whole layout is moved down 0.9 line;
			// this shift is undone at the end.
			if (printIt && !string.IsNullOrEmpty(parts[parts.Length - 1]))
			{
				Y = Y + Inverter * gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.9);
				bottomY = bottomY + Inverter * gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.9);
			}
			topY = Y;
			saveX = X;
			saveY = Y;
			SaveRootBottomY = 0;
			SaveRootTopY = topY;
			// A measure-only pass over the dividend fills the root bounds that size the bracket.
			fControl(parts[1], false, false);
			if (SaveRootBottomY == 0)
			{
				SaveRootBottomY = bottomY;
			}
			X = saveX;
			Y = saveY;
			fControl(parts[0], printIt, false);
			// The bracket top starts 0.9 line above the dividend bottom and climbs a line at a
			// time until it passes the top bound, moving right 0.28 underscore width per step, so
			// a taller dividend pushes the bracket further right.
			float saveBigBottomY = SaveRootBottomY - Inverter * gr.MeasureString("~", Font).Height * Convert.ToSingle(0.9);
			float saveBigX = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.47);

			while (saveBigBottomY > SaveRootTopY)
			{
				saveBigBottomY = saveBigBottomY - Inverter * gr.MeasureString("&", Font).Height;
				saveBigX = saveBigX + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.28);
			}

			X = saveBigX + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.2);
			float saveSmallX = X;
			float saveSmallTopY = bottomY;
			fControl(parts[1], printIt, false);
			float saveBigX1 = X;



			int l;

			if (printIt)
			{
				// Each working row starts at the dividend's X, one line lower and 0.75 dash width
				// further left; rows with an even index are underlined.
				for (l = 2; l <= parts.Length - 2; l++)
				{
					X = saveSmallX;
					Y += Inverter * gr.MeasureString(parts[1], Font).Height;

					// makes adjustment to prevent overlap on superscript/subscript problem
					if (parts[l].IndexOf("<F>") > -1)
					{
						// lifted on superscript for PAF
						if (l == 2)
						{
							Y += Inverter * gr.MeasureString("F", Font).Height * Convert.ToSingle(0.25);
						}
						else
						{
							Y += Inverter * gr.MeasureString("F", Font).Height * Convert.ToSingle(0.45);
						}
					}
					if (parts[l - 1].IndexOf("<F>") > -1)
					{
						Y += Inverter * gr.MeasureString("F", Font).Height * Convert.ToSingle(0.45);
					}

					X -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.75);
					if (l % 2 != 1)
					{
						fControl("<U>" + parts[l] + "<u>", printIt, false);
					}
					else
					{
						fControl(parts[l], printIt, false);
					}
					
				}
			}

			float saveSmallBottomY = 0;
			saveSmallBottomY = bottomY;
			X = saveSmallX;
			Y = saveBigBottomY;

			// The quotient is drawn on the bracket's top line, raised half a line when it contains
			// a fraction.
			if (parts[parts.Length - 1].IndexOf("<F>") > -1)
			{
				Y -= Inverter * gr.MeasureString("F", Font).Height * Convert.ToSingle(0.5);
			}
			if (IsAndroid)
			{
				Y -= 8;
			}
			fControl(parts[parts.Length - 1], printIt, false);
			// With an empty quotient the pen goes to the end of the dividend, so the following
			// text continues after it.
			if (string.IsNullOrEmpty(parts[parts.Length - 1]))
			{
				X = saveBigX1;
			}
			bottomY = saveSmallTopY;
			Y = saveY;

			saveBigX -= gr.MeasureString("_", Font).Width * Convert.ToSingle(0.3);
			saveBigBottomY += Inverter * gr.MeasureString("_", Font).Height * Convert.ToSingle(0.05);
			float saveBigDRX = 0;
			float saveBigDRY = 0;
			saveBigDRX = saveBigX + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.2);
			saveBigDRY = saveBigBottomY + Inverter * gr.MeasureString("|", Font).Height * Convert.ToSingle(0.9);
			if (hasSqrt)
			{
				saveBigDRX = saveBigDRX + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.2);
			}



			if (printIt)
			{
				if (Font.Name == "GalmevexFont")
				{
					gr.SmoothingMode = MWSmoothingMode.AntiAlias;
					// The bar over the dividend runs from the bracket to the dividend's right end,
					// at a font- and platform-specific offset.
					gr.DrawLine(new MWPen(whichBrush, 2), saveBigDRX, saveBigBottomY + Inverter * Convert.ToSingle(gr.MeasureString("_", Font).Height * 0.72), saveBigX1, saveBigBottomY + Convert.ToSingle(gr.MeasureString("_", Font).Height * 0.72));
				}
				else
				{
					gr.SmoothingMode = MWSmoothingMode.None;
					if (this.Inverter == 1)
					{
						if (IsAndroid)
						{
							gr.DrawLine(new MWPen(whichBrush, 1), saveBigDRX, saveBigBottomY - Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1), saveBigX1, saveBigBottomY - Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1));
						}
						else
						{
							gr.DrawLine(new MWPen(whichBrush, 1), saveBigDRX, saveBigBottomY + Inverter * Convert.ToSingle(gr.MeasureString("_", Font).Height * 0.85), saveBigX1, saveBigBottomY + Convert.ToSingle(gr.MeasureString("_", Font).Height * 0.85));
						}
					}
					else
					{
						gr.DrawLine(new MWPen(whichBrush, 1), saveBigDRX, saveBigBottomY + Inverter * Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1), saveBigX1, saveBigBottomY + Inverter * Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1));
					}
				}
				gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				MWPen whichPen;
				float newFoc = 0;
				if (!hasSqrt)
				{
					saveBigDRX = saveBigDRX - gr.MeasureString("|", Font).Height * Convert.ToSingle(0.17);
				}
				if (Font.Name == "GalmevexFont")
				{
					whichPen = new MWPen(whichBrush, 2);
					saveBigDRY -= Inverter * gr.MeasureString("|", Font).Height * Convert.ToSingle(0.17);
					newFoc = 0.7f;
				}
				else
				{
					whichPen = new MWPen(whichBrush, 1);
					newFoc = 0.9f;
				}
				if (this.Inverter == 1)
				{
					if (IsAndroid)
					{
						gr.DrawLine(whichPen, saveBigDRX + gr.MeasureString("|", Font).Height * Convert.ToSingle(0.17), saveBigDRY - Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1), saveBigDRX + gr.MeasureString("|", Font).Height * Convert.ToSingle(0.17), saveBigDRY + Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1));
					}
					else
					{
						// The bracket is the right half of an ellipse 6 wide (start 270, sweep
						// 180), reaching from the bar down to just below the dividend.
						gr.DrawArc(whichPen, saveBigDRX, saveBigDRY, 6, bottomY + Convert.ToSingle(gr.MeasureString(parts[1], Font).Height * newFoc) - saveBigDRY, 270, 180);
					}
				}
				else
				{
					gr.DrawLine(whichPen, saveBigDRX + gr.MeasureString("|", Font).Height * Convert.ToSingle(0.17), saveBigDRY - Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1), saveBigDRX + gr.MeasureString("|", Font).Height * Convert.ToSingle(0.17), saveBigDRY - Convert.ToSingle(gr.MeasureString("_", Font).Height * 1.1) - Convert.ToSingle(gr.MeasureString("|", Font).Height * 1.1));
				}
				gr.SmoothingMode = MWSmoothingMode.None;
			}

			if (printIt)
			{
				if (!string.IsNullOrEmpty(parts[parts.Length - 1]))
				{
					Y = Y - Inverter * gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.9);
					bottomY = bottomY - Inverter * gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.9);
				}
				bottomY = saveSmallBottomY;
				saveBottomY = saveSmallBottomY;
			}

			// Bounds merge in the layout's direction: maximum bottoms when Inverter is 1, minimum
			// bottoms when it is -1.
			if (Inverter == 1)
			{
				this.saveBottomY = Math.Max(this.saveBottomY, bottomY);

				SaveRootBottomY = Math.Max(SaveRootBottomY, bottomY);

				SaveRootTopY = Math.Min(SaveRootTopY, topY);
			}
			else
			{
				this.saveBottomY = Math.Min(this.saveBottomY, bottomY);

				SaveRootBottomY = Math.Min(SaveRootBottomY, bottomY);

				SaveRootTopY = Math.Max(SaveRootTopY, topY);
			}
		}

		/// <summary>
		/// Draws a reaction arrow one underscore width long after a 0.3 gap: the shaft at
		/// height/changeFoc and two head strokes back to its middle at height/changeFoc1 and
		/// height/changeFoc2. The pen then moves 1.1 underscore widths, measured from after the
		/// gap.
		/// </summary>
		private void fChemistryArrow(bool printIt)
		{
			X = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.3);
			if (printIt)
			{
				MWPen whichPen;
				float changeFoc = 0;
				float changeFoc1 = 0;
				float changeFoc2 = 0;

				gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				if (Font.Name == "GalmevexFont")
				{
					changeFoc1 = 2.0f;
					changeFoc = 3;
					changeFoc2 = 5;
					whichPen = new MWPen(whichBrush, 2);
				}
				else
				{
					changeFoc1 = (float)1.7;
					changeFoc = (float)2.2;
					changeFoc2 = 3.0f;
					whichPen = new MWPen(whichBrush, 1);
				}
				gr.DrawLine(whichPen, X, Y + Convert.ToSingle(gr.MeasureString("+", Font).Height / changeFoc), X + Convert.ToSingle(gr.MeasureString("_", Font).Width), Y + Convert.ToSingle(gr.MeasureString("+", Font).Height / changeFoc));
				gr.DrawLine(whichPen, X + Convert.ToSingle(gr.MeasureString("_", Font).Width), Y + Convert.ToSingle(gr.MeasureString("+", Font).Height / changeFoc), X + Convert.ToSingle(gr.MeasureString("_", Font).Width) / 2, Y + Convert.ToSingle(gr.MeasureString("+", Font).Height / changeFoc1));
				gr.DrawLine(whichPen, X + Convert.ToSingle(gr.MeasureString("_", Font).Width), Y + Convert.ToSingle(gr.MeasureString("+", Font).Height / changeFoc), X + Convert.ToSingle(gr.MeasureString("_", Font).Width) / 2, Y + Convert.ToSingle(gr.MeasureString("+", Font).Height / changeFoc2));
			}
			this.X += gr.MeasureString("_", Font).Width * Convert.ToSingle(1.1);
		}

		/// <summary>
		/// Draws the given symbol slightly raised and an underscore at the same X beneath it; the
		/// pen then moves a fixed 0.85 underscore width, whatever the symbol's width.
		/// </summary>
		private void fGreatLessThan(string getString, bool printIt)
		{
		
			if (this.Font.Name == "GalmevexFont")
			{
				this.X += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.15);
			}
			else
			{
				this.X += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.05);
			}
			float saveX = this.X;
			float saveY = this.Y;
			this.Y -= gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.05);
			if (printIt)
			{
				if (this.Font.Name == "GalmevexFont")
				{
					gr.DrawString(getString, this.Font, this.whichBrush, this.X, (this.Y - gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.05)));
				}
				else
				{
					gr.DrawString(getString, this.Font, this.whichBrush, this.X, this.Y - gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.05));
				}
				currentY = Y;
				currentX = X;
				this.X = saveX;
				if (this.Font.Name == "GalmevexFont")
				{
					gr.DrawString("_", this.Font, this.whichBrush, this.X, this.Y - gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.14));
				}
				else
				{
					gr.DrawString("_", this.Font, this.whichBrush, this.X, this.Y - gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.1));
				}
				//the next lines help put underlines into automatically produced results
				
				currentX = this.X + gr.MeasureString(getString, Font).Width * Convert.ToSingle(0.75);
			}
			this.Y = saveY;
			this.X = saveX;
			this.X += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.85);
		}

		/// <summary>
		/// Draws a dot in a font 1.3 times larger, raised by 0.35 of that font's height, and moves
		/// the pen 0.75 of a "*" width.
		/// </summary>
		private void fDotMultiply(bool printIt)
		{
			MWFont whichChar = new MWFont(this.Font.FontFamily, this.Font.Size * Convert.ToSingle(1.3));
			
			float saveX = this.X;
			float saveY = this.Y;
			this.Y -= gr.MeasureString("*", whichChar).Height * Convert.ToSingle(0.35);
			
			X += gr.MeasureString("*", Font).Height * Convert.ToSingle(0.05);
						
			if (printIt)
			{
				
				gr.DrawString(".", whichChar, this.whichBrush, this.X, this.Y);
				this.currentX = this.X + gr.MeasureString("*", Font).Width * Convert.ToSingle(0.75);
				this.currentY = this.Y + (gr.MeasureString("*", whichChar).Height * Convert.ToSingle(0.35));
			}
			this.Y = saveY;
			this.X = saveX;
			this.X += gr.MeasureString("*", Font).Width * Convert.ToSingle(0.75);
		}

		/// <summary>
		/// Draws a subscript at 0.65 size, lowered by 0.45 of its height and nudged right;
		/// &lt;F&gt; and &lt;f&gt; tags are removed before rendering. The font and Y are restored,
		/// but X keeps the subscript's width.
		/// </summary>
		private void fSubscript(string getString, bool printIt)
		{
			MWFont smallFont = new MWFont(Font.FontFamily, Font.Size * Convert.ToSingle(0.65));
			MWFont saveNormalFont = Font;
			float saveY = Y;

			Font = smallFont;
			Y = Y + gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.45);
			X = X + gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.3);
			getString = getString.Replace("<F>", "").Replace("<f>", "");
			fControl(getString, printIt, false);
			Font = saveNormalFont;
			Y = saveY;
		}
	}
}
