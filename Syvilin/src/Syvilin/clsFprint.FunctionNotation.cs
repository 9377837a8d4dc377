/*
 * Builds function-notation text and hands it to fControl: plain input becomes "f(input)",
 * "name,arg" becomes "name(arg)", and "fogmode" input is split on the letter o, emitting each
 * piece with a smaller, shifted "o" between pieces.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;


namespace Syvilin
{
    public partial class clsFprint
    {
        private void fOfX(string getString, bool printIt)
        {
            if (getString.IndexOf(",") == -1)
            {
                fControl("f(" + getString + ")", printIt, false);
            }
            else
            {
                string[] parts = getString.Split(",".ToCharArray());
                // The input is "name,argument"; only parts[0] and parts[1] are read, so text after a
                // second comma is dropped.
                if (parts[0] == "fogmode")
                {
                    string[] functions = null;
                    // For "fogmode,gof" this yields "g" and "f", so fControl receives g, o, f in
                    // turn.
                    functions = parts[1].Split("o".ToCharArray());
                    for (int i = 0; i <= functions.Length - 1; i++)
                    {
                        fControl(functions[i], printIt, false);
                        if (i < functions.Length - 1)
                        {
                            MWFont savedFont = Font;
                            // The separator uses three quarters of the current size, and the
                            // offsets below are measured with that smaller font.
                            Font = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.75));
                            X += gr.MeasureString("o", Font).Width * Convert.ToSingle(0.3);
                            Y += gr.MeasureString("o", Font).Height * Convert.ToSingle(0.05);
                            fControl("o", printIt, false);
                            // Undoes the 5% downward shift so later pieces keep the original Y.
                            Y -= gr.MeasureString("o", Font).Height * Convert.ToSingle(0.05);
                            X += gr.MeasureString("o", Font).Width * Convert.ToSingle(0.2);

                            // Restoring the saved font stops the reduced size reaching the next
                            // piece.
                            Font = savedFont;
                        }
                    }
                }
                else
                {
                    fControl(parts[0] + "(" + parts[1] + ")", printIt, false);
                }
            }
        }
    }
}
