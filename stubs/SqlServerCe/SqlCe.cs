// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe), which cannot be had here.
// LINQ to SQL switches to its SQL Server Compact mode for a database whose name ends in ".sdf"
// and takes its connection from the factory registered as "System.Data.SqlServerCe.3.5". These
// classes wrap Mono.Data.Sqlite, so SQLite does the real work; the T-SQL that LINQ to SQL and the
// shipped schemas write is rewritten into SQLite's dialect on the way.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeProviderFactory : DbProviderFactory
	{
		public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

		public override DbConnection CreateConnection() { return new SqlCeConnection(); }
		public override DbCommand CreateCommand() { return new SqlCeCommand(); }
		/// <summary>
		/// This returns a SqliteParameter, whereas the real SqlCeProviderFactory returns an
		/// SqlCeParameter, so a cast to SqlCeParameter fails here.
		/// </summary>
		public override DbParameter CreateParameter() { return new SqliteParameter(); }
	}

	public sealed class SqlCeConnection : DbConnection
	{
		private string connectionString = "";
		internal readonly SqliteConnection Inner = new SqliteConnection();

		public SqlCeConnection() { }
		public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

		/// <summary>
		/// Only the Data Source (the database file) is handed on; SQLite creates it when missing.
		/// </summary>
		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? "";
				// Every keyword except Data Source is dropped, so settings the real SQL Server
				// Compact reads from the string, such as Password, have no effect here.
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
				object file;
				builder.TryGetValue("Data Source", out file);
				Inner.ConnectionString = "Data Source=" + file + ";Version=3;";
			}
		}

		public override string Database { get { return ""; } }
		public override string DataSource { get { return Inner.DataSource; } }
		/// <summary>
		/// This is a fixed string, whatever engine version is actually underneath.
		/// </summary>
		public override string ServerVersion { get { return "3.5.8080.0"; } }
		public override ConnectionState State { get { return Inner.State; } }
		public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
		/// <summary>
		/// Opening a path that has no file succeeds here. The real SQL Server Compact throws in
		/// Open until SqlCeEngine has created the file, and the examples' delete-then-open relies
		/// on this stub's behaviour.
		/// </summary>
		public override void Open()
		{
			Inner.Open();
			// SQL Server enforces foreign keys and their cascades; SQLite does when asked.
			using (SqliteCommand pragma = new SqliteCommand("PRAGMA foreign_keys = ON;", Inner)) pragma.ExecuteNonQuery();
		}
		public override void Close() { Inner.Close(); }

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return new SqlCeTransaction(this, Inner.BeginTransaction());
		}

		protected override DbCommand CreateDbCommand() { return new SqlCeCommand { Connection = this }; }

		protected override void Dispose(bool disposing)
		{
			if (disposing) Inner.Dispose();
			base.Dispose(disposing);
		}
	}

	public sealed class SqlCeTransaction : DbTransaction
	{
		private readonly SqlCeConnection connection;
		internal readonly SqliteTransaction Inner;

		internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		protected override DbConnection DbConnection { get { return connection; } }
		public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
		public override void Commit() { Inner.Commit(); }
		public override void Rollback() { Inner.Rollback(); }
	}

	public sealed class SqlCeCommand : DbCommand
	{
		private readonly SqliteCommand inner = new SqliteCommand();
		private SqlCeConnection connection;
		private SqlCeTransaction transaction;

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { connection = (SqlCeConnection)value; inner.Connection = connection == null ? null : connection.Inner; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return transaction; }
			set { transaction = (SqlCeTransaction)value; inner.Transaction = transaction == null ? null : transaction.Inner; }
		}

		protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
		protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
		public override void Cancel() { inner.Cancel(); }
		/// <summary>
		/// This does nothing, while the real SqlCeCommand prepares a compiled form of the command;
		/// here each execute translates and runs the text afresh.
		/// </summary>
		public override void Prepare() { }

		public override int ExecuteNonQuery() { Translate(); return inner.ExecuteNonQuery(); }
		public override object ExecuteScalar() { Translate(); return inner.ExecuteScalar(); }

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			Translate();
			return new SqlCeDataReader(inner.ExecuteReader(behavior));
		}

		private void Translate()
		{
			inner.CommandText = ToSqlite(CommandText);
		}

		/// <summary>
		/// Rewrites the T-SQL that LINQ to SQL and the schemas write into SQLite's dialect.
		/// </summary>
		internal static string ToSqlite(string sql)
		{
			// Only the constructs matched below are rewritten. Any other T-SQL, which the real SQL
			// Server Compact would parse itself, reaches SQLite unchanged and is read by SQLite's
			// own rules.
			sql = sql.Replace("[dbo].", "");
			sql = Regex.Replace(sql, @"CONVERT\s*\(\s*\w+\s*,\s*@@IDENTITY\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
			// An identity key becomes SQLite's own auto-increment key.
			sql = Regex.Replace(sql, @"\b(BIG)?INT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase);
			// Text columns compare and sort ignoring case, as under SQL Server's default collation.
			sql = Regex.Replace(sql, @"CREATE\s+TABLE[^;]*", m => Regex.Replace(m.Value, @"\b(N?VARCHAR|N?CHAR|N?TEXT)\b(\s*\(\s*\d+\s*\))?", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase), RegexOptions.IgnoreCase);
			// A rowversion column gets a new value on every insert and update, from a trigger.
			sql = Regex.Replace(sql, @"CREATE\s+TABLE\s+\[?(\w+)\]?\s*\(([^;]*?)\[(\w+)\]\s+(ROWVERSION|TIMESTAMP)\b([^;]*?)\)\s*;", m =>
				string.Format("CREATE TABLE [{0}] ({1}[{2}] BLOB DEFAULT (randomblob(8)){3});\nCREATE TRIGGER [{0}_{2}] AFTER UPDATE ON [{0}] BEGIN UPDATE [{0}] SET [{2}] = randomblob(8) WHERE rowid = NEW.rowid; END;",
					m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[5].Value), RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bCOUNT_BIG\s*\(", "COUNT(", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bLEN\s*\(", "LENGTH(", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
			// SELECT TOP (n) of the whole statement becomes a LIMIT at its end.
			Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s*\(?\s*(\d+|@\w+)\s*\)?", RegexOptions.IgnoreCase);
			if (top.Success)
			{
				sql = "SELECT" + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
			}
			return sql;
		}
	}

	/// <summary>
	/// The reader LINQ to SQL looks up by name in the connection's assembly. Values are converted
	/// from what SQLite stored to the type asked for.
	/// </summary>
	public sealed class SqlCeDataReader : DbDataReader
	{
		private readonly SqliteDataReader inner;

		internal SqlCeDataReader(SqliteDataReader inner) { this.inner = inner; }

		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override int Depth { get { return inner.Depth; } }
		public override int FieldCount { get { return inner.FieldCount; } }
		public override bool HasRows { get { return inner.HasRows; } }
		public override bool IsClosed { get { return inner.IsClosed; } }
		public override int RecordsAffected { get { return inner.RecordsAffected; } }
		public override void Close() { inner.Close(); }
		public override bool NextResult() { return inner.NextResult(); }
		public override bool Read() { return inner.Read(); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		public override string GetName(int ordinal) { return inner.GetName(ordinal); }
		public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
		public override Type GetFieldType(int ordinal) { return inner.GetFieldType(ordinal); }
		public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
		public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
		public override object GetValue(int ordinal) { return inner.GetValue(ordinal); }
		public override int GetValues(object[] values) { return inner.GetValues(values); }

		private object Raw(int ordinal)
		{
			object value = inner.GetValue(ordinal);
			if (value is DBNull) throw new InvalidCastException("The column holds NULL.");
			return value;
		}

		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override byte GetByte(int ordinal) { return Convert.ToByte(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override char GetChar(int ordinal) { return Convert.ToChar(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override short GetInt16(int ordinal) { return Convert.ToInt16(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override int GetInt32(int ordinal) { return Convert.ToInt32(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override long GetInt64(int ordinal) { return Convert.ToInt64(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override float GetFloat(int ordinal) { return Convert.ToSingle(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override double GetDouble(int ordinal) { return Convert.ToDouble(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(Raw(ordinal), CultureInfo.InvariantCulture); }
		public override string GetString(int ordinal) { return Convert.ToString(Raw(ordinal), CultureInfo.InvariantCulture); }

		public override DateTime GetDateTime(int ordinal)
		{
			object value = Raw(ordinal);
			return value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		public override Guid GetGuid(int ordinal)
		{
			object value = Raw(ordinal);
			if (value is Guid) return (Guid)value;
			byte[] bytes = value as byte[];
			return bytes != null ? new Guid(bytes) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}
	}
}
