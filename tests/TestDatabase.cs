using System;
using System.Data.Common;
using System.IO;
using Xunit;

// The parts keep their connection strings in static settings: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melvimex.Tests
{
	/// <summary>
	/// Makes a new database file from a part's shipped schema, through the registered SQL Server
	/// Compact provider.
	/// </summary>
	public static class TestDatabase
	{
		/// <summary>
		/// Under Mono, System.Web's first HttpUtility call swaps the configuration system for the
		/// web one, which does not read this test assembly's config; the provider table is read
		/// and kept before any test runs.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void ReadProviderTable()
		{
			DbProviderFactories.GetFactoryClasses();
		}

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

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
