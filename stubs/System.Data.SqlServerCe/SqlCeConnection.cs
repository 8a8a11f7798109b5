// Stands in for System.Data.SqlServerCe.SqlCeConnection of SQL Server Compact: the members
// AppLogHandler calls, over a SQLite file through Microsoft.Data.Sqlite.
using System;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to the SQLite file named by the DataSource of a SQL Server Compact connection
    /// string; its other keywords (Max Database Size) have no SQLite counterpart and are dropped.
    /// </summary>
    public class SqlCeConnection : IDisposable
    {
        internal SqliteConnection connection;

        static SqlCeConnection()
        {
            // Binds Microsoft.Data.Sqlite to the SQLite library of the referenced bundle.
            SQLitePCL.Batteries_V2.Init();
        }

        public SqlCeConnection(string connectionString)
        {
            DbConnectionStringBuilder compact = new DbConnectionStringBuilder();
            compact.ConnectionString = connectionString;

            // Without pooling the file is released on Close, as SQL Server Compact does, and a
            // relative file name is looked up again in the current directory on each Open.
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = (string)compact["DataSource"];
            sqlite.Pooling = false;

            connection = new SqliteConnection(sqlite.ToString());
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
