// Stand-in for Mono.Data.Sqlite (not served): a thin shim handing on to Microsoft.Data.Sqlite,
// with the members Syvilin's local store uses. Like Mono's provider it keeps no connection pool,
// so a closed connection leaves the database file free to delete.
using System;
using System.Data;
using System.IO;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Unlike Mono's SqliteConnection, which derives from DbConnection and so is disposable, this
    /// class has no Dispose and cannot stand in a using statement; callers must call Close
    /// themselves.
    /// </summary>
    public class SqliteConnection
    {
        readonly Microsoft.Data.Sqlite.SqliteConnection connection;

        public SqliteConnection(string connectionString)
        {
            connection = new Microsoft.Data.Sqlite.SqliteConnection(connectionString + ";Pooling=False");
        }

        /// <summary>Creates an empty database file.</summary>
        public static void CreateFile(string databaseFileName)
        {
            File.Create(databaseFileName).Close();
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public SqliteCommand CreateCommand()
        {
            return new SqliteCommand(connection.CreateCommand());
        }
    }

    public class SqliteCommand
    {
        readonly Microsoft.Data.Sqlite.SqliteCommand command;

        internal SqliteCommand(Microsoft.Data.Sqlite.SqliteCommand command)
        {
            this.command = command;
        }

        public string CommandText
        {
            get { return command.CommandText; }
            set { command.CommandText = value; }
        }

        public CommandType CommandType
        {
            get { return command.CommandType; }
            set { command.CommandType = value; }
        }

        /// <summary>
        /// This hands out Microsoft.Data.Sqlite's own parameter collection, where Mono's property
        /// is typed as Mono's SqliteParameterCollection.
        /// </summary>
        public Microsoft.Data.Sqlite.SqliteParameterCollection Parameters
        {
            get { return command.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return command.ExecuteScalar();
        }

        public SqliteDataReader ExecuteReader()
        {
            return new SqliteDataReader(command.ExecuteReader());
        }
    }

    public class SqliteDataReader
    {
        readonly Microsoft.Data.Sqlite.SqliteDataReader reader;

        internal SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public int FieldCount
        {
            get { return reader.FieldCount; }
        }

        /// <summary>The column's value: Int64 for integers, string for text, DBNull for NULL.</summary>
        public object this[int i]
        {
            get { return reader.GetValue(i); }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public string GetName(int i)
        {
            return reader.GetName(i);
        }

        public string GetString(int i)
        {
            return reader.GetString(i);
        }

        public void Close()
        {
            reader.Close();
        }
    }
}
