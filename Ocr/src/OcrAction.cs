/*
 * Represents one entry of the OCR debug log: a description, the milliseconds elapsed when it was
 * logged, free-form info lines, drawables and an image snapshot with its dimensions. Draw flattens
 * all drawables into line segments for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    public class OcrAction
    {
        public readonly string Description;
        public readonly long Timestamp;
        public readonly List<string> Info;
        public readonly List<IOcrDrawable> Drawables;
        public byte[] Data;
        public int Width;
        public int Height;

        public OcrAction(string desc, long timestamp, params IOcrDrawable[] drawables)
        {
            Description = desc;
            Timestamp = timestamp;
            Info = new List<string>();
            Drawables = drawables.ToList();
        }

        public void UpdateDataArr(byte[] data, int width, int height)
        {
            Data = data;
            Width = width;
            Height = height;
        }

        public List<LineDrawable> Draw()
        {
            List<LineDrawable> lines = new List<LineDrawable>();
            foreach (IOcrDrawable drawable in Drawables)
            {
                lines.AddRange(drawable.Draw());
            }
            return lines;
        }

        public override string ToString()
        {
            // The timestamp is zero-padded to five digits, so 42 ms with "MergeBox" prints as
            // "00042 MergeBox".
            return string.Format("{0:00000} {1}", Timestamp, Description);
        }
    }
}
