// Stand-in for SqlCeCommand of System.Data.SqlServerCe (SQL Server Compact 4.0, not served here).
// ExecuteScalar builds a command of the provider behind the open SqlCeConnection, copies the text
// and parameters into it and runs it there.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeCommand
    {
        private readonly SqlCeConnection _connection;

        internal SqlCeCommand(SqlCeConnection connection)
        {
            _connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public object ExecuteScalar()
        {
            using (DbCommand command = _connection.Inner.CreateCommand())
            {
                command.CommandText = CommandText;
                foreach (SqlCeParameter parameter in Parameters)
                {
                    DbParameter inner = command.CreateParameter();
                    inner.ParameterName = parameter.ParameterName;
                    inner.DbType = parameter.DbType;
                    inner.Size = parameter.Size;
                    inner.Value = parameter.Value ?? DBNull.Value;
                    command.Parameters.Add(inner);
                }
                return command.ExecuteScalar();
            }
        }
    }
}
