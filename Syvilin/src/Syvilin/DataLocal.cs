/*
 * Creates, checks and deletes the local SQLite file. getConnection creates the file and its
 * SyvilinUsers table when the file is missing. When verification is on and the stored table text
 * differs from the expected statement, it deletes the file and builds it again. migrateData runs
 * the same check first; when it fails, it reads the local user through
 * SyvilinUser.getLocalUser(false) and saves it again. verifyDatabase and getConnection each hold
 * their own copy of the CREATE statement, and the check only passes while both copies match
 * exactly.
 */
using System;
using System.IO;
using Android.Content;
using Mono.Data.Sqlite;

namespace Syvilin
{
	/// <summary>
	/// Owns the local SQLite file Syvilin.db in the personal folder, which holds one table of
	/// users.
	/// </summary>
	public static class DataLocal{
		/// <summary>
		/// Acts only when the file exists and fails the check; a missing file is left for
		/// getConnection to create.
		/// </summary>
		public static void migrateData() {
		    string path = System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal ), "Syvilin.db" );
            bool dbExists = System.IO.File.Exists( path );
            if ( dbExists && verifyDatabase( path ) == false ) {
                SyvilinUser user = SyvilinUser.getLocalUser(false);
                user.save();
            }
		}

		/// <summary>
		/// Deleting a file that is already absent is skipped; the next getConnection call creates a
		/// fresh, empty table.
		/// </summary>
		public static void deleteDatabase()
		{
			string dbName = "Syvilin.db";
            string path = System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal ), dbName );
            bool dbExists = System.IO.File.Exists( path );
			if (dbExists) { System.IO.File.Delete( path ); }
		}

		/// <summary>
		/// The argument is a full file path, not a bare name, since it goes straight into the
		/// connection's data source.
		/// </summary>
		private static bool verifyDatabase( string dbName ) {
			var isCorrect = false;
			string query = "CREATE TABLE SyvilinUsers (" +
				"MWemail TEXT NULL, " +
				"MWpassword TEXT NULL, " +
				"MWfirstName TEXT NULL, " +
				"MWlastName TEXT NULL, " +
				"MWuserID INTEGER NULL, " +
				"MWSubscriptionType INTEGER NULL, " +
				"MWSubscriptionSource INTEGER NULL, " +
				"MWSubscriptionID TEXT NULL, " +
				"MWSubscriptionEndDate TEXT NULL, " +
				"MWlastLogin TEXT NULL, " +
				"MWtodayLogins INTEGER NULL, " +
				"MWadmin INTEGER NULL, " +
				"MWadminMonthly INTEGER NULL, " +
				"MWadminAnnual INTEGER NULL, " +
				"MWstudent INTEGER NULL, " +
				"MWadminID INTEGER NULL, " +
				"MWusedPromo TEXT NULL, " +
				"MWstudentStepAccess INTEGER NULL, " +
				"MWsignupDate TEXT NULL, " +
				"MWaffiliateCode TEXT NULL, " +
				"MWtotalMobileLogins INTEGER NULL, " +
				"MWstepDetail INTEGER NULL, " +
				"MWexampleDifficulty INTEGER NULL, " +
				"MWroundVar INTEGER NULL, " +
				"FBID INTEGER NULL, " +
				"MWAnonUserID TEXT NULL" +
				")";
			SqliteConnection conn = new SqliteConnection("Data Source=" + dbName);
			conn.Open();
			SqliteCommand command = conn.CreateCommand();
			// SQLite keeps the original CREATE text of each table in sqlite_master, and this reads
			// it back for comparison.
			command.CommandText = "SELECT sql FROM sqlite_master WHERE type='table' AND NAME = 'SyvilinUsers'";
			command.CommandType = System.Data.CommandType.Text;
			SqliteDataReader reader = command.ExecuteReader();
			// The comparison is exact string equality, so any change in spacing, column order or
			// type fails it. A file with no SyvilinUsers table makes Read return false, which also
			// counts as a failed check.
			if( reader.Read() && reader.GetString( 0 ) == query ) { isCorrect = true; }
            conn.Close();
			return isCorrect;
		}
		
		/// <summary>
		/// Returns the connection unopened, so callers open it themselves. The table is created
		/// here only when the file is new or was just rebuilt.
		/// </summary>
		public static SqliteConnection getConnection( bool verifydb = true ) {
		    string path = System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal ), "Syvilin.db" );
            bool dbExists = System.IO.File.Exists( path );
            if ( !dbExists ) {
                SqliteConnection.CreateFile( path );
            } else if ( verifydb && verifyDatabase( path ) == false ) {
                System.IO.File.Delete( path );
                SqliteConnection.CreateFile( path );
                dbExists = false;
            }
            SqliteConnection conn = new SqliteConnection( "Data Source=" + path );
		    // The connection is opened and closed here only to run CREATE TABLE; the returned
		    // object is closed again.
		    if ( !dbExists ) {
    		    conn.Open();
    			SqliteCommand command = conn.CreateCommand();
    			string query = "CREATE TABLE SyvilinUsers (" +
                    "MWemail TEXT NULL, " +
                    "MWpassword TEXT NULL, " +
                    "MWfirstName TEXT NULL, " +
                    "MWlastName TEXT NULL, " +
                    "MWuserID INTEGER NULL, " +
                    "MWSubscriptionType INTEGER NULL, " +
                    "MWSubscriptionSource INTEGER NULL, " +
                    "MWSubscriptionID TEXT NULL, " +
                    "MWSubscriptionEndDate TEXT NULL, " +
                    "MWlastLogin TEXT NULL, " +
                    "MWtodayLogins INTEGER NULL, " +
                    "MWadmin INTEGER NULL, " +
                    "MWadminMonthly INTEGER NULL, " +
                    "MWadminAnnual INTEGER NULL, " +
                    "MWstudent INTEGER NULL, " +
                    "MWadminID INTEGER NULL, " +
                    "MWusedPromo TEXT NULL, " +
                    "MWstudentStepAccess INTEGER NULL, " +
                    "MWsignupDate TEXT NULL, " +
                    "MWaffiliateCode TEXT NULL, " +
                    "MWtotalMobileLogins INTEGER NULL, " +
                    "MWstepDetail INTEGER NULL, " +
                    "MWexampleDifficulty INTEGER NULL, " +
                    "MWroundVar INTEGER NULL, " +
                    "FBID INTEGER NULL, " +
                    "MWAnonUserID TEXT NULL" +
                    ")";
    			command.CommandText = query;
    			command.CommandType = System.Data.CommandType.Text;
    			command.ExecuteNonQuery();
                conn.Close();
		    }
            return conn;
		}
	}
}
