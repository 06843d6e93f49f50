using System;
using SQLite;

namespace PriraZo.Models
{
    /// <summary>
    /// A push notification the device received, kept in the activity database.
    /// </summary>
    public class Activity
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public DateTime Date { get; set; }

        public bool Read { get; set; }
    }
}
