/*
 * Stores JSON text rows in a local SQLite database through clsSQLiteDatabase, with one two-column
 * table per logical table name. SubProcessData creates the table on demand and then inserts,
 * deletes or selects; selection and deletion filter rows in memory by comparing JSON fields with
 * given values as invariant strings. Calls on one instance are serialized by locking the shared
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using PeldaVia.Class;

namespace PeldaVia.Public
{
    public static class ModLibSQLite
    {
    }

    /// <summary>
    /// Local store of JSON rows: each logical table ("Setting", "Login", "Cart", "OfflineData", ...) is one SQLite table
    /// (intRunningNo, varJsonData). Running numbers are unique over all tables, so a row can be deleted by its number alone.
    /// </summary>
    public class clsSQLiteDatabase
    {
        private readonly SQLiteConnection sqlConnection;

        public clsSQLiteDatabase(SQLiteConnection sqlConnectionPass)
        {
            sqlConnection = sqlConnectionPass;
        }

        #region Function
        public List<clsGeneralDBModel> SubProcessData(ModLibVariable.EnmQueryType enmQueryType, string varTableName, string varJsonData = null,
            ObservableCollection<string> varColumns = null, ObservableCollection<object> varData = null, object objParameter = null, int intRetrieveTop = 0, int intPageNum = 0)
        {
            // The lock serializes all users of this connection and keeps each insert together with
            // the last_insert_rowid read that follows it.
            lock (sqlConnection)
            {
                // The name is quoted, so any table name is accepted as an identifier, not as SQL.
                string varTable = FntQuoteName(varTableName);
                if (enmQueryType == ModLibVariable.EnmQueryType.DROPTABLE)
                {
                    sqlConnection.Execute("DROP TABLE IF EXISTS " + varTable);
                    return new List<clsGeneralDBModel>();
                }
                // Creating the table on every call lets selects and deletes on a table that was
                // never written return an empty list instead of failing.
                sqlConnection.Execute("CREATE TABLE IF NOT EXISTS " + varTable + " (intRunningNo INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, varJsonData TEXT)");
                switch (enmQueryType)
                {
                    case ModLibVariable.EnmQueryType.Insert:
                    case ModLibVariable.EnmQueryType.Insert_Query:
                        if (varJsonData == null)
                        {
                            return new List<clsGeneralDBModel>();
                        }
                        // The number is one more than the highest sequence of any AUTOINCREMENT
                        // table, so numbers stay unique across tables: with Setting at 5 and Cart
                        // at 7, the next Setting row gets 8. A null JSON inserts nothing.
                        sqlConnection.Execute("INSERT INTO " + varTable + " (intRunningNo, varJsonData) VALUES ((SELECT IFNULL(MAX(seq), 0) + 1 FROM sqlite_sequence), ?)", varJsonData);
                        return sqlConnection.Query<clsGeneralDBModel>("SELECT * FROM " + varTable + " WHERE intRunningNo = last_insert_rowid()");
                    case ModLibVariable.EnmQueryType.Delete:
                    case ModLibVariable.EnmQueryType.BulkDelete:
                        // Rows are matched like a select and removed one at a time by running
                        // number; with no filter columns every row of the table is deleted, and
                        // the deleted rows are returned.
                        List<clsGeneralDBModel> lstDelete = FntSelect(varTable, varColumns, varData);
                        foreach (clsGeneralDBModel cls in lstDelete)
                        {
                            sqlConnection.Execute("DELETE FROM " + varTable + " WHERE intRunningNo = ?", cls.intRunningNo);
                        }
                        return lstDelete;
                    default:
                        List<clsGeneralDBModel> lstSelect = FntSelect(varTable, varColumns, varData);
                        // Paging counts pages from 1: top 10, page 3 skips 20 and takes 10; page 0
                        // or 1 starts at the first row; top 0 returns everything.
                        return intRetrieveTop > 0 ? lstSelect.Skip(Math.Max(intPageNum - 1, 0) * intRetrieveTop).Take(intRetrieveTop).ToList() : lstSelect;
                }
            }
        }

        public void SubDeleteWithPrimaryKey(long intRunningNo)
        {
            lock (sqlConnection)
            {
                // Every table whose schema mentions varJsonData is searched; the global uniqueness
                // of running numbers means at most one row goes.
                foreach (string varTable in sqlConnection.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND sql LIKE '%varJsonData%'"))
                {
                    sqlConnection.Execute("DELETE FROM " + FntQuoteName(varTable) + " WHERE intRunningNo = ?", intRunningNo);
                }
            }
        }

        private List<clsGeneralDBModel> FntSelect(string varTable, ObservableCollection<string> varColumns, ObservableCollection<object> varData)
        {
            // All rows are read in running-number order and filtered in memory, since the match is
            // on fields inside the JSON text.
            return sqlConnection.Query<clsGeneralDBModel>("SELECT * FROM " + varTable + " ORDER BY intRunningNo")
                .Where(cls => FntIsMatch(cls.varJsonData, varColumns, varData)).ToList();
        }

        /// <summary>
        /// All listed columns must match (AND); null column names are ignored and a missing value
        /// in varData counts as null.
        /// </summary>
        private static bool FntIsMatch(string varJsonData, ObservableCollection<string> varColumns, ObservableCollection<object> varData)
        {
            if (varColumns == null || varColumns.Count == 0)
            {
                return true;
            }
            // Dates are kept as their original text so they compare with strings as stored; JSON
            // that is not an object makes every field null.
            JObject jRow = varJsonData == null ? null : JsonConvert.DeserializeObject<JToken>(varJsonData, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) as JObject;
            for (int i = 0; i < varColumns.Count; i++)
            {
                if (varColumns[i] == null)
                {
                    continue;
                }
                JToken jValue = jRow?[varColumns[i]];
                // Scalars compare by invariant text, so JSON 5 matches 5 or "5", and true matches
                // true as "True"; arrays and objects compare by their JSON text.
                string varValue = jValue == null || jValue.Type == JTokenType.Null ? null
                    : (jValue is JValue ? Convert.ToString(((JValue)jValue).Value, CultureInfo.InvariantCulture) : jValue.ToString());
                object objData = varData != null && i < varData.Count ? varData[i] : null;
                // Convert.ToString turns a null filter value into "", so a JSON empty string
                // matches a null filter, and the second test lets a missing or JSON-null field
                // match it too.
                if (varValue != Convert.ToString(objData, CultureInfo.InvariantCulture) && !(varValue == null && objData == null))
                {
                    return false;
                }
            }
            return true;
        }

        private static string FntQuoteName(string varName)
        {
            // Embedded double quotes are doubled: Cart becomes "Cart" and a"b becomes "a""b".
            return "\"" + varName.Replace("\"", "\"\"") + "\"";
        }
        #endregion
    }
}
