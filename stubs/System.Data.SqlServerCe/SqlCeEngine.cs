// Stands in for System.Data.SqlServerCe.SqlCeEngine of SQL Server Compact: the members
// AppLogHandler calls, over a SQLite file through Microsoft.Data.Sqlite.
using System;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Creates the database file that the connection string names.
    /// </summary>
    public class SqlCeEngine : IDisposable
    {
        string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Opening a SQLite connection in its default ReadWriteCreate mode creates the file.
        /// </summary>
        public void CreateDatabase()
        {
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
            }
        }

        public void Dispose()
        {
        }
    }
}
