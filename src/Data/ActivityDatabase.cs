/*
 * Wraps one synchronous SQLite connection over the Activity table, which is created on open if it
 * does not exist. Reads split notifications into a single calendar day and everything earlier,
 * each sorted newest first. Writes either insert a notification or set its Read flag by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraZo.Models;
using SQLite;

namespace PriraZo.Data
{
    /// <summary>
    /// The received notifications, in a SQLite file in the app's data folder.
    /// </summary>
    public class ActivityDatabase
    {
        private readonly SQLiteConnection _database;

        public ActivityDatabase(string dbPath)
        {
            _database = new SQLiteConnection(dbPath);
            _database.CreateTable<Activity>();
        }

        public List<Activity> GetItemsOnDate(DateTime date)
        {
            DateTime start = date.Date;
            // For 5 March at 14:30, start is 5 March 00:00 and end is 6 March 00:00, and end is
            // excluded.
            DateTime end = start.AddDays(1);
            return _database.Table<Activity>().Where(x => x.Date >= start && x.Date < end).OrderByDescending(x => x.Date).ToList();
        }

        public List<Activity> GetItemsBeforeDate(DateTime date)
        {
            DateTime start = date.Date;
            // Only items strictly before that day's midnight are returned, so the given day's
            // items never appear here.
            return _database.Table<Activity>().Where(x => x.Date < start).OrderByDescending(x => x.Date).ToList();
        }

        public int SaveItem(Activity item)
        {
            return _database.Insert(item);
        }

        public int UpdateReadCheckbox(int id, bool read)
        {
            // An ID that matches no row updates nothing and returns 0.
            return _database.Execute("UPDATE Activity SET Read = ? WHERE ID = ?", read, id);
        }
    }
}
