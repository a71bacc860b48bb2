#pragma warning disable 1591

namespace Melvimex.Globalisation
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="GlobalisationDB")]
	public partial class DatabaseDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		#region Extensibility Method Definitions
		partial void OnCreated();
		#endregion
		
		public DatabaseDataContext() : 
				base(global::Melvimex.Globalisation.Properties.Settings.Default.GlobalisationDBConnectionString, mappingSource)
		{
			OnCreated();
		}
		
		public DatabaseDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public System.Data.Linq.Table<CountryInfo> CountryInfos
		{
			get
			{
				return this.GetTable<CountryInfo>();
			}
		}
		
		public System.Data.Linq.Table<RegionInfo> RegionInfos
		{
			get
			{
				return this.GetTable<RegionInfo>();
			}
		}
		
		public System.Data.Linq.Table<DistrictInfo> DistrictInfos
		{
			get
			{
				return this.GetTable<DistrictInfo>();
			}
		}
		
		public System.Data.Linq.Table<StreetType> StreetTypes
		{
			get
			{
				return this.GetTable<StreetType>();
			}
		}
	}
}
#pragma warning restore 1591
