// Stands in for System.Data.SqlServerCe.SqlCeDataReader of SQL Server Compact: the members
// AppLogHandler calls, over Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Reads the rows of a query by column name.
    /// </summary>
    public class SqlCeDataReader
    {
        SqliteDataReader reader;

        internal SqlCeDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read()
        {
            return reader.Read();
        }

        /// <summary>
        /// SQLite keeps a datetime as text; a column declared datetime is read back as a
        /// DateTime, as SQL Server Compact returns it.
        /// </summary>
        public object this[string name]
        {
            get
            {
                int ordinal = reader.GetOrdinal(name);
                if (reader.GetDataTypeName(ordinal) == "datetime")
                {
                    return reader.GetDateTime(ordinal);
                }
                return reader.GetValue(ordinal);
            }
        }

        public void Close()
        {
            reader.Close();
        }
    }
}
