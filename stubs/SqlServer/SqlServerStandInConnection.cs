// Stand-in for SQL Server, which cannot be had here: the data is kept in SQLite
// (Mono.Data.Sqlite). Connection string: "Data Source=~/App_Data/galraria.db;Install Script=~/App_Data/install.sql";
// a missing database is created by running the install script.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	public sealed class SqlServerStandInConnection : DbConnection
	{
		static readonly object CreateLock = new object();
		string connectionString = "";
		string dataSource = "";
		string installScript;
		internal SqliteConnection Inner;

		static SqlServerStandInConnection()
		{
			SqliteFunction.RegisterFunction(typeof(DateDiffFunction));
			SqliteFunction.RegisterFunction(typeof(DateAddFunction));
			SqliteFunction.RegisterFunction(typeof(DatePartFunction));
			SqliteFunction.RegisterFunction(typeof(DateNameFunction));
			SqliteFunction.RegisterFunction(typeof(ConvertFunction));
		}

		public SqlServerStandInConnection()
		{
		}

		public SqlServerStandInConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				DbConnectionStringBuilder b = new DbConnectionStringBuilder();
				b.ConnectionString = value ?? "";
				object source, script;
				dataSource = b.TryGetValue("Data Source", out source) ? MapPath((string)source) : "";
				installScript = b.TryGetValue("Install Script", out script) ? MapPath((string)script) : null;
				connectionString = value ?? "";
			}
		}

		// "~/" is the application's root.
		static string MapPath(string path)
		{
			if (path.StartsWith("~/"))
			{
				string root = HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationPhysicalPath : AppDomain.CurrentDomain.BaseDirectory;
				path = Path.Combine(root, path.Substring(2).Replace('/', Path.DirectorySeparatorChar));
			}
			return path;
		}

		/// <summary>
		/// Database is always empty here, where SqlConnection gives the name of the current
		/// database, and ChangeDatabase throws instead of switching.
		/// </summary>
		public override string Database { get { return ""; } }
		public override string DataSource { get { return dataSource; } }
		public override string ServerVersion { get { return "SQLite " + (Inner == null ? "" : Inner.ServerVersion); } }
		public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : Inner.State; } }

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		public override void Open()
		{
			if (State == ConnectionState.Open)
				return;
			// A missing database file is created from the install script, which SqlConnection
			// never does; it fails to open a database that does not exist.
			if (!File.Exists(dataSource) && installScript != null)
				Install();
			// the file is in WAL mode since its creation; Mono.Data.Sqlite would otherwise set journal_mode=delete at each open
			Inner = new SqliteConnection("Data Source=" + dataSource + ";Journal Mode=Default");
			Inner.Open();
		}

		// Runs the install script into a temporary file and moves it in place, so that no request sees half a database.
		void Install()
		{
			lock (CreateLock)
			{
				if (File.Exists(dataSource))
					return;
				Directory.CreateDirectory(Path.GetDirectoryName(dataSource));
				string temp = dataSource + "." + Guid.NewGuid().ToString("N") + ".tmp";
				try
				{
					using (SqliteConnection c = new SqliteConnection("Data Source=" + temp))
					{
						c.Open();
						using (SqliteCommand cmd = new SqliteCommand("pragma journal_mode=wal", c))
							cmd.ExecuteNonQuery();
						using (SqliteTransaction tran = c.BeginTransaction())
						{
							foreach (string batch in Regex.Split(File.ReadAllText(installScript), @"^\s*go\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
							{
								string sql = Translator.Translate(batch);
								if (sql.Length == 0)
									continue;
								using (SqliteCommand cmd = new SqliteCommand(sql, c, tran))
									cmd.ExecuteNonQuery();
							}
							tran.Commit();
						}
					}
					try
					{
						File.Move(temp, dataSource);
					}
					catch (IOException) when (File.Exists(dataSource))
					{
						// another process made it first
					}
				}
				finally
				{
					File.Delete(temp);
					File.Delete(temp + "-wal");
					File.Delete(temp + "-shm");
				}
			}
		}

		public override void Close()
		{
			if (Inner != null)
			{
				Inner.Close();
				Inner = null;
			}
		}

		/// <summary>
		/// The connection is opened if it is closed, and the isolation level is ignored, whereas
		/// SqlConnection.BeginTransaction throws on a closed connection and uses the level asked
		/// for.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			Open();
			return new SqlServerStandInTransaction(this, Inner.BeginTransaction());
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqlServerStandInCommand { Connection = this };
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}
	}

	public sealed class SqlServerStandInTransaction : DbTransaction
	{
		readonly SqlServerStandInConnection connection;
		internal readonly SqliteTransaction Inner;

		internal SqlServerStandInTransaction(SqlServerStandInConnection connection, SqliteTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		protected override DbConnection DbConnection { get { return connection; } }
		public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

		public override void Commit()
		{
			Inner.Commit();
		}

		public override void Rollback()
		{
			Inner.Rollback();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
