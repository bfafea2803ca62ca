// Stand-in for SqlCeParameter of System.Data.SqlServerCe (SQL Server Compact 4.0, not served here):
// a named, typed parameter value that SqlCeCommand hands on to the provider's own parameter.
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace System.Data.SqlServerCe
{
    public class SqlCeParameter : DbParameter
    {
        public SqlCeParameter()
        {
            DbType = DbType.String;
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }

        public SqlCeParameter(string parameterName, SqlDbType dbType, int size) : this()
        {
            ParameterName = parameterName;
            DbType = new SqlParameter { SqlDbType = dbType }.DbType;
            Size = size;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }
}
