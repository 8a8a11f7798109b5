// Stands in for System.Data.SqlServerCe.SqlCeParameterCollection of SQL Server Compact: the
// member AppLogHandler calls, over Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The named values bound to a command's @ parameters.
    /// </summary>
    public class SqlCeParameterCollection
    {
        SqliteParameterCollection parameters;

        internal SqlCeParameterCollection(SqliteParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        public void AddWithValue(string parameterName, object value)
        {
            parameters.AddWithValue(parameterName, value);
        }
    }
}
