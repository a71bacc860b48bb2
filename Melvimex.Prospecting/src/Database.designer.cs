#pragma warning disable 1591

namespace Melvimex.Prospecting
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="ProspectingDB")]
	public partial class DatabaseDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		#region Extensibility Method Definitions
		partial void OnCreated();
		#endregion
		
		public DatabaseDataContext() : 
				base(global::Melvimex.Prospecting.Properties.Settings.Default.ProspectingDBConnectionString, mappingSource)
		{
			OnCreated();
		}
		
		public DatabaseDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public System.Data.Linq.Table<Company> Companies
		{
			get
			{
				return this.GetTable<Company>();
			}
		}
		
		public System.Data.Linq.Table<SalesOpportunity> SalesOpportunities
		{
			get
			{
				return this.GetTable<SalesOpportunity>();
			}
		}
		
		public System.Data.Linq.Table<AnzSicCode> AnzSicCodes
		{
			get
			{
				return this.GetTable<AnzSicCode>();
			}
		}
	}
}
#pragma warning restore 1591
