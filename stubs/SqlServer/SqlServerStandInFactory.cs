// Stand-in for SQL Server, which cannot be had here: the data is kept in SQLite
// (Mono.Data.Sqlite). Web.config registers this factory under "Galraria.SqlServerStandIn".
using System.Data.Common;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInFactory : DbProviderFactory
	{
		public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

		public override DbConnection CreateConnection()
		{
			return new SqlServerStandInConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new SqlServerStandInCommand();
		}

		public override DbParameter CreateParameter()
		{
			return new SqlServerStandInParameter();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new SqlServerStandInDataAdapter();
		}
	}

	public sealed class SqlServerStandInDataAdapter : DbDataAdapter
	{
	}
}
