// Stand-in for the apps' web service: its SQLite store (users, sign-in tokens, anonymous users,
// folders, problems, solutions, orders). Every value goes in as a parameter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Microsoft.Data.Sqlite;

namespace DataService
{
    public class Store
    {
        readonly string connectionString;
        readonly byte[] salt;

        public Store(string path)
        {
            connectionString = new SqliteConnectionStringBuilder { DataSource = path }.ToString();
            Execute(Table<SyvilinUser>("SyvilinUsers", "MWuserID"));
            Execute(Table<SyvilinFolder>("SyvilinFolders", "ID"));
            Execute(Table<SyvilinProblem>("SyvilinProblems", "ID"));
            Execute(Table<SyvilinSolution>("SyvilinSolutions", "ID"));
            Execute(Table<SyvilinOrder>("SyvilinOrders", null));
            Execute("CREATE TABLE IF NOT EXISTS Tokens (Token TEXT PRIMARY KEY, MWuserID INTEGER, Created TEXT)");
            Execute("CREATE TABLE IF NOT EXISTS AnonUsers (AnonUserId TEXT PRIMARY KEY, userId TEXT, culture TEXT, device TEXT, sourcePath TEXT, Created TEXT)");
            Execute("CREATE TABLE IF NOT EXISTS Settings (Name TEXT PRIMARY KEY, Value TEXT)");
            Execute("INSERT OR IGNORE INTO Settings (Name, Value) VALUES ('salt', @salt)", ("@salt", Convert.ToHexString(RandomNumberGenerator.GetBytes(16))));
            salt = Convert.FromHexString((string)Scalar("SELECT Value FROM Settings WHERE Name = 'salt'"));
        }

        /// <summary>
        /// The password hash: PBKDF2-SHA256 with this store's own salt, so the same value always
        /// gives the same hash here (the Syvilin client compares createHash results).
        /// </summary>
        public string CreateHash(string value)
        {
            return Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(value ?? "", salt, 10000, HashAlgorithmName.SHA256, 32));
        }

        public string IssueToken(int userId)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            Execute("INSERT INTO Tokens (Token, MWuserID, Created) VALUES (@token, @id, @created)", ("@token", token), ("@id", userId), ("@created", DateTime.UtcNow.ToString("o")));
            return token;
        }

        /// <summary>The user a token was issued to, or 0.</summary>
        public int UserOfToken(string token)
        {
            object id = Scalar("SELECT MWuserID FROM Tokens WHERE Token = @token", ("@token", token ?? ""));
            return id == null ? 0 : Convert.ToInt32(id);
        }

        public string AddAnonUser(string userId, string culture, string device, string sourcePath)
        {
            string anonUserId = Guid.NewGuid().ToString();
            Execute("INSERT INTO AnonUsers (AnonUserId, userId, culture, device, sourcePath, Created) VALUES (@anon, @user, @culture, @device, @source, @created)",
                ("@anon", anonUserId), ("@user", userId), ("@culture", culture), ("@device", device), ("@source", sourcePath), ("@created", DateTime.UtcNow.ToString("o")));
            return anonUserId;
        }

        public SyvilinUser User(string where, params (string, object)[] args)
        {
            return Query<SyvilinUser>("SyvilinUsers", where, args).FirstOrDefault() ?? new SyvilinUser();
        }

        public void DeleteUser(int id)
        {
            foreach (string table in new[] { "SyvilinUsers", "Tokens", "SyvilinFolders", "SyvilinProblems", "SyvilinSolutions" })
                Execute("DELETE FROM " + table + " WHERE MWuserID = @id", ("@id", id));
        }

        /// <summary>Inserts the record when its key is 0 (or it has none), else updates it; sets the new key.</summary>
        public T Save<T>(string table, string key, T item)
        {
            PropertyInfo[] members = Members(typeof(T));
            PropertyInfo keyMember = members.FirstOrDefault(m => m.Name == key);
            (string, object)[] args = members.Select(m => ("@" + m.Name, m.GetValue(item))).ToArray();
            if (keyMember == null || Convert.ToInt64(keyMember.GetValue(item)) == 0)
            {
                PropertyInfo[] columns = members.Where(m => m != keyMember).ToArray();
                long id = (long)Scalar("INSERT INTO " + table + " (" + string.Join(", ", columns.Select(m => m.Name)) + ") VALUES (" +
                    string.Join(", ", columns.Select(m => "@" + m.Name)) + "); SELECT last_insert_rowid()", args);
                keyMember?.SetValue(item, Convert.ChangeType(id, keyMember.PropertyType));
            }
            else
            {
                Execute("UPDATE " + table + " SET " + string.Join(", ", members.Where(m => m != keyMember).Select(m => m.Name + " = @" + m.Name)) +
                    " WHERE " + key + " = @" + key, args);
            }
            return item;
        }

        public List<T> Query<T>(string table, string where, params (string, object)[] args) where T : new()
        {
            PropertyInfo[] members = Members(typeof(T));
            List<T> items = new List<T>();
            using SqliteConnection connection = Open();
            using SqliteCommand command = Command(connection, "SELECT * FROM " + table + " WHERE " + where, args);
            using SqliteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                T item = new T();
                foreach (PropertyInfo member in members)
                    member.SetValue(item, FromDb(reader[member.Name], member.PropertyType));
                items.Add(item);
            }
            return items;
        }

        public int Count(string table, string where, params (string, object)[] args)
        {
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + where, args));
        }

        public void Execute(string sql, params (string, object)[] args)
        {
            using SqliteConnection connection = Open();
            using SqliteCommand command = Command(connection, sql, args);
            command.ExecuteNonQuery();
        }

        public object Scalar(string sql, params (string, object)[] args)
        {
            using SqliteConnection connection = Open();
            using SqliteCommand command = Command(connection, sql, args);
            return command.ExecuteScalar();
        }

        SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        static SqliteCommand Command(SqliteConnection connection, string sql, (string, object)[] args)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach ((string name, object value) in args)
                command.Parameters.AddWithValue(name, ToDb(value));
            return command;
        }

        static string Table<T>(string table, string key)
        {
            return "CREATE TABLE IF NOT EXISTS " + table + " (" + string.Join(", ", Members(typeof(T)).Select(m =>
                m.Name == key ? m.Name + " INTEGER PRIMARY KEY AUTOINCREMENT" : m.Name)) + ")";
        }

        static PropertyInfo[] Members(Type type)
        {
            return type.GetProperties().Where(p => p.IsDefined(typeof(DataMemberAttribute))).ToArray();
        }

        static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Enum e: return Convert.ToInt32(e);
                case DateTime d: return d.ToString("o", CultureInfo.InvariantCulture);
                case bool b: return b ? 1 : 0;
                case decimal m: return m.ToString(CultureInfo.InvariantCulture);
                default: return value;
            }
        }

        static object FromDb(object value, Type type)
        {
            if (value is DBNull) return type == typeof(string) ? "" : Activator.CreateInstance(type);
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt32(value));
            if (type == typeof(DateTime)) return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(bool)) return Convert.ToInt64(value) != 0;
            if (type == typeof(decimal)) return decimal.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
