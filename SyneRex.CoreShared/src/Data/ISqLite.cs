using SQLite;

namespace SyneRex.CoreShared.Data
{
    /// <summary>
    /// Provides an async SQLite connection and the path of the database file.
    /// </summary>
    public interface ISqLite
    {
        SQLiteAsyncConnection GetAsyncConnection();

        string GetDatabasePath();
    }
}
