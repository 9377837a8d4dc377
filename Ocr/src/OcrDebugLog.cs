/*
 * Records a sequence of OcrActions timestamped by a stopwatch started at construction, beginning
 * from a copy of the page's pixel data. Each new action shares the image array of the previous
 * entry, or the initial copy, so the image only changes when ChangeDataArr attaches a new array to
 * the latest entry, which later entries then inherit.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Ocr
{
    public class OcrDebugLog
    {
        private List<OcrAction> _logEntries;
        private Stopwatch _stopwatch;
        private byte[] _data;
        private int _width;
        private int _height;

        public OcrDebugLog(PageImage pi)
        {
            _data = (byte[])pi.Data.Clone();
            _width = pi.Width;
            _height = pi.Height;
            _stopwatch = Stopwatch.StartNew();
            _logEntries = new List<OcrAction>();
        }

        public OcrAction Log(string desc, params IOcrDrawable[] drawables)
        {
            OcrAction action = new OcrAction(desc, _stopwatch.ElapsedMilliseconds, drawables);
            action.Data = _logEntries.Count == 0 ? _data : _logEntries.Last().Data;
            action.Width = _width;
            action.Height = _height;
            _logEntries.Add(action);
            return action;
        }

        public void ChangeDataArr(byte[] data, int width, int height)
        {
            if (data == null)
            {
                return;
            }
            _width = width;
            _height = height;
            // At least one action must have been logged first, since the new array is attached to
            // the last entry.
            _logEntries.Last().UpdateDataArr(data, width, height);
            _data = data;
        }

        public List<OcrAction> GetActions()
        {
            return _logEntries.ToList();
        }
    }
}
