namespace Solver
{
    public static class ProbChr
    {
        public const string OPENBASE = "「";
        public const string CLOSEBASE = "」";
        public const string QMARK = "？";
        public const string VARIABLES = "abcdefghijklmnopqrstuvwxyzABCDFGHIJKLMNOPQRSTUVWXYZ`θαßΓδεμτσ" + QMARK;
    }
}
