namespace Solver
{
    /// <summary>
    /// Special characters of the solver format.
    /// </summary>
    public static class ProbChr
    {
        /// <summary>Opens a base or subscript, as in log「2」(x) or x「1」.</summary>
        public const string OPENBASE = "「";
        public const string CLOSEBASE = "」";
        /// <summary>
        /// A question mark standing as an unknown; the plain "?" serves as a split mark in the
        /// code, so the unknown is kept as a full-width one until cleanIt shows it as "?".
        /// </summary>
        public const string QMARK = "？";
        /// <summary>
        /// The characters read as variables: the ones AlgStr.isVariable accepts (letters except
        /// the scientific "E", "`" for pi, the Greek letters, QMARK, and the subvariable marks
        /// 8 to 13).
        /// </summary>
        public const string VARIABLES = "abcdefghijklmnopqrstuvwxyzABCDFGHIJKLMNOPQRSTUVWXYZ`θαßΓδεμτσ" + QMARK + "\b\t\n\v\f\r";
    }
}
