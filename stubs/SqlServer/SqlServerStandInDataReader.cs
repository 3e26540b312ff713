// Stand-in for SQL Server, which cannot be had here: the data is kept in SQLite
// (Mono.Data.Sqlite). The reader answers with SQL Server's types: int columns and count(*) as Int32,
// datetime as DateTime, bit as Boolean, money as Decimal.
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
	/// Reads every result set of a SqliteCommand into memory when built, skipping those without
	/// columns. It maps each column's declared type to SQL Server's type, or infers one from the
	/// values when none is declared, and converts the cells to that type. Later calls only walk the
	/// cached rows.
	/// </summary>
	public sealed class SqlServerStandInDataReader : DbDataReader
	{
		static readonly Regex DateText = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d+)?$");

		class Result
		{
			public string[] Names;
			public string[] Declared;
			public Type[] Types;
			public List<object[]> Rows = new List<object[]>();
		}

		readonly List<Result> results = new List<Result>();
		readonly int recordsAffected = -1;
		readonly SqlServerStandInConnection closeConnection;
		Result result = new Result { Names = new string[0], Declared = new string[0], Types = new Type[0] };
		int resultIndex = -1, rowIndex = -1;
		bool closed;

		// Reads all the results at once, so that SQLite holds no lock while the program works through the rows
		// (it often writes on the same connection meanwhile).
		internal SqlServerStandInDataReader(SqliteCommand command, SqlServerStandInConnection closeConnection)
		{
			this.closeConnection = closeConnection;
			using (command)
			using (SqliteDataReader inner = command.CommandText.Length == 0 ? null : command.ExecuteReader())
			{
				if (inner == null)
					return;
				do
				{
					if (inner.FieldCount > 0)
						results.Add(Read(inner));
				}
				while (inner.NextResult());
				NextResult();
				recordsAffected = inner.RecordsAffected;
			}
		}

		static Result Read(SqliteDataReader inner)
		{
			int n = inner.FieldCount;
			Result r = new Result { Names = new string[n], Declared = new string[n], Types = new Type[n] };
			for (int i = 0; i < n; i++)
			{
				r.Names[i] = inner.GetName(i);
				r.Declared[i] = inner.GetDataTypeName(i);
				r.Types[i] = TypeOf(r.Declared[i]);
			}
			while (inner.Read())
			{
				object[] row = new object[n];
				for (int i = 0; i < n; i++)
				{
					if (inner.IsDBNull(i))
						row[i] = DBNull.Value;
					else if (r.Types[i] == typeof(DateTime))
						row[i] = inner.GetString(i);
					else
					{
						try { row[i] = inner.GetValue(i); }
						catch (FormatException) { row[i] = inner.GetString(i); }
					}
				}
				r.Rows.Add(row);
			}
			for (int i = 0; i < n; i++)
			{
				// a column without a declared type (count(*), max(date), ...) is typed by its values
				if (r.Types[i] == null)
					r.Types[i] = TypeOfValues(r.Rows, i);
				foreach (object[] row in r.Rows)
					row[i] = Convert(row[i], r.Types[i]);
			}
			return r;
		}

		static Type TypeOfValues(List<object[]> rows, int i)
		{
			Type type = null;
			bool int32 = true, date = true;
			foreach (object[] row in rows)
			{
				object v = row[i];
				if (v is DBNull)
					continue;
				type = type ?? v.GetType();
				if (v.GetType() != type)
					return typeof(object);
				int32 = int32 && v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue;
				date = date && v is string && DateText.IsMatch((string)v);
			}
			if (type == typeof(long) && int32)
				return typeof(int);
			if (type == typeof(string) && date)
				return typeof(DateTime);
			return type ?? typeof(object);
		}

		static object Convert(object v, Type type)
		{
			if (v is DBNull || type == typeof(object) || v.GetType() == type)
				return v;
			if (type == typeof(DateTime))
				return (object)Dates.Parse(v) ?? DBNull.Value;
			try { return System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture); }
			catch (Exception) { return v; }
		}

		// SQL Server's type for a column's declared type; null when not declared.
		internal static Type TypeOf(string declared)
		{
			switch (Regex.Replace(declared ?? "", @"\(.*", "").Trim().ToLowerInvariant())
			{
				case "int": case "integer": return typeof(int);
				case "bigint": return typeof(long);
				case "smallint": return typeof(short);
				case "tinyint": return typeof(byte);
				case "bit": return typeof(bool);
				case "money": case "smallmoney": case "decimal": case "numeric": return typeof(decimal);
				case "float": return typeof(double);
				case "real": return typeof(float);
				case "datetime": case "smalldatetime": case "date": return typeof(DateTime);
				case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": return typeof(string);
				case "image": case "binary": case "varbinary": return typeof(byte[]);
			}
			return null;
		}

		public override object GetValue(int ordinal)
		{
			if (rowIndex < 0 || rowIndex >= result.Rows.Count)
				throw new InvalidOperationException("No row to read.");
			return result.Rows[rowIndex][ordinal];
		}

		public override bool Read()
		{
			if (rowIndex < result.Rows.Count)
				rowIndex++;
			return rowIndex < result.Rows.Count;
		}

		public override bool NextResult()
		{
			if (resultIndex + 1 >= results.Count)
				return false;
			result = results[++resultIndex];
			rowIndex = -1;
			return true;
		}

		/// <summary>
		/// Only the flag is set and the connection closed. Read and GetValue keep working
		/// afterwards, where SqlDataReader throws InvalidOperationException on a closed reader.
		/// </summary>
		public override void Close()
		{
			if (closed)
				return;
			closed = true;
			if (closeConnection != null)
				closeConnection.Close();
		}

		/// <summary>
		/// Gives five columns, with AllowDBNull always true. SqlDataReader's schema table has many
		/// more, such as ColumnSize, NumericPrecision and IsKey, and reports each column's real
		/// nullability.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			DataTable table = new DataTable("SchemaTable");
			table.Columns.Add("ColumnName", typeof(string));
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("DataTypeName", typeof(string));
			table.Columns.Add("AllowDBNull", typeof(bool));
			for (int i = 0; i < FieldCount; i++)
				table.Rows.Add(result.Names[i], i, result.Types[i], result.Declared[i], true);
			return table;
		}

		public override int GetOrdinal(string name)
		{
			int i = Array.IndexOf(result.Names, name);
			if (i >= 0)
				return i;
			for (i = 0; i < result.Names.Length; i++)
			{
				if (string.Equals(result.Names[i], name, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			throw new IndexOutOfRangeException(name);
		}

		public override int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}

		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override int Depth { get { return 0; } }
		public override int FieldCount { get { return result.Names.Length; } }
		public override bool HasRows { get { return result.Rows.Count > 0; } }
		public override bool IsClosed { get { return closed; } }
		public override int RecordsAffected { get { return recordsAffected; } }
		public override string GetName(int ordinal) { return result.Names[ordinal]; }
		public override string GetDataTypeName(int ordinal) { return result.Declared[ordinal]; }
		public override Type GetFieldType(int ordinal) { return result.Types[ordinal]; }
		public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		public override bool GetBoolean(int ordinal) { return System.Convert.ToBoolean(GetValue(ordinal)); }
		public override byte GetByte(int ordinal) { return System.Convert.ToByte(GetValue(ordinal)); }
		public override char GetChar(int ordinal) { return GetString(ordinal)[0]; }
		public override DateTime GetDateTime(int ordinal) { return System.Convert.ToDateTime(GetValue(ordinal)); }
		public override decimal GetDecimal(int ordinal) { return System.Convert.ToDecimal(GetValue(ordinal)); }
		public override double GetDouble(int ordinal) { return System.Convert.ToDouble(GetValue(ordinal)); }
		public override float GetFloat(int ordinal) { return System.Convert.ToSingle(GetValue(ordinal)); }
		public override Guid GetGuid(int ordinal) { return new Guid(GetString(ordinal)); }
		public override short GetInt16(int ordinal) { return System.Convert.ToInt16(GetValue(ordinal)); }
		public override int GetInt32(int ordinal) { return System.Convert.ToInt32(GetValue(ordinal)); }
		public override long GetInt64(int ordinal) { return System.Convert.ToInt64(GetValue(ordinal)); }
		public override string GetString(int ordinal) { return System.Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			byte[] data = (byte[])GetValue(ordinal);
			if (buffer == null)
				return data.Length;
			int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			Array.Copy(data, dataOffset, buffer, bufferOffset, n);
			return n;
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			string data = GetString(ordinal);
			if (buffer == null)
				return data.Length;
			int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			data.CopyTo((int)dataOffset, buffer, bufferOffset, n);
			return n;
		}
	}
}
