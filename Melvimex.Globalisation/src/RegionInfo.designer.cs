#pragma warning disable 1591

namespace Melvimex.Globalisation
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RegionInfo")]
	public partial class RegionInfo : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _RegionID;
		
		private string _CountryCode;
		
		private string _RegionName;
		
		private string _RegionCode;
		
		private EntitySet<DistrictInfo> _DistrictInfos;
		
		private EntityRef<CountryInfo> _CountryInfo;
		
		#region Extensibility Method Definitions
		partial void OnCreated();
		partial void OnRegionIDChanging(int value);
		partial void OnRegionIDChanged();
		partial void OnCountryCodeChanging(string value);
		partial void OnCountryCodeChanged();
		partial void OnRegionNameChanging(string value);
		partial void OnRegionNameChanged();
		partial void OnRegionCodeChanging(string value);
		partial void OnRegionCodeChanged();
		#endregion
		
		public RegionInfo()
		{
			this._DistrictInfos = new EntitySet<DistrictInfo>(new Action<DistrictInfo>(this.attach_DistrictInfos), new Action<DistrictInfo>(this.detach_DistrictInfos));
			this._CountryInfo = default(EntityRef<CountryInfo>);
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegionID", DbType="Int NOT NULL IDENTITY", AutoSync=AutoSync.OnInsert, IsPrimaryKey=true, IsDbGenerated=true)]
		public int RegionID
		{
			get
			{
				return this._RegionID;
			}
			set
			{
				if ((this._RegionID != value))
				{
					this.OnRegionIDChanging(value);
					this.SendPropertyChanging();
					this._RegionID = value;
					this.SendPropertyChanged("RegionID");
					this.OnRegionIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryCode", DbType="NVarChar(10) NOT NULL", CanBeNull=false)]
		public string CountryCode
		{
			get
			{
				return this._CountryCode;
			}
			set
			{
				if ((this._CountryCode != value))
				{
					if (this._CountryInfo.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnCountryCodeChanging(value);
					this.SendPropertyChanging();
					this._CountryCode = value;
					this.SendPropertyChanged("CountryCode");
					this.OnCountryCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegionName", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string RegionName
		{
			get
			{
				return this._RegionName;
			}
			set
			{
				if ((this._RegionName != value))
				{
					this.OnRegionNameChanging(value);
					this.SendPropertyChanging();
					this._RegionName = value;
					this.SendPropertyChanged("RegionName");
					this.OnRegionNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegionCode", DbType="NVarChar(10)")]
		public string RegionCode
		{
			get
			{
				return this._RegionCode;
			}
			set
			{
				if ((this._RegionCode != value))
				{
					this.OnRegionCodeChanging(value);
					this.SendPropertyChanging();
					this._RegionCode = value;
					this.SendPropertyChanged("RegionCode");
					this.OnRegionCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RegionInfo_DistrictInfo", Storage="_DistrictInfos", ThisKey="RegionID", OtherKey="RegionID")]
		public EntitySet<DistrictInfo> DistrictInfos
		{
			get
			{
				return this._DistrictInfos;
			}
			set
			{
				this._DistrictInfos.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CountryInfo_RegionInfo", Storage="_CountryInfo", ThisKey="CountryCode", OtherKey="CountryCode", IsForeignKey=true)]
		public CountryInfo CountryInfo
		{
			get
			{
				return this._CountryInfo.Entity;
			}
			set
			{
				CountryInfo previousValue = this._CountryInfo.Entity;
				if (((previousValue != value) 
							|| (this._CountryInfo.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._CountryInfo.Entity = null;
						previousValue.RegionInfos.Remove(this);
					}
					this._CountryInfo.Entity = value;
					if ((value != null))
					{
						value.RegionInfos.Add(this);
						this._CountryCode = value.CountryCode;
					}
					else
					{
						this._CountryCode = default(string);
					}
					this.SendPropertyChanged("CountryInfo");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_DistrictInfos(DistrictInfo entity)
		{
			this.SendPropertyChanging();
			entity.RegionInfo = this;
		}
		
		private void detach_DistrictInfos(DistrictInfo entity)
		{
			this.SendPropertyChanging();
			entity.RegionInfo = null;
		}
	}
}
#pragma warning restore 1591
