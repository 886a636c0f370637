// Stand-in for the Xamarin.Auth package (not served here): accounts kept in accounts.json under
// $ZENDETIX_HOME (default ~/.zendetix), per service name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    /// <summary>
    /// This stub's Account keeps only Username and Properties; Xamarin.Auth's Account also carries
    /// a Cookies container.
    /// </summary>
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        public static AccountStore Create() => new AccountStore();

        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("ZENDETIX_HOME")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zendetix"), "accounts.json");

        class Stored
        {
            public string Service { get; set; }
            public Account Account { get; set; }
        }

        static List<Stored> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<List<Stored>>(File.ReadAllText(FilePath))
            : new List<Stored>();

        static void Write(List<Stored> all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // The accounts are written as plain JSON text, whereas Xamarin.Auth keeps them in the
            // platform's protected store (the iOS Keychain, a password-protected keystore on
            // Android).
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId) =>
            Load().Where(s => s.Service == serviceId).Select(s => s.Account).ToList();

        public void Save(Account account, string serviceId)
        {
            var all = Load();
            all.RemoveAll(s => s.Service == serviceId && s.Account.Username == account.Username);
            all.Add(new Stored { Service = serviceId, Account = account });
            Write(all);
        }

        public void Delete(Account account, string serviceId)
        {
            var all = Load();
            all.RemoveAll(s => s.Service == serviceId && s.Account.Username == account?.Username);
            Write(all);
        }
    }
}
