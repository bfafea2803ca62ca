// Stand-in for SqlCeParameter of System.Data.SqlServerCe (SQL Server Compact 4.0, not served here):
// a named, typed parameter value that SqlCeCommand hands on to the provider's own parameter.
using System.Data.SqlClient;

namespace System.Data.SqlServerCe
{
    public class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, SqlDbType dbType, int size)
        {
            ParameterName = parameterName;
            DbType = new SqlParameter { SqlDbType = dbType }.DbType;
            Size = size;
        }

        internal string ParameterName { get; private set; }
        internal DbType DbType { get; private set; }
        internal int Size { get; private set; }

        public object Value { get; set; }
    }
}
