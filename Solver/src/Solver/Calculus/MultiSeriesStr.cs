/*
 * Splits text holding several series, each closed by "<a>", into SeriesStr objects that are built
 * once and then cached. It gives access to them by index, and gives the text of the series that
 * follow a given one.
 */
namespace Solver.Calculus
{
    using System.Collections.ObjectModel;

    internal class MultiSeriesStr
    {
        #region Fields

        /// <summary>
        /// Filled by the first getSeriesAll call and reused after that, so later changes to str do
        /// not rebuild it.
        /// </summary>
        private SeriesStr[] _getSeriesAll;

        public string str;

        private bool didGetSeriesAll;

        #endregion

        #region Constructors and Destructors

        public MultiSeriesStr(string ins)
        {
            this.str = ins;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// This functions returns the nth (which parameter) series. The other functions will account for multiple series!
        /// </summary>
        /// <param name="which">
        /// Which series to return
        /// </param>
        /// <returns>
        /// The series object
        /// </returns>
        public SeriesStr getSeriesAll(int which)
        {
            SeriesStr[] all = this.getSeriesAll();
            // An index outside the array gives a SeriesStr of the empty string rather than an
            // exception.
            if (which >= 0 && which <= all.Length - 1)
            {
                return all[which];
            }

            return new SeriesStr(string.Empty);
        }

        public SeriesStr[] getSeriesAll()
        {
            if (!this.didGetSeriesAll)
            {
                Collection<string> SeriesAll = this.baseGetSeriesAllStr();

                this._getSeriesAll = new SeriesStr[SeriesAll.Count - 1 + 1];

                for (int i = 0; i <= SeriesAll.Count - 1; i++)
                {
                    var ser = new SeriesStr(SeriesAll[i]);

                    this._getSeriesAll[i] = ser;
                }

                this.didGetSeriesAll = true;
            }

            return this._getSeriesAll;
        }

        #endregion

        #region Methods

        private Collection<string> baseGetSeriesAllStr()
        {
            var mySeriesAll = new Collection<string>();
            // Each "<a>" becomes '?', a trailing one is trimmed so that no empty last piece
            // appears, and "<a>" is put back on every piece. "A<a>B<a>" gives "A<a>" and "B<a>".
            // An empty str still yields one piece, "<a>".
            string[] StrA = this.str.Replace("<a>", "?").TrimEnd('?').Split('?');

            foreach (string s in StrA)
            {
                mySeriesAll.Add(s + "<a>");
            }

            return mySeriesAll;
        }

        public string getRemainingSeries(SeriesStr startTerm)
        {
            bool pass = false;
            string val = string.Empty;

            foreach (SeriesStr ser in this.getSeriesAll())
            {
                // Matching is by reference, so startTerm must come from the cached array. If it is
                // not found, the result is empty.
                if (ReferenceEquals(ser, startTerm))
                {
                    pass = true;
                }
                else if (pass)
                {
                    val += ser.Str;
                }
            }

            return val;
        }

        #endregion
    }
}
