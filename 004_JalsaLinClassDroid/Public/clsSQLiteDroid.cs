using System.IO;
using JalsaLin.Class.Droid.Public;
using PeldaVia.Interface;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(clsSQLiteDroid))]
namespace JalsaLin.Class.Droid.Public
{
    /// <summary>
    /// The app's SQLite database, a file in the app's files folder
    /// </summary>
    public class clsSQLiteDroid : InterSQLite
    {
        const string varDatabaseFileName = "JalsaLin.db3";

        /// <summary>
        /// Each call opens a new connection to the same file; the caller owns it and disposes it.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(Path.Combine(Forms.Context.FilesDir.AbsolutePath, varDatabaseFileName));
        }
    }
}
