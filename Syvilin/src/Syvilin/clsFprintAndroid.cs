/*
 * Renders a markup string of single-letter tags onto the shared graphics surface gr, or only
 * measures it, moving the shared pen position X and Y as it goes. fControl is the core loop: it
 * reads the string character by character, sends each <L>…<l> tag pair to a handler, groups runs
 * of letters into words, and either draws or only advances X. fMatrix, reached from fControl's M,
 * Y and W tags, first calls fControl with printing off to measure each cell, then pads the cells
 * with P tabs, draws each row through fControl and adds bracket lines. fTab moves X to tab stops
 * and lines them up with MatrixTab, which fMatrix sets and clears. CheckAllowed wraps each
 * character missing from AllowedKeyString in a <C> tag and adds an explanation for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Syvilin
{
	/// <summary>
	/// Summary description for clsFprint.
	/// </summary>
	public partial class clsFprint
	{

        /// <summary>
        /// Lays out a grid whose rows are split by ':' and whose cells are split by ','. GetMode 1
        /// draws square brackets, 2 a curly brace, 3 an L-shaped divider, and 4 plain bars. On
        /// return X sits past the closing bracket, Y is back at its entry value, and Font and
        /// MatrixTab are restored.
        /// </summary>
        private void fMatrix(string getString, bool printIt, int GetMode)
        
        {
            // Leading level markers shrink Font, so the caller's font is saved here and put back
            // at the end.
            MWFont origfont = Font;
            int baseLevel = 0;
            // Counts run upward and each match strips three characters, so "<1><2>" matches both
            // markers and leaves baseLevel at 2. Each match lowers the font size by 1.
            for(int Count = 1;Count <= 9;Count++)
            {
                if(getString.StartsWith("<" + Convert.ToString(Count) + ">"))
                {
                    baseLevel = Count;
                    getString = getString.Remove(0,3);
                    Font = new MWFont(Font.Name, Font.Size - 1);
                }
            }

            // A "D," prefix switches any grid to mode 4, which gets bars on both sides but no
            // serifs.
            if(getString.StartsWith("D,"))
            {
                GetMode = 4;
                getString = getString.Remove(0,2);
            }

            // An empty cell at a row edge gets a question mark wrapped in a C tag, so it still has
            // a width and shows as a blank to fill.
            getString = getString.Replace(",:","," + "<C>?<c>" + ":").Replace(":,",":" + "<C>?<c>" + ",");
            // Turns InMatrix on only while printing and only if the string holds a "|<p>"
            // sequence.
            if((getString.IndexOf("|" + "<p>") > -1) & printIt)
            {
                InMatrix = true;
            }

            // Holds the widest cell for each column position, so a row can have at most 26 cells.
            int [] MaxWidths = new int[26];
            if(((GetMode == 1) | (GetMode == 3)) | (GetMode == 4))
            {
//'calculate width of the matrix

                string[] Cols = null;
                // Measuring with fControl advances X, so the start is kept here and restored after
                // both passes.
                int SaveX =  Convert.ToInt32(X);
                Cols = getString.Split(":".ToCharArray());
                for(int Count = 0;Count <= Cols.Length - 1;Count++)
                {
                    string[] Rows =  Cols[Count].Split(",".ToCharArray());
                    for(int Counts = 0;Counts <= Rows.Length - 1;Counts++)
                    {
                        // Width comes from a measuring call to fControl, after removing the
                        // "<P>|<p>" and "<P>W|<p>" sequences so they add no width to the cell.
                        int PHeight = fControl(Rows[Counts].Replace("<P>|<p>","").Replace("<P>W|<p>",""),false).X;

                        MaxWidths[Counts] = Math.Max(MaxWidths[Counts], PHeight);
                    }
                }

                string NewGetString = "";
                for(int Count = 0;Count <= Cols.Length - 1;Count++)
                {
                    string[] Rows = Cols[Count].Split(",".ToCharArray());

                    for(int Counts = 0;Counts <= Rows.Length - 1;Counts++)
                    {
						int PHeight = fControl(Rows[Counts].Replace("<P>|<p>","").Replace("<P>W|<p>",""),false).X;


                        // Centres the cell with a left P tab of half its slack. For a column 40
                        // wide and a cell 30 wide, the left shift is (40-30)/2 = 5.
                        NewGetString = NewGetString + "<T>P" + Convert.ToString((MaxWidths[Counts] - PHeight) / 2) + "<t>" + Rows[Counts];
                        if(Counts < (Rows.Length - 1))
                        {
                            // The right shift takes the rest of the slack plus a 15-unit gap
                            // between columns. In the same example that is 10-5+15 = 20, so the
                            // next column starts 45 after this one.
                            NewGetString = NewGetString + "<T>P" + Convert.ToString(MaxWidths[Counts] - PHeight - (MaxWidths[Counts] - PHeight) / 2 + 15) + "<t>";
                        }
                    }
                    if(Count < (Cols.Length - 1))
                    {
                        // Rows are joined by '/', which the row split further down uses.
                        NewGetString = NewGetString + "/";
                    }
                }

                getString = NewGetString;
                X = SaveX;

                // Every capital X left in the laid-out string becomes a space, including any
                // inside cell text.
                getString = getString.Replace("X", " ");
            }

            // Mode 2 uses no width pass: rows become '/'-separated, and commas and "for" get extra
            // spaces.
            if(GetMode == 2)
            {
                getString = getString.Replace(":","/");
                getString = getString.Replace(",",", ");
                getString = getString.Replace("for","  for  ");
            }

            string[] Streams = null;
            int Count2 = 0;
            float SaveB = 0;
            float SaveT = 0;
            string outString = "";
            int count3 = 0;
            // active counts the half-row steps used to lift the grid. It starts at 1 for the first
            // row.
            int active = 1;
            int countLevels = 0;
            // Slashes inside F tags are fraction bars, not row breaks, so they need to be told
            // apart from row separators.
            if(getString.IndexOf("<F>") >= 0)
            {
                Count2 = 0;
                while(Count2 <= (getString.Length - 1))
                {
                    // A character counts as a tag letter only when it sits between '<' and '>'. F
                    // raises the fraction depth and f lowers it.
                    if(((Count2 > 0) & (Count2 < (getString.Length - 1))) && (getString.Substring(Count2 - 1,1) == "<" & getString.Substring(Count2 + 1,1) == ">"))
                    {
                        if(getString.Substring(Count2, 1) == "F")
                        {
                            countLevels += 1;
                        }
                        else if(getString.Substring(Count2, 1) == "f")
                        {
                            countLevels -= 1;
                        }
                    }


                    // A slash outside any fraction is a row break and adds one to active. Inside a
                    // fraction, only the first slash at a new depth adds one. For "<F>a/b<f>/c",
                    // active ends at 3 for two rows.
                    if(getString.Substring(Count2,1) == "/")
                    {
                        if(countLevels > 0)
                        {
                            // Puts a marker in front of a fraction slash so that the split below
                            // does not cut the fraction apart.
                            outString += "<TEMP>";
                            if(count3 != countLevels)
                            {
                                active += 1;
                                count3 = countLevels;
                            }
                        }
                        else
                        {
                            count3 = 0;
                            active += 1;
                        }
                    }
                    
                    outString += getString.Substring(Count2, 1);
                    Count2 += 1;
                }
                // Merges each marker with its slash, so the fraction slash is stored as the marker
                // alone until after the split.
                getString = outString.Replace("<TEMP>/","<TEMP>");
            }
            else
            {
                // Without fractions, every slash is a row break and adds one to active.
                if(getString.IndexOf("/") >= 0)
                {
                    Count2 = 0;
                    while ((Count2 <= (getString.Length - 1)))
                    {
                        if(getString.Substring(Count2,1) == "/")
                        {
                            active += 1;
                        }
                        Count2 += 1;
                    }
                }
            }

            SaveT = Y;
            float SaveX2 = X;
            // Leaves room the width of a '{' for the left bracket. Each row starts at SaveX2.
            SaveX2 += gr.MeasureString("{", Font).Width;

            Streams = getString.Split("/".ToCharArray());
            Count2 = 0;
            while((Count2 <= (Streams.Length - 1)))
            {
                if(Streams[Count2] == "")
                {
                    // An empty row becomes a single space, so it still measures and prints through
                    // fControl.
                    Streams[Count2] = " ";
                }
                // Restores the fraction slashes that were hidden behind markers before the split.
                Streams[Count2] =  Streams[Count2].Replace("<TEMP>","/");
                Count2 += 1;
            }

            //'V8.29: make matrix allow for more levels of fractions closer to the top
            Y -=(gr.MeasureString(Streams[0],Font).Height * (active - 1) * Convert.ToSingle(0.5));
            // Y has just been lifted by half a row height for each active step past the first.
            // Three plain rows lift one full row, which centres the grid on the entry line. topY
            // keeps the highest point reached.
            topY = Math.Min(topY, Y);
            // Each row begins at the same left edge, just right of the left bracket.
            X = SaveX2;

            // StartY and EndY are the Y positions of the first and last rows. The bracket lines
            // run between them.
            float StartY = 0;
            float EndY = 0;
            //'V8.29: keep track of the Y start and end of the parenthesis
            EndY = Y;
            // Tracks the widest row, so the right bracket clears every row.
            float FurthestX = X;

            Count2 = 0;
            while(Count2 <= (Streams.Length - 1))
            {
                // Rows with stacked fractions get half a row height of extra space above and below
                // for each level past the first.
                int numLevels = GetFractionLevels(Streams[Count2]);

                Y += gr.MeasureString(Streams[Count2],Font).Height * (numLevels - 1) * Convert.ToSingle(0.5);
                if((Count2 == 0) & printIt)
                {
                    StartY = Y;
                }
                else
                {
                    // EndY is set only when there is more than one row. A single row keeps the
                    // value EndY took just before the loop.
                    if((Count2 == (Streams.Length - 1)) & printIt)
                    {
                        EndY = Y;
                    }
                }

                // The first row fixes MatrixTab at the grid's left edge, so fTab measures tab
                // stops from there while the grid is being drawn.
                if(MatrixTab == 0)
                {
                    MatrixTab = Convert.ToInt32(X);
                }

                // Draws or measures one row, which leaves X at the row's right end.
                fControl(Streams[Count2],printIt);
                FurthestX = Math.Max(FurthestX, X);

                Y += gr.MeasureString(Streams[Count2],Font).Height * (numLevels - 1) * Convert.ToSingle(0.5);

                // Moves down one row height between rows. The last row gets no extra step.
                if(Count2 < (Streams.Length - 1))
                {
                    Y += gr.MeasureString(Streams[Count2],Font).Height;
                    bottomY = Y;
                    X = SaveX2;
                }
                Count2 += 1;
            }

            // Moves X past the widest row plus the width of one '{' for the right bracket.
            X = FurthestX + gr.MeasureString("{", Font).Width;

            // The bottom is at least half a font size below the last row's Y.
            bottomY = Math.Max(Y + (Font.Size * Convert.ToSingle(0.5)), bottomY);

            // Raises the shared bottom markers used by enclosing layout, but never lowers them.
            saveBottomY = Math.Max(bottomY, saveBottomY);
            SaveRootBottomY = Math.Max(bottomY, SaveRootBottomY);

            // Y returns to the entry line, so the text after the grid stays on the baseline.
            Y = SaveT;
            
            SaveRootTopY = Math.Min(SaveRootTopY, topY);

            // Bracket drawing happens only in the printing pass. Measuring gives only X and the Y
            // bounds.
            if(printIt)
            {
                //'V8.29: this is matrix levels code

                float ExtraFontYOffset = 0;
                MWPen parenPen;

                // With GalmevexFont the bracket is drawn 2 px wide and anti-aliased. Other fonts
                // use 1 px and move the bracket ends by 0.18 of the text height.
                if (Font.Name == "GalmevexFont")
                {
                    gr.SmoothingMode = MWSmoothingMode.AntiAlias;
                    parenPen = new MWPen(whichBrush, 2);
                }
                else
                {
                    parenPen = new MWPen(whichBrush, 1);

                    // With a text height of 20, GalmevexFont bars run from StartY-4 to EndY+16,
                    // and other fonts' bars from StartY-0.4 to EndY+19.6.
                    ExtraFontYOffset =Convert.ToSingle(0.18);
                }

                // Modes 1 and 4 draw a vertical bar halfway into the left bracket space, and
                // another one on the right.
                if(((GetMode == 1) | (GetMode == 4)))
                {
                    gr.DrawLine(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)), SaveX2 - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), EndY + Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.8 + ExtraFontYOffset)));
                    // A leading level marker draws an extra hatched vertical line after column
                    // baseLevel.
                    if(baseLevel > 0)
                    {
                        //'draw the counted levels that were below the level marked <1>
                        MWHatchBrush subMatrixBrush = new MWHatchBrush(MWHatchStyle.Horizontal, MWColor.White, ForeColor);
                        MWPen subMatrixLine = new MWPen(subMatrixBrush, 1);
                        int offset = 0;
                        // Adds the first baseLevel column widths plus a 15-unit gap between each
                        // pair. For widths 30 and 40 with baseLevel 2, offset is 30+15+40 = 85.
                        for (int i = 1; i <= baseLevel; i++)
                        {
                            offset += MaxWidths[i-1];
                            if (i < baseLevel)
                                offset += 15; // draw vertical lines half way between columns
                        }

                        // The extra 7 puts the line about halfway into the 15-unit gap after that
                        // column, at SaveX2+92 in the example.
                        float xOffsetLine1 = SaveX2 + offset + 7;
                        gr.DrawLine(subMatrixLine, xOffsetLine1, StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)), xOffsetLine1, EndY + Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.8 + ExtraFontYOffset)));
                    }
                    // Only mode 1 adds short horizontal serifs at the top and bottom, which turn
                    // the bars into square brackets. They point right on the left side and left on
                    // the right side.
                    if(GetMode == 1)
                    {
                        gr.DrawLine(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)), SaveX2 - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.2), StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)));
                        gr.DrawLine(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), EndY + Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.8 + ExtraFontYOffset)), SaveX2 - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.2), EndY + Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.8 + ExtraFontYOffset)));
                    }

                    gr.DrawLine(parenPen, X - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)), X - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), EndY + Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.8 + ExtraFontYOffset)));
                    if(GetMode == 1)
                    {
                        gr.DrawLine(parenPen, X - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)), X - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.8), StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)));
                        gr.DrawLine(parenPen, X - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.5), EndY + Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.8 + ExtraFontYOffset)), X - Convert.ToSingle(gr.MeasureString("{",Font).Width * 0.8), EndY + Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.8 + ExtraFontYOffset)));
                    }
                }
                else if((GetMode == 3))
                {
                    // Mode 3 draws a vertical line inside the gap after the first column, then a
                    // horizontal line along the bottom out to the grid's right end.
                    gr.DrawLine(parenPen, SaveX2 + MaxWidths[0] + 7, StartY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.2 - ExtraFontYOffset)), SaveX2 + MaxWidths[0] + 7, EndY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.18 - ExtraFontYOffset)));
                    gr.DrawLine(parenPen, SaveX2 + MaxWidths[0] + 7, EndY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.18 - ExtraFontYOffset)), X, EndY - Convert.ToSingle(gr.MeasureString(getString,Font).Height * (0.18 - ExtraFontYOffset)));

                }
                else
                {
                    // A one-row curly brace is drawn as the '{' glyph through the Z tag, just left
                    // of the row.
                    if (getString.IndexOf("/") == -1)
                    {
                        float saveX = X;
                        X = SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.8);
                        fControl("<Z>{<z>", printIt);
                        X = saveX;
                    }
                    else
                    {
                        float middle = 0;
                        // Several rows get a brace built by hand: an arc at the top, a line down
                        // to the middle, a point out to the left, a line down, and an arc at the
                        // bottom.
                        gr.DrawArc(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), StartY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5) - Convert.ToSingle((Font.Size * 2) / 2), Font.Size, Convert.ToSingle(Font.Size * 2), 180, 90);
                        // The middle is halfway between the top and bottom ends of the brace, and
                        // the point is placed there.
                        middle = (StartY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5) + EndY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.4)) / 2;
                        gr.DrawLine(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), StartY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5), SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), middle - Convert.ToSingle(Font.Size / 4.0));
                        gr.DrawLine(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), middle - Convert.ToSingle(Font.Size / 4.0), SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.9), middle);
                        gr.DrawLine(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.9), middle, SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), middle + Convert.ToSingle(Font.Size / 4.0));
                        gr.DrawLine(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), middle + Convert.ToSingle(Font.Size / 4.0), SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), EndY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.4));
                        gr.DrawArc(parenPen, SaveX2 - Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7), EndY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.4) - Convert.ToSingle((Font.Size * 2) / 2), Font.Size, Convert.ToSingle(Font.Size * 2), 90, 90);
                    }
                }
                // Smoothing is always switched off again, because GalmevexFont switched it on
                // above.
                gr.SmoothingMode = MWSmoothingMode.None;
            }


            ///Save and set new max x
            if(printIt)
            {
                // MaxX records the rightmost printed position, and only the printing pass updates
                // it.
                MaxX = Math.Max(MaxX, X);
            }

            Font = origfont;
            // Clears MatrixTab, so tabs after the grid use normal stops again.
            MatrixTab = 0;
        }


        /// <summary>
        /// Handles a T tag. "P&lt;n&gt;" shifts X by n. Any other number is a tab width, and X
        /// moves to the next stop past it.
        /// </summary>
        private void fTab(string getString, bool printIt)
        {
            if(getString == " ")
            {
                // A tag holding a single space means a tab width of 92.
                getString = "92";
            }

            //'V8.7 - allow for additional shifts
            if(getString.StartsWith("P"))
            {
                getString = getString.Remove(0, 1);
                // Relative shift: adds the number to X and returns without using tab stops.
                // fMatrix pads its cells this way.
                X += Convert.ToInt32(getString);
                return;
            }

            // Convert.ToInt32 throws a FormatException for text that is not a number.
            int LocalTab = Convert.ToInt32(getString);
            if(Convert.ToInt32(getString) == 0)
            {
                // A tab width of 0 leaves X unchanged.
                return;
            }
            if(MatrixTab > 0)
            {
                // Inside a grid, the stops start at the grid's left edge instead of at the first
                // tab width.
                LocalTab = MatrixTab;
            }

            // Picks the first stop greater than X. With a width of 92 and X=100, the stops are 92
            // and 184, so X becomes 184. With MatrixTab 50, the stops are 50 and 142, so X becomes
            // 142. Past 5000, X stays where it is.
            for(int Count = LocalTab;Count <= 5000;Count += Convert.ToInt32(getString))
            {
                if(X < Count)
                {
                    X = Count;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns straight away, so H-tag content is neither drawn nor counted in X.
        /// </summary>
        private void fHyperlink(string getString, bool printIt)
        {
            return;
        }
        
        
        /// <summary>
        /// Walks the string once. It draws when printIt is true, and otherwise only advances X and
        /// Y. It returns the X advance and the distance from the start Y down to saveBottomY, as
        /// whole numbers.
        /// </summary>
        private MWPoint fControl(string getString, bool printIt, bool ReturnV = false)
            //'this function chops each string by character and then checks for special tags
        {
            char[] CharArray = null;
            int Count = 0;
        	string thisStr = null;
			bool usedInTag = true;

			MWPoint CurrentDim = new MWPoint();
			// Records the start position so that the advance can be worked out at the end.
			CurrentDim.X = Convert.ToInt32(X);
			CurrentDim.Y = Convert.ToInt32(Y);
			// Resets bottomY to the current line before any nested handler lowers it.
			bottomY = Y;

            CharArray = getString.ToCharArray();

            for(int Count2 = 0; Count2 <= (CharArray.Length - 1); Count2++)
            {
				bool preUsed = false;
                // '*' is drawn by fDotMultiply instead of as a glyph.
                if(CharArray[Count2].ToString() == "*")
                {
                    fDotMultiply(printIt);
                    if(Count2 < CharArray.Length)
                    {
                        // Clearing usedInTag makes the rest of this iteration skip the tag and
                        // text paths. The else branch at the bottom sets it back for the next
                        // character.
                        usedInTag = false;
                    }
                }
                else if((Count2 + 1) <= (CharArray.Length - 1))
                {
                    // "<=" and ">=" are two-character symbols. The handler gets '<' or '>', and
                    // the '=' is stepped over.
                    if((CharArray[Count2].ToString() == "<" | CharArray[Count2].ToString() == ">") & CharArray[Count2 + 1].ToString() == "=")
                    {
                        fGreatLessThan(CharArray[Count2].ToString(), printIt);
                        Count2 += 1;
                        if(Count2 < CharArray.Length)
                        {
                            usedInTag = false;
                        }
                    }
                    else if(CharArray[Count2].ToString() == "=" & CharArray[Count2 + 1].ToString() == ">")
                    {
                        // "=>" goes to fChemistryArrow, and its '>' is stepped over.
                        fChemistryArrow(printIt);
                        Count2 += 1;
                        if(Count2 < CharArray.Length)
                        {
                            usedInTag = false;
                        }
                    }
                }

                if(usedInTag)
                {
                    //Tag...Tags can contain other tags, so we need numbers
                    if(((Count2 + 2) <= (CharArray.Length - 1)) && (CharArray[Count2].ToString() == "<" & CharArray[Count2 + 2].ToString() == ">"))
                    {
                        thisStr = "";
                        // Only letters listed in AllTagStr start a tag. Any other "<x>" goes to
                        // the text path below.
                        if((AllTagStr.IndexOf(CharArray[Count2 + 1]) >= 0))
                        {
							int NestCount = 0;
							bool foundEnd = false;
                            // Scans for the matching lowercase closer. The scan stops three
                            // characters before the end, so a closer is found only if it fits
                            // fully inside the string.
                            for(Count = Count2 + 3; Count <= (getString.Length - 3); Count++)
                            {
                                if(CharArray[Count].ToString() == "<" & CharArray[Count + 2].ToString() == ">")
                                {
                                    // Another opening tag with the same letter raises NestCount. A
                                    // lowercase closer only ends the tag when no nested opening is
                                    // still open.
                                    if(CharArray[Count + 1].ToString() == CharArray[Count2 + 1].ToString().ToUpper())
                                    {
                                        //'we found a nested pair
                                        NestCount += 1;
                                    }
                                    else if(CharArray[Count + 1].ToString() == CharArray[Count2 + 1].ToString().ToLower())
                                    {
                                        //'we found the end of this closed tag
                                        if(NestCount == 0)
                                        {
											//'we found the end of this closed tag
                                            foundEnd = true;
                                            break;
                                        }
                                        else
                                        {
                                            NestCount -= 1;
                                        }
                                    }
                                    // Nested tag characters are kept, so the handler gets the
                                    // inner markup whole and can call fControl again.
                                    thisStr += CharArray[Count];
                                }
                                else
                                {
                                    thisStr += CharArray[Count];
                                }
                            }
                            // With no matching closer, the body is dropped and the '<' goes to the
                            // text path instead.
                            if(!foundEnd)
                            {
								//'we can't find a closing tag, so this section is invalid
                                thisStr = "";
                            }
                        }

                        // An empty body is not handled as a tag either, so "<E><e>" is printed as
                        // plain characters.
                        if(thisStr.Length > 0)
                        {
                            if(CharArray[Count2 + 1].ToString() == "F")
                            {
                                fFraction(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "E")
                            {
                                fExponent(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "R")
                            {
                                fRoot(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "C")
                            {
                                fColor(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "P")
                            {
                                fPointer(thisStr, printIt);
                            }
							else if (CharArray[Count2 + 1].ToString() == "N")
							{
                                //we need to save these values when doing line wraps
								float SaveBotYValue = 0, SaveYValue = 0;

                                // When only measuring, and ReturnV is not set, the line break must
                                // not move Y or saveBottomY, so both are saved here and put back
                                // afterwards.
                                if ((!printIt)&!ReturnV)
								{
                                    SaveYValue = Y;
                                    SaveBotYValue = saveBottomY;
								}


                                fSkipLine(thisStr, printIt);

                                if ((!printIt)&!ReturnV)
								{
                                    saveBottomY = SaveBotYValue;
                                    Y = SaveYValue;
								}
							}
							else if(CharArray[Count2 + 1].ToString() == "X")
                            {
                                fCrossOut(thisStr,printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "U")
                            {
                                fUnderline(thisStr,printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "B")
                            {
                                // A B tag body is only measured: it takes up width but draws
                                // nothing.
                                fControl(thisStr, false);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "S")
                            {
                                fSubscript(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "O")
                            {
                                fOfX(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "W")
                            {        
                                // W, Y and M select grid modes 2, 3 and 1. Mode 4 needs the "D,"
                                // prefix inside the body.
                                fMatrix(thisStr, printIt, 2);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "D")
                            {
								fLongDivide(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "H")
                            {
                                // Without CheckLinks, the hyperlink handler is always called with
                                // printing off.
                                if(CheckLinks)
                                {
                                    fHyperlink(thisStr, printIt);
                                }
                                else
                                {
                                    fHyperlink(thisStr, false);
                                }
                            }
                            else if(CharArray[Count2 + 1].ToString() == "T")
                            {
                                fTab(thisStr,printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "Y")
                            {      
                                fMatrix(thisStr, printIt, 3);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "M")
                            {
                                fMatrix(thisStr, printIt, 1);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "Z")
                            {
                                fSymbols(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "L")
                            {
                                fLimit(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "A")
                            {
                                fSummation(thisStr,printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "G")
                            {
                                fShape(thisStr,printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "J")
                            {
                                fMixed(thisStr,printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "V")
                            {
                                fWordProblem(thisStr, printIt);
                            }
                            else if(CharArray[Count2 + 1].ToString() == "Q")
                            {
                                fFixedWidth(thisStr,printIt);
                            }
                            //'V8.28: we need to advance the next general string to account for the embedded text

                            Count2 = Count + 2;

							// Count2 was moved to the closing '>', so the loop's increment moves
							// past the tag. For "<E>2<e>x", the closer starts at 4, Count2 becomes
							// 6, and the next character read is the 'x' at 7.
							preUsed = true;
                        }
                    }

                    // Plain text path. It runs for every character that did not open a tag.
                    if(Count2 < CharArray.Length & !preUsed)
                    {
						//'if not a special tag, we print normally
                        //'V8.28: this allows us to skip dissecting numbers and characters that will not be affected by the tags anyway
                        string TestVarWord = "";

						int j = Count2;



                        // In fixed-width mode every character is handled on its own, with no
                        // grouping into words.
                        if(!FixedWidth)
                        {
                        // Collects a run of letters, and of the characters ' ! . ; , into one word
                        // that is drawn and measured as a unit. A '-' joins the word only after it
                        // has at least three characters.
                        while (char.IsLetter(CharArray[j]) | "'!.;,".IndexOf(CharArray[j]) >= 0 | ((CharArray[j].ToString() == "-") & TestVarWord.Length >= 3))
                        {
							//the following lines=exceptions to ln/sin/cos uncombination
							//1 tan(pi/4)ln(x)
							//2 ln x
							//3 sin(x) where xsin(x) => x*sin(x)
							//4 "sinh(x)" where sin(x) => sinh(x)



							if(j > 2)
							{
								// This looks at the three characters just before j in the whole
								// array, which may reach back before the start of this word.
								string temp = (CharArray[j-3].ToString() + CharArray[j-2].ToString() + CharArray[j-1].ToString());
								if(temp == "sin" || temp == "cos" || temp == "tan" || temp == "sec" || temp == "csc" || temp == "cot" || temp == "log")
								{

									if(j > 3)
									{
										// The word is cut after a function name when the character
										// before that name is neither a letter nor a space. For
										// "2sinx" the word is "sin", and 'x' is handled on its own
										// next.
										if(!(char.IsLetter(CharArray[j-4]) || CharArray[j-4].ToString() == @" "))// 2 + 1 hyp
										{

											 // An 'h' right after the name is kept and ends the
											 // word, so "2sinhx" gives "sinh".
											 if(CharArray[j].ToString() != "h")
												break;
											else
											{
												TestVarWord += "h";
												j++;
												break;
											}

										}
									}
									else
									{
										 // A function name at the very start of the string is cut
										 // the same way, for example "sinx" gives "sin".
										 if(CharArray[j].ToString() != "h")
												break;
											else
											{
												TestVarWord += "h";
												j++;
												break;
											}
									}//1+1 hyperboly

								}//existance of sin
							}//3 letters


							//Now the same exception implies for natural log
							if(j > 1)
							{
								string temp = (CharArray[j-2].ToString() + CharArray[j-1].ToString());
								if(temp == "ln")
								{

									// "ln" is cut off when it starts the string, or when the
									// character before it is neither a letter nor a space. So
									// "lnx" gives "ln" and then 'x', but "alnx" stays one word.
									if((j <= 2) || !(char.IsLetter(CharArray[j - 3]) || CharArray[j - 3].ToString() == @" "))
									{
										break;
									}
								}
							}//2 chars in word


							TestVarWord += CharArray[j];
							j++;
							// Stops at the end of the array, so the while test never reads past
							// it.
							if(j >= CharArray.Length)
							{
								break;
							}

                        }
                        }

                        // When measuring, the rest of the word is skipped here. When printing, the
                        // same skip happens after the word is drawn, so it occurs exactly once
                        // either way.
                        if(!printIt)
                        {
                            if(!string.IsNullOrEmpty(TestVarWord))
                            {
                                Count2 += TestVarWord.Length - 1;
                            }
                        }

                        //'V8.24: we need to know if we should do char-by-char counting when doing matrix counts or fixed width
                        if(FixedWidth)
                        {
                            // A fixed-width character is drawn a quarter cell in. With
                            // FixedWidthSize 20 it is drawn at X+5, and X then ends 20 further on.
                            X += FixedWidthSize * Convert.ToSingle(0.25);
                        }


                        if(printIt)
                        {
                            // These characters stand for symbols. GalmevexFont has its own glyphs
                            // for them; other fonts build them from overlaid characters in a
                            // fallback font.
                            if((CharArray[Count2].ToString() == "`" | CharArray[Count2].ToString() == "\\" | CharArray[Count2].ToString() == "$") | CharArray[Count2].ToString() == "{" | CharArray[Count2].ToString() == "@" | CharArray[Count2].ToString() == "}")
                            {
                                // GalmevexFont has glyphs for these six characters, so they are
                                // drawn directly.
                                if(Font.Name == "GalmevexFont")
                                {

                                    gr.DrawString(CharArray[Count2].ToString(), Font, whichBrush, X, Y);
                                }
                                else
                                {
                                    // Other fonts build each symbol from overlapping characters in
                                    // Microsoft Sans Serif at the same size.
                                    MWFont newfont = new MWFont("Microsoft Sans Serif", Font.Size);
                                    if(CharArray[Count2].ToString() == @"\")
                                    {
                                        gr.DrawString("+", newfont, whichBrush, X, Y);
                                        gr.DrawString("_", newfont, whichBrush, X, Y - gr.MeasureString("+", newfont).Height * Convert.ToSingle(0.12));
                                    }
                                    else if(CharArray[Count2].ToString() == "`")
                                    {
                                        gr.DrawString("~", newfont, whichBrush, X, Y + gr.MeasureString("~", newfont).Height * Convert.ToSingle(0.125));
                                        MWFont newsmallfont = new MWFont(newfont.FontFamily, newfont.Size * Convert.ToSingle(0.75));
                                        // At size 8 the two small strokes are drawn as lines
                                        // instead of as small "I" glyphs.
                                        if(newfont.Size == 8)
                                        {
                                            gr.DrawLine(new MWPen(whichBrush, 1), Convert.ToSingle(X + gr.MeasureString("~", newfont).Width * 0.48), Convert.ToSingle(Y + gr.MeasureString("i", newfont).Height * 0.38), Convert.ToSingle(X + gr.MeasureString("~", newfont).Width * 0.48), Convert.ToSingle(Y + gr.MeasureString("i", newfont).Height * 0.75));
                                            gr.DrawLine(new MWPen(whichBrush, 1), Convert.ToSingle(X + gr.MeasureString("~", newfont).Width * 0.68), Convert.ToSingle(Y + gr.MeasureString("i", newfont).Height * 0.42), Convert.ToSingle(X + gr.MeasureString("~", newfont).Width * 0.68), Convert.ToSingle(Y + gr.MeasureString("i", newfont).Height * 0.75));
                                        }
                                        else
                                        {
                                            gr.DrawString("I", newsmallfont, whichBrush, X + gr.MeasureString("~", newfont).Width * Convert.ToSingle(0.18), Y + gr.MeasureString("i", newfont).Height * Convert.ToSingle(0.2));
                                            gr.DrawString("I", newsmallfont, whichBrush, X + gr.MeasureString("~", newfont).Width * Convert.ToSingle(0.38), Y + gr.MeasureString("i", newfont).Height * Convert.ToSingle(0.24));
                                        }
                                    }
                                    else if(CharArray[Count2].ToString() == "$")
                                    {
                                        gr.DrawString("=", newfont, whichBrush, X, Y);
                                        gr.DrawString("/", newfont, whichBrush, X + gr.MeasureString("=", newfont).Width * Convert.ToSingle(0.15), Y);
                                    }
                                    else if(CharArray[Count2].ToString() == "{")
                                    {
                                        gr.DrawString("_", newfont, whichBrush, X, Y - gr.MeasureString("+", newfont).Height * Convert.ToSingle(0.4));
                                        gr.DrawString(".", newfont, whichBrush, X + gr.MeasureString("+", newfont).Width * Convert.ToSingle(0.15), Y - gr.MeasureString("+", newfont).Height * Convert.ToSingle(0.1));
                                        gr.DrawString(".", newfont, whichBrush, X + gr.MeasureString("+", newfont).Width * Convert.ToSingle(0.15), Y - gr.MeasureString("+", newfont).Height * Convert.ToSingle(0.4));
                                    }
                                    else if(CharArray[Count2].ToString() == "@")
                                    {
                                        gr.DrawString("=", newfont, whichBrush, X, Y);
                                        gr.DrawString("~", newfont, whichBrush, X, Y);
                                    }
                                    else if(CharArray[Count2].ToString() == "}")
                                    {
                                        gr.DrawLine(new MWPen(whichBrush, 1), X + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 0.2), Y + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 1.05), X + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 0.8), Y + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 1.05));
                                        gr.SmoothingMode = MWSmoothingMode.AntiAlias;
                                        gr.DrawLine(new MWPen(whichBrush, 1), X + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 0.2), Y + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 1.05), X + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 0.8), Y + Convert.ToSingle(gr.MeasureString("_", newfont).Width * 0.4));
                                        gr.SmoothingMode = MWSmoothingMode.None;

                                    }

                                }

                                // currentX and currentY keep the position of the last thing drawn.
                                currentY = Y;
                                currentX = X;
                            }
                            else
                            {
                                // A single character is drawn on its own. A collected word is
                                // drawn as one string, and Count2 then skips its other letters.
                                if(string.IsNullOrEmpty(TestVarWord))
                                {
                                    //'V8.28: new function for this is faster, especially for italics or image generation
                                    gr.DrawString(CharArray[Count2].ToString(), Font, whichBrush, X, Y);
                                }
                                else
                                {
                                    Count2 += TestVarWord.Length - 1;
                                    gr.DrawString(TestVarWord, Font, whichBrush, X, Y);
                                }
                                currentY = Y;
                                currentX = X;
                            }
                        }

                        if(FixedWidth)
                        {
                            // The rest of the fixed-width cell, so each character moves X by
                            // exactly FixedWidthSize.
                            X += FixedWidthSize * Convert.ToSingle(0.75);
                        }
                        else if((CharArray[Count2].ToString() == "`" | CharArray[Count2].ToString() == "\\" | CharArray[Count2].ToString() == "$") | CharArray[Count2].ToString() == "{" | CharArray[Count2].ToString() == "@" | CharArray[Count2].ToString() == "}")
                        {
                            //'V8.24: update font so character inside matrix code is measured correctly

                            if(Font.Name == "GalmevexFont")
                            {
                                // The six symbol characters advance by 0.75 of the measured width.
                                // Other fonts measure the character they were built from, in the
                                // current Font.
                                X += gr.MeasureString(CharArray[Count2].ToString(), Font).Width * Convert.ToSingle(0.75);
                            }
                            else
                            {
                                if(CharArray[Count2].ToString() == @"\")
                                {
                                    X += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.75);
                                }
                                else if(CharArray[Count2].ToString() == "`")
                                {
                                    X += gr.MeasureString("~", Font).Width * Convert.ToSingle(0.75);
                                }
                                else if(CharArray[Count2].ToString() == "$")
                                {
                                    X += gr.MeasureString("=", Font).Width * Convert.ToSingle(0.75);
                                }
                                else if(CharArray[Count2].ToString() == "{")
                                {
                                    X += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.75);
                                }
                                else if(CharArray[Count2].ToString() == "@")
                                {
                                    X += gr.MeasureString("=", Font).Width * Convert.ToSingle(0.75);
                                }
                                else if(CharArray[Count2].ToString() == "}")
                                {
                                    X += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.75);
                                }
                            }
                        }
                        else if(string.IsNullOrEmpty(TestVarWord))
                        {
                            // A single character advances X by 0.75 of its measured width.
                            X += gr.MeasureString(CharArray[Count2].ToString(), Font).Width * Convert.ToSingle(0.75);
                        }
                        else
                        {
                            // A word is measured with the typographic format, then gets a quarter
                            // space after it.
                            X += gr.MeasureString(TestVarWord, Font, 1000, MWStringFormat.GenericTypographic).Width;
                            X += gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.25);

                            
                            // if a function is next to a trig symbol (like sin2x), no space
                            bool nospace = false;
                            // The extra half space after a function name is skipped when the next
                            // character exists and is neither a letter nor a digit. "sin(x)" gets
                            // none, while "sinx" and a name at the end of the string both get it.
                            if (Count2+1 < CharArray.Length && !char.IsLetter (CharArray[Count2+1]) &&!char.IsNumber (CharArray[Count2+1]))
                                nospace=true;

                            if (!nospace)
                            {
                                    if (TestVarWord == "sin"|| TestVarWord =="cos"||TestVarWord == "tan"||TestVarWord == "sec"||TestVarWord == "csc"||TestVarWord == "cot"||TestVarWord == "log"||TestVarWord =="ln")
                                    {
                                            X += gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.5);
                                    }

                                    // same things for hyperbola
                                    else if (TestVarWord == "sinh"|| TestVarWord =="cosh"||TestVarWord == "tanh"||TestVarWord == "sech"||TestVarWord == "csch"||TestVarWord == "coth")
                                    {
                                            X += gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.5);
                                    }

                            }

                        }
                        // currentX follows the advanced pen, even when nothing is printed.
                        currentX = X;


                        if(printIt)
                        {
                            MaxX = Math.Max(MaxX, X);
                        }
                    }
                }
                else
                {
                    // Sets usedInTag again after a symbol handled at the top, so the next
                    // character goes through tag checking.
                    usedInTag = true;
                }
            }
			// The advance is the final X minus the start X, rounded to a whole number. fMatrix
			// uses it as the cell width.
			CurrentDim.X = Convert.ToInt32(X - Convert.ToSingle(CurrentDim.X));
			// The height is taken from saveBottomY, not from the local bottomY.
			CurrentDim.Y = Convert.ToInt32(saveBottomY) - CurrentDim.Y;


			return CurrentDim;
			
		}

		/// <summary>
		/// Returns the input with each character that is not in AllowedKeyString wrapped in
		/// &lt;C&gt;…&lt;c&gt;, and adds an explanation for each one. Allowed phrases and an
		/// allowed opening are not checked.
		/// </summary>
		private string CheckAllowed(string getString)
        {
            string outSt = "";
            // Spaces are removed unless allowSpaces is set, so unless it is set they are never
            // reported.
            if(!allowSpaces)
            {
                outSt = getString.Replace(" ","");
            }
            else
            {
                outSt = getString;
            }

            if(AllowedPhrases.Length > 0)
            {
                string[] Words = null;
                Words = AllowedPhrases.Split(";".ToCharArray());
                for(int Count = 0; Count <= (Words.Length - 1); Count++)
                {
                    // Each allowed phrase is wrapped in K markers, so its characters are skipped
                    // by the check. For "pi" in AllowedPhrases, "2pi" becomes "2<K>pi<k>".
                    outSt = outSt.Replace(Words[Count],"<K>" + Words[Count] + "<k>");
                }
            }

            //'V7.2: check the following takes place only for phrase 1
            string[] Beguns = null;
            // Only the first AllowedBegin entry that the text starts with is skipped, with or
            // without a leading '&'. The loop then stops.
            Beguns = AllowedBegin.Split(";".ToCharArray());
            int NextI = 0;

            string AllowedTagString = AllTagStr + "IK";

            ArrayList InvalidChar = new ArrayList();
            for(int Count = 0; Count <= (Beguns.Length - 1); Count++)
            {
                if(outSt.StartsWith(Beguns[Count]))
                {
                    NextI += Beguns[Count].Length;
                    break;
                }
                if(outSt.StartsWith("&" + Beguns[Count]))
                {
                    NextI += Beguns[Count].Length + 1;
                    break;
                }
            }

            int countBracket = 0;
            for(int Count = NextI; Count <= (outSt.Length - 1); Count++)
            {
                // Only characters missing from AllowedKeyString are looked at further.
                if(AllowedKeyString.IndexOf(outSt[Count]) == -1)
                {
                    bool foundSpecial = false;
                    if((Count > 0 & Count + 1 < outSt.Length))
                    {
                        string TempStr = outSt.ToUpper();
                        // The letter between '<' and '>' is checked in upper case, so the closing
                        // form of a tag is accepted too. A K or k changes the depth only when that
                        // letter is itself absent from AllowedKeyString.
                        if(outSt[Count - 1].ToString() == "<" & outSt[Count + 1].ToString() == ">" & AllowedTagString.IndexOf(TempStr[Count]) > -1)
                        {
                            foundSpecial = true;
                            if(outSt[Count].ToString() == "K")
                            {
                                countBracket += 1;
                            }
                            else if(outSt[Count].ToString() == "k")
                            {
                                countBracket -= 1;
                            }
                        }
                    }

                    // A character is reported only when it is not a tag letter and lies outside
                    // every allowed phrase.
                    if((! foundSpecial) && (countBracket == 0))
                    {
                        // Each reported character adds its own explanation, so a repeated
                        // character is reported each time it appears.
                        AddExplanation(" - The key <C>" + outSt[Count] + "<c> is not recognized in this problem");
                        InvalidChar.Add(Count);
                    }
                }
            }

            for(int Count = 0; Count <= (InvalidChar.Count - 1); Count++)
            {
                // Each earlier pair of inserts adds 6 characters, which is why each later index is
                // shifted by Count*6. "<c>" goes in first, after the character, so the "<C>"
                // insert before it still finds the right index. For "abXdeY", X at 2 becomes
                // "ab<C>X<c>deY", and Y moves from 5 to 11.
                outSt = outSt.Insert(Convert.ToInt32(InvalidChar[Count]) + 1 + Count * 6, "<c>");
                outSt = outSt.Insert(Convert.ToInt32(InvalidChar[Count]) + Count * 6, "<C>");
            }

            // The K markers are removed only after the inserts, because the recorded indices count
            // them.
            outSt = outSt.Replace("<K>","").Replace("<k>","");
            return outSt;
        }

    
	}



}
