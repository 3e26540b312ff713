// Stand-in for SQL Server, which cannot be had here: the data is kept in SQLite
// (Mono.Data.Sqlite). The command translates its T-SQL and runs it on SQLite; a stored procedure (CommandType.StoredProcedure)
// runs the statements of its body one after the other, in a transaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>
	/// Runs T-SQL on the SQLite connection behind SqlServerStandInConnection. A Text command goes
	/// through Inner, which builds a SqliteCommand from the translated text, the bound parameters
	/// and the command's transaction. A StoredProcedure command goes through RunProcedure, which
	/// looks up the stored body and runs it step by step.
	/// </summary>
	public sealed class SqlServerStandInCommand : DbCommand
	{
		SqlServerStandInConnection connection;
		SqlServerStandInTransaction transaction;
		readonly SqlServerStandInParameterCollection parameters = new SqlServerStandInParameterCollection();

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; } = 30;
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { connection = (SqlServerStandInConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return transaction; }
			set { transaction = (SqlServerStandInTransaction)value; }
		}

		/// <summary>
		/// Does nothing in this stub, whereas SqlCommand.Cancel tries to stop a command that is
		/// running on the server.
		/// </summary>
		public override void Cancel()
		{
		}

		/// <summary>
		/// Does nothing here, whereas SqlCommand.Prepare makes a prepared version of the command on
		/// the server.
		/// </summary>
		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return new SqlServerStandInParameter();
		}

		SqliteCommand Inner()
		{
			if (CommandType != CommandType.Text)
				throw new NotSupportedException("The SQL Server stand-in runs no command of type " + CommandType + ": " + CommandText);
			CheckOpen();
			SqliteCommand cmd = new SqliteCommand(Translator.Translate(CommandText ?? ""), connection.Inner);
			cmd.CommandTimeout = CommandTimeout;
			if (transaction != null)
				cmd.Transaction = transaction.Inner;
			// Every parameter is bound as input because Direction is never read, so output and
			// return-value parameters never get a value back, unlike SqlCommand.
			foreach (SqlServerStandInParameter p in parameters)
				cmd.Parameters.Add(new SqliteParameter("@" + p.ParameterName.TrimStart('@').ToLowerInvariant(), Value(p)));
			return cmd;
		}

		void CheckOpen()
		{
			if (connection == null || connection.State != ConnectionState.Open)
				throw new InvalidOperationException("The connection is not open.");
		}

		// Values as the SQLite file keeps them: dates as 'yyyy-MM-dd HH:mm:ss.fff', bit as 1/0.
		static object Value(SqlServerStandInParameter p)
		{
			object v = p.Value;
			if (v == null || v is DBNull)
				return DBNull.Value;
			if (v is string && (p.DbType == DbType.DateTime || p.DbType == DbType.Date))
				v = Dates.Parse(v) ?? v;
			else if (v is string && p.DbType != DbType.String && p.DbType != DbType.AnsiString && p.DbType != DbType.StringFixedLength && p.DbType != DbType.AnsiStringFixedLength && p.DbType != DbType.Object)
			{
				try { v = Convert.ChangeType(v, TypeOf(p.DbType), CultureInfo.InvariantCulture); }
				catch (Exception) { }
			}
			if (v is DateTime)
				return ((DateTime)v).ToString(Dates.Format, CultureInfo.InvariantCulture);
			if (v is bool)
				return (bool)v ? 1L : 0L;
			// Decimals reach SQLite as double, so digits beyond what a double holds are lost,
			// unlike SQL Server's exact decimal.
			if (v is decimal)
				return (double)(decimal)v;
			if (v is Enum)
				return Convert.ToInt64(v);
			if (v is Guid)
				return v.ToString();
			return v;
		}

		static Type TypeOf(DbType type)
		{
			switch (type)
			{
				case DbType.Boolean: return typeof(bool);
				case DbType.Byte: return typeof(byte);
				case DbType.Int16: return typeof(short);
				case DbType.Int32: return typeof(int);
				case DbType.Int64: return typeof(long);
				case DbType.Currency: case DbType.Decimal: return typeof(decimal);
				case DbType.Double: case DbType.Single: return typeof(double);
				default: return typeof(string);
			}
		}

		public override int ExecuteNonQuery()
		{
			// as SQL Server answers for a procedure with "set nocount on"
			if (CommandType == CommandType.StoredProcedure)
			{
				using (RunProcedure(null))
					return -1;
			}
			using (SqliteCommand cmd = Inner())
				return cmd.CommandText.Length == 0 ? -1 : cmd.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			using (DbDataReader r = ExecuteDbDataReader(CommandBehavior.Default))
				return r.Read() ? r.GetValue(0) : null;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			if (CommandType == CommandType.StoredProcedure)
				return RunProcedure((behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
			return new SqlServerStandInDataReader(Inner(), (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
		}

		// Finds the procedure that "create procedure" kept, binds the command's parameters to its own by name, runs its
		// statements in order in a transaction (that of the command if it has one) and answers with the last rows given.
		// Its variables are bound as parameters to each statement; "set @v = expr" evaluates expr on SQLite.
		SqlServerStandInDataReader RunProcedure(SqlServerStandInConnection closeConnection)
		{
			CheckOpen();
			string name = (CommandText ?? "").Trim();
			name = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']', '"');
			SqliteTransaction outer = transaction == null ? null : transaction.Inner;
			string parameterList = null, body = null;
			if (Scalar(new SqliteCommand("select count(*) from sqlite_master where name = 'tsql_procedures'", connection.Inner, outer)).Equals(1L))
			{
				using (SqliteCommand cmd = new SqliteCommand("select parameters, body from tsql_procedures where name = @name", connection.Inner, outer))
				{
					cmd.Parameters.Add(new SqliteParameter("@name", name));
					using (SqliteDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							parameterList = r.GetString(0);
							body = r.GetString(1);
						}
					}
				}
			}
			if (body == null)
				throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");

			Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			SqliteTransaction own = transaction == null ? connection.Inner.BeginTransaction() : null;
			SqliteTransaction tran = own ?? outer;
			try
			{
				foreach (Translator.Step p in Translator.ProcedureParameters(parameterList))
				{
					int i = parameters.IndexOf(p.Variable);
					if (i < 0 && p.Sql == null)
						throw new InvalidOperationException("Procedure or function '" + name + "' expects parameter '@" + p.Variable + "', which was not supplied.");
					types[p.Variable] = p.Type;
					values[p.Variable] = Coerce(p.Type, i >= 0 ? Value((SqlServerStandInParameter)parameters[i]) : Scalar(Bound(p.Sql, values, tran)));
				}
				foreach (SqlServerStandInParameter p in parameters)
				{
					if (!types.ContainsKey(p.ParameterName.TrimStart('@')))
						throw new InvalidOperationException("@" + p.ParameterName.TrimStart('@') + " is not a parameter for procedure " + name + ".");
				}
				SqlServerStandInDataReader result = null;
				foreach (Translator.Step step in Translator.ProcedureBody(body))
				{
					if (step.Variable != null)
					{
						if (step.Type != null)
							types[step.Variable] = step.Type;
						else if (!types.ContainsKey(step.Variable))
							throw new InvalidOperationException("Must declare the scalar variable \"@" + step.Variable + "\".");
						values[step.Variable] = step.Sql == null ? DBNull.Value : Coerce(types[step.Variable], Scalar(Bound(step.Sql, values, tran)));
						continue;
					}
					SqlServerStandInDataReader r = new SqlServerStandInDataReader(Bound(step.Sql, values, tran), closeConnection);
					// SqlDataReader would hand back each select's rows as a result set of its own.
					// Here only one is kept: the last with columns, or the last of all when none
					// has columns.
					if (result == null || result.FieldCount == 0 || r.FieldCount > 0)
						result = r;
				}
				if (own != null)
					own.Commit();
				return result ?? new SqlServerStandInDataReader(new SqliteCommand("", connection.Inner), closeConnection);
			}
			catch
			{
				if (own != null)
					own.Rollback();
				throw;
			}
			finally
			{
				if (own != null)
					own.Dispose();
			}
		}

		SqliteCommand Bound(string sql, Dictionary<string, object> values, SqliteTransaction tran)
		{
			SqliteCommand cmd = new SqliteCommand(sql, connection.Inner, tran);
			cmd.CommandTimeout = CommandTimeout;
			foreach (KeyValuePair<string, object> v in values)
				cmd.Parameters.Add(new SqliteParameter("@" + v.Key.ToLowerInvariant(), v.Value));
			return cmd;
		}

		static object Scalar(SqliteCommand cmd)
		{
			using (cmd)
				return cmd.ExecuteScalar() ?? DBNull.Value;
		}

		// The value given to a variable of an integer type, as SQL Server converts it.
		static object Coerce(string type, object v)
		{
			if (v == null || v is DBNull)
				return DBNull.Value;
			switch (Regex.Replace(type, @"\(.*", ""))
			{
				case "bit":
					return Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0 ? 1L : 0L;
				case "int": case "integer": case "bigint": case "smallint": case "tinyint":
					// '' converts to 0
					if (v is string && ((string)v).Trim().Length == 0)
						return 0L;
					return Convert.ToInt64(v, CultureInfo.InvariantCulture);
			}
			// Other types pass unchanged, so a value set into a varchar(n) variable keeps its full
			// length, where SQL Server cuts it to n characters.
			return v;
		}
	}

	public sealed class SqlServerStandInParameter : DbParameter
	{
		public override DbType DbType { get; set; } = DbType.String;
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; } = "";
		public override int Size { get; set; }
		public override string SourceColumn { get; set; } = "";
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }

		public override void ResetDbType()
		{
			DbType = DbType.String;
		}
	}

	public sealed class SqlServerStandInParameterCollection : DbParameterCollection
	{
		readonly List<SqlServerStandInParameter> items = new List<SqlServerStandInParameter>();

		public override int Count { get { return items.Count; } }
		public override object SyncRoot { get { return items; } }

		public override int Add(object value)
		{
			items.Add((SqlServerStandInParameter)value);
			return items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object v in values)
				Add(v);
		}

		public override void Clear()
		{
			items.Clear();
		}

		public override bool Contains(object value)
		{
			return items.Contains(value as SqlServerStandInParameter);
		}

		public override bool Contains(string value)
		{
			return IndexOf(value) >= 0;
		}

		public override void CopyTo(Array array, int index)
		{
			((ICollection)items).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		protected override DbParameter GetParameter(int index)
		{
			return items[index];
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			return items[IndexOf(parameterName)];
		}

		public override int IndexOf(object value)
		{
			return items.IndexOf(value as SqlServerStandInParameter);
		}

		public override int IndexOf(string parameterName)
		{
			return items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value)
		{
			items.Insert(index, (SqlServerStandInParameter)value);
		}

		public override void Remove(object value)
		{
			items.Remove(value as SqlServerStandInParameter);
		}

		public override void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public override void RemoveAt(string parameterName)
		{
			items.RemoveAt(IndexOf(parameterName));
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			items[index] = (SqlServerStandInParameter)value;
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			items[IndexOf(parameterName)] = (SqlServerStandInParameter)value;
		}
	}
}
