#pragma warning disable 1591

namespace Melvimex.Globalisation
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.CountryInfo")]
	public partial class CountryInfo : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _CountryCode;
		
		private string _CountryName;
		
		private string _RegionLabel;
		
		private string _PostCodeLabel;
		
		private bool _IsInEU;
		
		private bool _IsDisabled;
		
		private string _AddressFields;
		
		private System.Nullable<int> _DiallingCode;
		
		private string _DiallingExitCodes;
		
		private System.Nullable<int> _DiallingTrunkCode;
		
		private string _LanguageCode;
		
		private string _CurrencyCode;
		
		private string _CurrencyFormat;
		
		private string _ShortDateFormat;
		
		private string _LongDateFormat;
		
		private string _TimeFormat;
		
		private string _DefaultTimezone;
		
		private string _ContinentCode;
		
		private EntitySet<RegionInfo> _RegionInfos;
		
		#region Extensibility Method Definitions
		partial void OnCreated();
		partial void OnCountryCodeChanging(string value);
		partial void OnCountryCodeChanged();
		partial void OnCountryNameChanging(string value);
		partial void OnCountryNameChanged();
		partial void OnRegionLabelChanging(string value);
		partial void OnRegionLabelChanged();
		partial void OnPostCodeLabelChanging(string value);
		partial void OnPostCodeLabelChanged();
		partial void OnIsInEUChanging(bool value);
		partial void OnIsInEUChanged();
		partial void OnIsDisabledChanging(bool value);
		partial void OnIsDisabledChanged();
		partial void OnAddressFieldsChanging(string value);
		partial void OnAddressFieldsChanged();
		partial void OnDiallingCodeChanging(System.Nullable<int> value);
		partial void OnDiallingCodeChanged();
		partial void OnDiallingExitCodesChanging(string value);
		partial void OnDiallingExitCodesChanged();
		partial void OnDiallingTrunkCodeChanging(System.Nullable<int> value);
		partial void OnDiallingTrunkCodeChanged();
		partial void OnLanguageCodeChanging(string value);
		partial void OnLanguageCodeChanged();
		partial void OnCurrencyCodeChanging(string value);
		partial void OnCurrencyCodeChanged();
		partial void OnCurrencyFormatChanging(string value);
		partial void OnCurrencyFormatChanged();
		partial void OnShortDateFormatChanging(string value);
		partial void OnShortDateFormatChanged();
		partial void OnLongDateFormatChanging(string value);
		partial void OnLongDateFormatChanged();
		partial void OnTimeFormatChanging(string value);
		partial void OnTimeFormatChanged();
		partial void OnDefaultTimezoneChanging(string value);
		partial void OnDefaultTimezoneChanged();
		partial void OnContinentCodeChanging(string value);
		partial void OnContinentCodeChanged();
		#endregion
		
		public CountryInfo()
		{
			this._RegionInfos = new EntitySet<RegionInfo>(new Action<RegionInfo>(this.attach_RegionInfos), new Action<RegionInfo>(this.detach_RegionInfos));
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryCode", DbType="NVarChar(10) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
					this.OnCountryCodeChanging(value);
					this.SendPropertyChanging();
					this._CountryCode = value;
					this.SendPropertyChanged("CountryCode");
					this.OnCountryCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string CountryName
		{
			get
			{
				return this._CountryName;
			}
			set
			{
				if ((this._CountryName != value))
				{
					this.OnCountryNameChanging(value);
					this.SendPropertyChanging();
					this._CountryName = value;
					this.SendPropertyChanged("CountryName");
					this.OnCountryNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegionLabel", DbType="NVarChar(50)")]
		public string RegionLabel
		{
			get
			{
				return this._RegionLabel;
			}
			set
			{
				if ((this._RegionLabel != value))
				{
					this.OnRegionLabelChanging(value);
					this.SendPropertyChanging();
					this._RegionLabel = value;
					this.SendPropertyChanged("RegionLabel");
					this.OnRegionLabelChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostCodeLabel", DbType="NVarChar(50)")]
		public string PostCodeLabel
		{
			get
			{
				return this._PostCodeLabel;
			}
			set
			{
				if ((this._PostCodeLabel != value))
				{
					this.OnPostCodeLabelChanging(value);
					this.SendPropertyChanging();
					this._PostCodeLabel = value;
					this.SendPropertyChanged("PostCodeLabel");
					this.OnPostCodeLabelChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsInEU", DbType="Bit NOT NULL")]
		public bool IsInEU
		{
			get
			{
				return this._IsInEU;
			}
			set
			{
				if ((this._IsInEU != value))
				{
					this.OnIsInEUChanging(value);
					this.SendPropertyChanging();
					this._IsInEU = value;
					this.SendPropertyChanged("IsInEU");
					this.OnIsInEUChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsDisabled", DbType="Bit NOT NULL")]
		public bool IsDisabled
		{
			get
			{
				return this._IsDisabled;
			}
			set
			{
				if ((this._IsDisabled != value))
				{
					this.OnIsDisabledChanging(value);
					this.SendPropertyChanging();
					this._IsDisabled = value;
					this.SendPropertyChanged("IsDisabled");
					this.OnIsDisabledChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AddressFields", DbType="NVarChar(500) NOT NULL", CanBeNull=false)]
		public string AddressFields
		{
			get
			{
				return this._AddressFields;
			}
			set
			{
				if ((this._AddressFields != value))
				{
					this.OnAddressFieldsChanging(value);
					this.SendPropertyChanging();
					this._AddressFields = value;
					this.SendPropertyChanged("AddressFields");
					this.OnAddressFieldsChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DiallingCode", DbType="Int")]
		public System.Nullable<int> DiallingCode
		{
			get
			{
				return this._DiallingCode;
			}
			set
			{
				if ((this._DiallingCode != value))
				{
					this.OnDiallingCodeChanging(value);
					this.SendPropertyChanging();
					this._DiallingCode = value;
					this.SendPropertyChanged("DiallingCode");
					this.OnDiallingCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DiallingExitCodes", DbType="NVarChar(50)")]
		public string DiallingExitCodes
		{
			get
			{
				return this._DiallingExitCodes;
			}
			set
			{
				if ((this._DiallingExitCodes != value))
				{
					this.OnDiallingExitCodesChanging(value);
					this.SendPropertyChanging();
					this._DiallingExitCodes = value;
					this.SendPropertyChanged("DiallingExitCodes");
					this.OnDiallingExitCodesChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DiallingTrunkCode", DbType="Int")]
		public System.Nullable<int> DiallingTrunkCode
		{
			get
			{
				return this._DiallingTrunkCode;
			}
			set
			{
				if ((this._DiallingTrunkCode != value))
				{
					this.OnDiallingTrunkCodeChanging(value);
					this.SendPropertyChanging();
					this._DiallingTrunkCode = value;
					this.SendPropertyChanged("DiallingTrunkCode");
					this.OnDiallingTrunkCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LanguageCode", DbType="NVarChar(50)")]
		public string LanguageCode
		{
			get
			{
				return this._LanguageCode;
			}
			set
			{
				if ((this._LanguageCode != value))
				{
					this.OnLanguageCodeChanging(value);
					this.SendPropertyChanging();
					this._LanguageCode = value;
					this.SendPropertyChanged("LanguageCode");
					this.OnLanguageCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyCode", DbType="NVarChar(3)")]
		public string CurrencyCode
		{
			get
			{
				return this._CurrencyCode;
			}
			set
			{
				if ((this._CurrencyCode != value))
				{
					this.OnCurrencyCodeChanging(value);
					this.SendPropertyChanging();
					this._CurrencyCode = value;
					this.SendPropertyChanged("CurrencyCode");
					this.OnCurrencyCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyFormat", DbType="NVarChar(20)")]
		public string CurrencyFormat
		{
			get
			{
				return this._CurrencyFormat;
			}
			set
			{
				if ((this._CurrencyFormat != value))
				{
					this.OnCurrencyFormatChanging(value);
					this.SendPropertyChanging();
					this._CurrencyFormat = value;
					this.SendPropertyChanged("CurrencyFormat");
					this.OnCurrencyFormatChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShortDateFormat", DbType="NVarChar(20)")]
		public string ShortDateFormat
		{
			get
			{
				return this._ShortDateFormat;
			}
			set
			{
				if ((this._ShortDateFormat != value))
				{
					this.OnShortDateFormatChanging(value);
					this.SendPropertyChanging();
					this._ShortDateFormat = value;
					this.SendPropertyChanged("ShortDateFormat");
					this.OnShortDateFormatChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LongDateFormat", DbType="NVarChar(20)")]
		public string LongDateFormat
		{
			get
			{
				return this._LongDateFormat;
			}
			set
			{
				if ((this._LongDateFormat != value))
				{
					this.OnLongDateFormatChanging(value);
					this.SendPropertyChanging();
					this._LongDateFormat = value;
					this.SendPropertyChanged("LongDateFormat");
					this.OnLongDateFormatChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeFormat", DbType="NVarChar(20)")]
		public string TimeFormat
		{
			get
			{
				return this._TimeFormat;
			}
			set
			{
				if ((this._TimeFormat != value))
				{
					this.OnTimeFormatChanging(value);
					this.SendPropertyChanging();
					this._TimeFormat = value;
					this.SendPropertyChanged("TimeFormat");
					this.OnTimeFormatChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefaultTimezone", DbType="NVarChar(50)")]
		public string DefaultTimezone
		{
			get
			{
				return this._DefaultTimezone;
			}
			set
			{
				if ((this._DefaultTimezone != value))
				{
					this.OnDefaultTimezoneChanging(value);
					this.SendPropertyChanging();
					this._DefaultTimezone = value;
					this.SendPropertyChanged("DefaultTimezone");
					this.OnDefaultTimezoneChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContinentCode", DbType="NVarChar(5)")]
		public string ContinentCode
		{
			get
			{
				return this._ContinentCode;
			}
			set
			{
				if ((this._ContinentCode != value))
				{
					this.OnContinentCodeChanging(value);
					this.SendPropertyChanging();
					this._ContinentCode = value;
					this.SendPropertyChanged("ContinentCode");
					this.OnContinentCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CountryInfo_RegionInfo", Storage="_RegionInfos", ThisKey="CountryCode", OtherKey="CountryCode")]
		public EntitySet<RegionInfo> RegionInfos
		{
			get
			{
				return this._RegionInfos;
			}
			set
			{
				this._RegionInfos.Assign(value);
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
		
		private void attach_RegionInfos(RegionInfo entity)
		{
			this.SendPropertyChanging();
			entity.CountryInfo = this;
		}
		
		private void detach_RegionInfos(RegionInfo entity)
		{
			this.SendPropertyChanging();
			entity.CountryInfo = null;
		}
	}
}
#pragma warning restore 1591
