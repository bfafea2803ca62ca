// Stand-in for SqlCeConnection of System.Data.SqlServerCe (SQL Server Compact 4.0, not served here).
// It has no database engine of its own: Open asks DbProviderFactories for the provider registered
// as System.Data.SqlServerCe.4.0 (the real SQL Server Compact, on Windows) and works through a
// connection of that provider; where none is registered, Open fails with the factory's error.
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : DbConnection
    {
        private const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";

        private DbConnection _inner;
        private string _connectionString;

        public SqlCeConnection(string connectionString)
        {
            _connectionString = connectionString;
        }

        internal DbConnection Inner
        {
            get { return _inner; }
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        public override string Database
        {
            get { return _inner == null ? string.Empty : _inner.Database; }
        }

        public override string DataSource
        {
            get { return _inner == null ? string.Empty : _inner.DataSource; }
        }

        public override string ServerVersion
        {
            get { return _inner == null ? string.Empty : _inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return _inner == null ? ConnectionState.Closed : _inner.State; }
        }

        public override void Open()
        {
            if (_inner == null)
            {
                _inner = DbProviderFactories.GetFactory(ProviderInvariantName).CreateConnection();
            }
            _inner.ConnectionString = _connectionString;
            _inner.Open();
        }

        public override void Close()
        {
            if (_inner != null)
            {
                _inner.Close();
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            if (_inner == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            _inner.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (_inner == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            return _inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand(null, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _inner != null)
            {
                _inner.Dispose();
                _inner = null;
            }
            base.Dispose(disposing);
        }
    }
}
