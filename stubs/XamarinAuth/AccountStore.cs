// Stand-in for Xamarin.Auth's AccountStore and Account (the package is not served): accounts are
// kept per service in a file under the personal folder, one "service<TAB>username" line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username)
        {
            Username = username;
        }

        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties);
        }

        public string Username { get; set; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Xamarin.Auth.Accounts"); }
        }

        public static AccountStore Create(Context context)
        {
            return new AccountStore();
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            return ReadLines().Where(l => l[0] == serviceId).Select(l => new Account(l[1])).ToList();
        }

        /// <summary>Saves the account for the service, replacing one with the same username.</summary>
        public void Save(Account account, string serviceId)
        {
            List<string> lines = ReadLines().Where(l => l[0] != serviceId || l[1] != account.Username).Select(l => l[0] + "\t" + l[1]).ToList();
            lines.Add(serviceId + "\t" + account.Username);
            File.WriteAllLines(FilePath, lines);
        }

        static IEnumerable<string[]> ReadLines()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(l => l.Length == 2) : new string[0][];
        }
    }
}
