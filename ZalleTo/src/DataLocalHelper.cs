/*
 * Defines the three tables of the on-device SQLite store as sqlite-net classes whose attributes
 * set keys and column lengths, and manages the one shared connection to it. GetConnection opens
 * the database lazily, keeps it in Globals.localconn, creates any missing tables and then runs
 * Config.Init; every later call returns the same connection. DeleteDB drops all three tables and
 * clears the global, so the next GetConnection starts again from empty tables.
 */
using System;

using SQLite;
using Xamarin.Forms;

namespace ZalleTo
{
    public class ConfigLocal
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class SyvilinUserLocal
    {
        /// <summary>
        /// SQLite does not enforce declared text lengths, so MaxLength shapes only the column
        /// declaration.
        /// </summary>
        [MaxLength(50)]
        public string MWemail { get; set; }
        [MaxLength(50)]
        public string MWpassword { get; set; }
        [MaxLength(50)]
        public string MWfirstName { get; set; }
        [MaxLength(50)]
        public string MWlastName { get; set; }
        [PrimaryKey]
        public int MWuserID { get; set; }
        public short MWSubscriptionType { get; set; }
        public DateTime MWSubscriptionEndDate { get; set; }
        public DateTime MWlastLogin { get; set; }
        public int MWtodayLogins { get; set; }
        public short MWadmin { get; set; }
        public short MWadminMonthly { get; set; }
        public short MWadminAnnual { get; set; }
        public bool MWstudent { get; set; }
        public int MWadminID { get; set; }
        public string MWusedPromo { get; set; }
        public bool MWstudentStepAccess { get; set; }
        public DateTime MWsignupDate { get; set; }
        [MaxLength(50)]
        public string MWaffiliateCode { get; set; }
        public int MWtotalMobileLogins { get; set; }
        public short MWstepDetail { get; set; }
        public short MWexampleDifficulty { get; set; }
        public short MWroundVar { get; set; }
        public long FBID { get; set; }
        public string MWsignupDevice { get; set; }
        public short MWSubscriptionSource { get; set; }
        public string MWSubscriptionID { get; set; }
        public bool MWunsubscribe { get; set; }
        [MaxLength(255)]
        public string MWAnonUserID { get; set; }
        public int MWtestID { get; set; }
        public string Token { get; set; }
    }

    public class SyvilinSolutionsLocal
    {
        /// <summary>
        /// LocalID is the auto-numbered local key; ID carries no unique constraint, so more than
        /// one row may hold the same ID.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int LocalID { get; set; }
        public long ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int MWuserID { get; set; }
        [MaxLength(50)]
        public string Subject { get; set; }
        public int TopicID { get; set; }
        public string TopicText { get; set; }
        public string ProblemText { get; set; }
        public string LatexText { get; set; }
        [MaxLength(50)]
        public string Device { get; set; }
        public bool Error { get; set; }
        public short Rating { get; set; }
        [MaxLength(255)]
        public string Comments { get; set; }
        public string Culture { get; set; }
        public bool StepByStep { get; set; }
        [MaxLength(255)]
        public string AnonUserID { get; set; }
        public int MoreStepsClicks { get; set; }
        public string Version { get; set; }
        public string Answer { get; set; }
        public bool SyncLock { get; set; }
        public bool ForceSync { get; set; }
    }

    public static class DataLocalHelper
    {
        public static SQLiteConnection GetConnection()
        {
            // The connection is built only while the global is null; the final true argument makes
            // sqlite-net store DateTime values as ticks.
            if (Globals.localconn == null)
            {
                // FullMutex opens the connection in the serialized threading mode.
                var sqliteCon = new SQLiteConnectionWithLock(new SQLiteConnectionString(Settings.GetDBPath(), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true));
                // The global must be set before Config.Init runs, because Init calls Config.Get,
                // which calls GetConnection again; with the field already set, that inner call
                // returns this connection instead of opening another and recursing.
                Globals.localconn = sqliteCon;

                sqliteCon.CreateTable<ConfigLocal>();
                sqliteCon.CreateTable<SyvilinUserLocal>();
                sqliteCon.CreateTable<SyvilinSolutionsLocal>();

                Config.Init();
            }

            return Globals.localconn;
        }

        public static void DeleteDB()
        {
            // If no connection is open yet, this first creates the tables and seeds config, only
            // to drop them.
            var sqliteCon = GetConnection();
            sqliteCon.DropTable<ConfigLocal>();
            sqliteCon.DropTable<SyvilinUserLocal>();
            sqliteCon.DropTable<SyvilinSolutionsLocal>();
            // Clearing the global makes the next GetConnection open a new connection, recreate
            // empty tables and reseed the default subject.
            Globals.localconn = null;
        }
    }
}
