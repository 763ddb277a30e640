using SQLite;

namespace PeldaVia.Class
{
    /// <summary>One row of a table of the local JSON store.</summary>
    public class clsGeneralDBModel
    {
        /// <summary>
        /// SQLite assigns this key on insert, so new rows need no value.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long intRunningNo { get; set; }
        public string varJsonData { get; set; }
    }
}
