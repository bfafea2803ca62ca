// Stand-in for SqlCeConnection of System.Data.SqlServerCe (SQL Server Compact 4.0, not served here).
// It has no database engine of its own: Open asks DbProviderFactories for the provider registered
// as System.Data.SqlServerCe.4.0 (the real SQL Server Compact, on Windows) and works through a
// connection of that provider; where none is registered, Open fails with the factory's error.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeConnection(string connectionString)
        {
            _connectionString = connectionString;
        }

        internal DbConnection Inner { get; private set; }

        public void Open()
        {
            Inner = DbProviderFactories.GetFactory("System.Data.SqlServerCe.4.0").CreateConnection();
            Inner.ConnectionString = _connectionString;
            Inner.Open();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(this);
        }

        public void Dispose()
        {
            if (Inner != null)
            {
                Inner.Dispose();
            }
        }
    }
}
