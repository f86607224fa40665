/*
 * Gives the shared layer the path of the SQLite file in the app's personal folder and opens async
 * connections to it.
 */
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.Services;
using SQLite;
using System;
using Xamarin.Forms;

using System;
using Xamarin.Forms;
using System.IO;
using SQLite;


namespace Melreza.Droid.Services
{
    public class DroidSQLite : ISqLite
    {
        public string GetDatabasePath()
        {
            var sqliteFilename = "bovindb.db3";
            // On Android, SpecialFolder.Personal is the app's private files directory, so the
            // result ends in files/bovindb.db3.
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            return path;
        }

        public SQLiteAsyncConnection GetAsyncConnection()
        {
            // Each call opens a new connection; the true argument stores DateTime values as ticks.
            return new SQLiteAsyncConnection(GetDatabasePath(), true);
        }
    }
}
