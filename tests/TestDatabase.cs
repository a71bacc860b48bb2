using System;
using System.Data.Common;
using System.IO;

namespace Melvimex.Tests
{
	/// <summary>
	/// Makes a new database file from a part's shipped schema, through the registered SQL Server
	/// Compact provider.
	/// </summary>
	public static class TestDatabase
	{
		public static string Create(string schemaFile, string path = null)
		{
			path = path ?? Path.Combine(Path.GetTempPath(), "melvimex-" + Guid.NewGuid().ToString("N") + ".sdf");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.Delete(path);
			string connectionString = "Data Source=" + path;
			using (DbConnection connection = DbProviderFactories.GetFactory("System.Data.SqlServerCe.3.5").CreateConnection())
			{
				connection.ConnectionString = connectionString;
				connection.Open();
				DbCommand command = connection.CreateCommand();
				command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schemaFile));
				command.ExecuteNonQuery();
			}
			return connectionString;
		}
	}
}
