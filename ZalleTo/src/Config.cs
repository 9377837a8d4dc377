/*
 * Stores string settings as key–value rows in the local ConfigLocal table through
 * DataLocalHelper's shared connection: Set updates an existing row or inserts a new one, and Get
 * reads it back.
 */
namespace ZalleTo
{
    public class Config
    {
        public const string TableName = "ConfigLocal";

        /// <summary>
        /// A missing key yields an empty string, just as a stored empty value does, so the two
        /// cannot be told apart.
        /// </summary>
        public static string Get(string key)
        {
            string returnVal = "";
            ConfigLocal cl = DataLocalHelper.GetConnection().Find<ConfigLocal>(x => x.Key == key);
            if (cl != null)
            {
                returnVal = cl.Value;
            }

            return returnVal;
        }

        public static void Set(string key, string value)
        {
            var sqliteCon = DataLocalHelper.GetConnection();
            ConfigLocal cl = sqliteCon.Find<ConfigLocal>(x => x.Key == key);
            if (cl == null)
            {
                sqliteCon.Insert(new ConfigLocal() { Key = key, Value = value });
            }
            else
            {
                cl.Value = value;
                sqliteCon.Update(cl);
            }
        }

        /// <summary>
        /// Runs from DataLocalHelper.GetConnection after the tables are created, and seeds subject
        /// only when it is missing or empty.
        /// </summary>
        public static void Init()
        {
            if (string.IsNullOrEmpty(Config.Get("subject")))
            {
                Config.Set("subject", "Algebra");
            }
        }
    }
}
