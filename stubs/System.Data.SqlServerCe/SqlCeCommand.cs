// Stand-in for SqlCeCommand of System.Data.SqlServerCe (SQL Server Compact 4.0, not served here).
// Each Execute call builds a command of the provider behind the open SqlCeConnection, copies the
// text, type, timeout, transaction and parameters into it and runs it there.
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();
        private SqlCeConnection _connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            _connection = connection;
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.Both;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (SqlCeConnection)value; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        public override object ExecuteScalar()
        {
            using (DbCommand command = CreateInnerCommand())
            {
                return command.ExecuteScalar();
            }
        }

        public override int ExecuteNonQuery()
        {
            using (DbCommand command = CreateInnerCommand())
            {
                return command.ExecuteNonQuery();
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return CreateInnerCommand().ExecuteReader(behavior);
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        private DbCommand CreateInnerCommand()
        {
            if (_connection == null || _connection.Inner == null || _connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The command requires an open connection.");
            }
            DbCommand command = _connection.Inner.CreateCommand();
            command.CommandText = CommandText;
            command.CommandType = CommandType;
            if (CommandTimeout > 0)
            {
                command.CommandTimeout = CommandTimeout;
            }
            command.Transaction = DbTransaction;
            foreach (SqlCeParameter parameter in _parameters)
            {
                DbParameter inner = command.CreateParameter();
                inner.ParameterName = parameter.ParameterName;
                inner.DbType = parameter.DbType;
                inner.Size = parameter.Size;
                inner.Direction = parameter.Direction;
                inner.IsNullable = parameter.IsNullable;
                inner.Value = parameter.Value ?? DBNull.Value;
                command.Parameters.Add(inner);
            }
            return command;
        }
    }
}
