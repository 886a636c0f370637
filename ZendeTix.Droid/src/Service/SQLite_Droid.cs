using System;
using System.IO;
using SQLite;
using ZendeTix.Core.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.SQLite_Droid))]
namespace ZendeTix.Droid.Service
{
    /// <summary>
    /// The app's database, in its personal folder.
    /// </summary>
    public class SQLite_Droid : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            // Each call opens a new connection to the same database file. Callers decide how long
            // to keep it.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ZendeTix.db3");
            return new SQLiteConnection(path);
        }
    }
}
