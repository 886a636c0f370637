/*
 * Implementations return the SQLiteConnection that shared code uses for database access.
 */
using SQLite;

namespace ZendeTix.Core.Interface
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
