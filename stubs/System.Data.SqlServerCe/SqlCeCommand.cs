// Stands in for System.Data.SqlServerCe.SqlCeCommand of SQL Server Compact: the members
// AppLogHandler calls, over a SQLite file through Microsoft.Data.Sqlite.
using System;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Runs its SQL text, as written, on the connection's SQLite file.
    /// </summary>
    public class SqlCeCommand : IDisposable
    {
        SqliteCommand command = new SqliteCommand();
        SqlCeConnection connection;

        public SqlCeCommand()
        {
            Parameters = new SqlCeParameterCollection(command.Parameters);
        }

        public SqlCeConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                command.Connection = value.connection;
            }
        }

        public CommandType CommandType
        {
            get { return command.CommandType; }
            set { command.CommandType = value; }
        }

        public string CommandText
        {
            get { return command.CommandText; }
            set { command.CommandText = value; }
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new SqlCeDataReader(command.ExecuteReader(behavior));
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }
}
