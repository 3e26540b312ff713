/*
 * Connection wraps one ADO.NET connection whose provider factory comes from the "Galraria"
 * connection string entry. Every command opens the connection on demand and adds one to Queries. A
 * command whose text has no inner space runs as a stored procedure. Code in one request shares a
 * single instance through Current, which is stored in HttpContext.Items. Readers from GetReader
 * leave the connection open until the caller calls Close. The date helpers return SQL Server date
 * expressions as text for building queries.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Galraria.Utils;

namespace Galraria.Data
{
	/// <summary>
	/// 数据库连接, 提供者与连接串来自 Web.config 的 connectionStrings["Galraria"]
	/// </summary>
	public class Connection
	{
		private DbProviderFactory mFactory;
		private DbConnection mConnection;
		/// <summary>
		/// Incremented once for each command created and never reset, so it counts the queries run
		/// through this instance.
		/// </summary>
		private int mQueries;

		public Connection() : this(ConfigurationManager.ConnectionStrings["Galraria"].ConnectionString)
		{
		}

		/// <summary>
		/// The provider name is still read from the "Galraria" entry, whatever connection string is
		/// passed, so that entry must exist.
		/// </summary>
		public Connection(string connectionString)
		{
			mFactory = DbProviderFactories.GetFactory(ConfigurationManager.ConnectionStrings["Galraria"].ProviderName);
			mConnection = mFactory.CreateConnection();
			mConnection.ConnectionString = connectionString;
		}

		/// <summary>
		/// 本次请求共用的连接, 请求结束时关闭
		/// </summary>
		public static Connection Current
		{
			get
			{
				// HttpContext.Items lasts for one request. The first access creates and stores the
				// connection, and later accesses in the same request reuse it.
				Connection conn = System.Web.HttpContext.Current.Items["Connection"] as Connection;
				if (conn == null)
				{
					conn = new Connection();
					System.Web.HttpContext.Current.Items["Connection"] = conn;
				}
				return conn;
			}
		}

		public DbProviderEnum Provider
		{
			// Always reports SqlServer, whatever provider the factory builds.
			get { return DbProviderEnum.SqlServer; }
		}

		public string ConnectionString
		{
			get { return mConnection.ConnectionString; }
			set { mConnection.ConnectionString = value; }
		}

		public IDbConnection IDbConnectionInstance
		{
			get { return mConnection; }
		}

		/// <summary>
		/// 本次请求执行过的查询数
		/// </summary>
		public int Queries
		{
			get { return mQueries; }
		}

		public void Open()
		{
			// The state check lets every command call Open freely without reopening a connection
			// that is already open.
			if (mConnection.State != ConnectionState.Open)
				mConnection.Open();
		}

		public void Close()
		{
			mConnection.Close();
		}

		private DbCommand CreateCommand(string sql, IDataParameter[] parameters)
		{
			Open();
			DbCommand cmd = mConnection.CreateCommand();
			cmd.CommandText = sql;
			// Text with no space after trimming is taken as a procedure name. "sp_boards" runs as
			// StoredProcedure, while "SELECT 1" stays as text.
			if (sql.Trim().IndexOf(' ') < 0)
				cmd.CommandType = CommandType.StoredProcedure;
			if (parameters != null)
			{
				foreach (IDataParameter p in parameters)
				{
					// A parameter from the same assembly as the connection is added as is. Any
					// other parameter is copied by name and value only, so its DbType and
					// direction are not carried over.
					if (p.GetType().Assembly == mConnection.GetType().Assembly)
					{
						cmd.Parameters.Add(p);
						continue;
					}
					// 其他提供者的参数 (如 SqlParameter) 按名称和值转换
					DbParameter own = mFactory.CreateParameter();
					own.ParameterName = p.ParameterName;
					// A null value becomes DBNull.Value, because providers need DBNull to send SQL
					// NULL.
					own.Value = p.Value == null ? DBNull.Value : p.Value;
					cmd.Parameters.Add(own);
				}
			}
			mQueries++;
			return cmd;
		}

		public IDbDataParameter CreateParameter()
		{
			return mFactory.CreateParameter();
		}

		public IDbDataParameter CreateParameter(string name, DbType type, object value)
		{
			IDbDataParameter p = mFactory.CreateParameter();
			p.ParameterName = name;
			p.DbType = type;
			p.Value = value == null ? DBNull.Value : value;
			return p;
		}

		public int Execute(string sql, params IDataParameter[] parameters)
		{
			return ExecuteNonQuery(sql, parameters);
		}

		public int ExecuteNonQuery(string sql, params IDataParameter[] parameters)
		{
			// The command is disposed once the call returns.
			using (DbCommand cmd = CreateCommand(sql, parameters))
				return cmd.ExecuteNonQuery();
		}

		public object GetScalar(string sql, params IDataParameter[] parameters)
		{
			using (DbCommand cmd = CreateCommand(sql, parameters))
				return cmd.ExecuteScalar();
		}

		public IDataReader GetReader(string sql, params IDataParameter[] parameters)
		{
			// The command is not disposed here, because the reader still needs it. Disposing the
			// reader, as LightWeightDataRowCollection.CreateInstance does, closes the reader but
			// leaves the connection open.
			return CreateCommand(sql, parameters).ExecuteReader();
		}

		public DataTable GetDataTable(string sql, params IDataParameter[] parameters)
		{
			DataTable table = new DataTable();
			using (DbCommand cmd = CreateCommand(sql, parameters))
			{
				// The adapter runs on the command's connection, which CreateCommand has already
				// opened.
				DbDataAdapter adapter = mFactory.CreateDataAdapter();
				adapter.SelectCommand = cmd;
				adapter.Fill(table);
			}
			return table;
		}

		#region 日期函数
		public string DbDateFunc
		{
			get { return "getdate()"; }
		}

		public string DbDateVar(string date)
		{
			DateTime value;
			// Parseable dates are normalised, so "2008/1/5" becomes "2008-01-05 00:00:00". Text
			// that does not parse passes through unchanged. Either way the result goes through
			// Text.SqlEncode and is wrapped in single quotes.
			if (DateTime.TryParse(date, out value))
				date = value.ToString("yyyy-MM-dd HH:mm:ss");
			return "'" + Text.SqlEncode(date) + "'";
		}

		public string DbDateDiff(string unit, string start, string end)
		{
			// The arguments are inserted verbatim as SQL fragments. For example, DbDateDiff("d",
			// "lastposttime", DbDateFunc) gives "datediff(d, lastposttime, getdate())".
			return "datediff(" + unit + ", " + start + ", " + end + ")";
		}

		public string DbDateAdd(string unit, int number, string date)
		{
			// For example, DbDateAdd("d", -7, "getdate()") gives "dateadd(d, -7, getdate())".
			return "dateadd(" + unit + ", " + number + ", " + date + ")";
		}
		#endregion
	}
}
