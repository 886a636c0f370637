/*
 * Wraps a single SQLite connection, obtained from the platform through Xamarin.Forms
 * DependencyService, and offers table creation plus insert and query calls for sent and received
 * log records. Every method uses the same static connection, and the instance returned by Current
 * holds no state of its own. The two log tables must exist, via CreateAllTables, before the insert
 * and query calls can use them.
 */
using ZendeTix.Core.Interface;
using ZendeTix.Shared.Model;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ZendeTix.Shared.Helpers
{
    public class SqliteHelper
    {
        private static SqliteHelper baseSqlite;
        public static SqliteHelper Current
        {
            get { return baseSqlite ?? (baseSqlite = new SqliteHelper()); }
        }

        private static readonly SQLiteConnection db;

        /// <summary>
        /// A static constructor runs once, before the type is first used, so the platform
        /// connection is fetched once and shared by all calls.
        /// </summary>
        static SqliteHelper()
        {
            if (db == null)
            {
                db = DependencyService.Get<ISQLite>().GetConnection();
            }
        }

        public void CreateAllTables()
        {
            try
            {
                // Creates both log tables from their model classes. Any failure is reported to App
                // Center Crashes and swallowed, so the caller gets no exception even when the
                // tables were not created.
                db.CreateTables<LogSendModel, LogReceivedModel>();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public List<LogSendModel> QueryLogSends(int pageIndex, int pageSize)
        {
            // pageIndex is 1-based and rows come newest first by CreateTime. For example,
            // pageIndex 3 with pageSize 20 skips 40 rows and returns up to 20.
            return db.Table<LogSendModel>().OrderByDescending(a => a.CreateTime).Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }

        public List<LogSendModel> QueryLastLogSends(int lastSendId)
        {
            // Returns every record whose Id is above the given one, which fetches rows added since
            // the last seen Id. No ordering is applied.
            return db.Table<LogSendModel>().Where(a => a.Id > lastSendId).ToList();
        }

        public int InsertLogSend(LogSendModel model)
        {
            // Passes on the value of sqlite-net's Insert, the number of rows added.
            return (db.Insert(model));
        }
        public List<LogReceivedModel> QueryLogReceiveds(int pageIndex, int pageSize)
        {
            return db.Table<LogReceivedModel>().OrderByDescending(a=>a.CreateTime).Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }

        public List<LogReceivedModel> QueryLastLogReceiveds(int lastReceivedId)
        {
            return db.Table<LogReceivedModel>().Where(a => a.Id > lastReceivedId).ToList();
        }

        public int InsertLogReceived(LogReceivedModel model)
        {
            return (db.Insert(model));
        }
    }
}
