// Stand-in for SqlCeParameterCollection of System.Data.SqlServerCe (SQL Server Compact 4.0, not
// served here): the list of SqlCeParameter objects of one SqlCeCommand.
using System.Collections.Generic;

namespace System.Data.SqlServerCe
{
    public class SqlCeParameterCollection : List<SqlCeParameter>
    {
    }
}
