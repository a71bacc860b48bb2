/*
 * Maps one row of the dbo.Companies table for LINQ to SQL, with each column behind a property that
 * raises PropertyChanging before a real value change and PropertyChanged after it, so a
 * DataContext can track edits. Several NText columns hold XML. Unmapped properties deserialize
 * that XML into contacts, locations, phone numbers and CompanyData on every read, and serialize it
 * back on write, so a caller must assign a modified object back for the change to reach the
 * column. Integer status and source columns surface as enums with display text from
 * ProspectHelper. Money columns are formatted as currency and rolled into a yearly recurring
 * total. An EntitySet links the company to its SalesOpportunity rows, and callbacks keep each
 * opportunity's back-reference in step.
 */
namespace Melvimex.Prospecting
{
    using Microsoft.VisualBasic;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
	using System.Collections.Generic;
	using System.Linq;
	using Melvimex.ExtensionMethods;
	#pragma warning disable 1591
    /// <summary>
    /// Every mapped property names its backing field in Storage, and LINQ to SQL reads and writes
    /// that field directly when materializing rows, bypassing the setters and their notifications.
    /// </summary>
    [Serializable]
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Companies")]
    public class Company : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned by the database identity, so it stays 0 on a new instance until the row is
        /// inserted and AutoSync.OnInsert copies the generated value back.
        /// </summary>
        private long _ID;
        private string _TradingName;
        private int _RecordStatusID;
        private int _ProspectStatusID;
        private int _ProspectSourceID;
        private string _ProspectSourceDetails;
        private string _CountryCode;
        private string _PostalCode;
        /// <summary>
        /// PhoneXml and FaxXml each hold a PhoneNumber serialized as XML;
        /// GetPhoneNumber/SetPhoneNumber and GetFaxNumber/SetFaxNumber convert between the string
        /// and the object.
        /// </summary>
        private string _PhoneXml;
        private string _FaxXml;
        private string _WebsiteURL;
        private System.Nullable<long> _AccountID;
        private string _Description;
        private string _AnzSicCode;
        private string _AnzSicClassification;
        private string _RegisteredName;
        private string _RegistrationType;
        private string _RegistrationNumber;
        /// <summary>
        /// No default is assigned in the constructor, so a new Company holds DateTime.MinValue
        /// here, which lies below the range of SQL Server's DateTime type; set it before inserting.
        /// </summary>
        private System.DateTime _CreatedDate;
        private long _CreatedBy;
        private System.Nullable<long> _AccountManagerID;
        private string _AccountManagerName;
        private System.Nullable<decimal> _TotalSales;
        private System.Nullable<decimal> _MonthlyRecurring;
        private System.Nullable<decimal> _QuarterlyRecurring;
        private System.Nullable<decimal> _YearlyRecurring;
        private System.Nullable<System.DateTime> _LastUpated;
        private long _OwnedBy;
        /// <summary>
        /// ContactsXml, LocationsXml and XmlData back the Contacts, Locations and CompanyData
        /// properties, whose objects are rebuilt from these strings on every read.
        /// </summary>
        private string _ContactsXml;
        private string _LocationsXml;
        private string _OpportunitiesXml;
        private string _XmlDataType;
        private System.Nullable<double> _XmlDataVerison;
        private string _XmlData;
        /// <summary>
        /// Child rows from SalesOpportunity joined on CompanyID; created in the constructor so the
        /// association is never null on an instance.
        /// </summary>
        private EntitySet<SalesOpportunity> _SalesOpportunities;
    
        public Company()
        {
            // The two callbacks run whenever an opportunity enters or leaves the set, keeping the
            // child's Company reference consistent with the collection.
            this._SalesOpportunities = new EntitySet<SalesOpportunity>(new Action<SalesOpportunity>(this.attach_SalesOpportunities), new Action<SalesOpportunity>(this.detach_SalesOpportunities));
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public long ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                // Every column setter follows this pattern. It raises nothing when the value is
                // unchanged. It raises PropertyChanging before the write, so change tracking can
                // capture the old state, and then PropertyChanged with the property name.
                // Assigning a property its current value therefore never marks the entity as
                // modified.
                if ((this._ID != value))
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }
        
        /// <summary>
        /// The setter does not reject null or values longer than the 250 characters the column
        /// holds; those limits belong to the column.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TradingName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
        public string TradingName
        {
            get
            {
                return this._TradingName;
            }
            set
            {
                if ((this._TradingName != value))
                {
                    this.SendPropertyChanging();
                    this._TradingName = value;
                    this.SendPropertyChanged("TradingName");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordStatusID", DbType="Int NOT NULL")]
        public int RecordStatusID
        {
            get
            {
                return this._RecordStatusID;
            }
            set
            {
                if ((this._RecordStatusID != value))
                {
                    this.SendPropertyChanging();
                    this._RecordStatusID = value;
                    this.SendPropertyChanged("RecordStatusID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProspectStatusID", DbType="Int NOT NULL")]
        public int ProspectStatusID
        {
            get
            {
                return this._ProspectStatusID;
            }
            set
            {
                if ((this._ProspectStatusID != value))
                {
                    this.SendPropertyChanging();
                    this._ProspectStatusID = value;
                    this.SendPropertyChanged("ProspectStatusID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProspectSourceID", DbType="Int NOT NULL")]
        public int ProspectSourceID
        {
            get
            {
                return this._ProspectSourceID;
            }
            set
            {
                if ((this._ProspectSourceID != value))
                {
                    this.SendPropertyChanging();
                    this._ProspectSourceID = value;
                    this.SendPropertyChanged("ProspectSourceID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProspectSourceDetails", DbType="NVarChar(200)")]
        public string ProspectSourceDetails
        {
            get
            {
                return this._ProspectSourceDetails;
            }
            set
            {
                if ((this._ProspectSourceDetails != value))
                {
                    this.SendPropertyChanging();
                    this._ProspectSourceDetails = value;
                    this.SendPropertyChanged("ProspectSourceDetails");
                }
            }
        }
        
        /// <summary>
        /// The column holds at most two characters, and no length check happens here. The value
        /// also seeds the placeholder PrimaryLocation when no locations are stored.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryCode", DbType="NVarChar(2) NOT NULL", CanBeNull=false)]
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
                    this.SendPropertyChanging();
                    this._CountryCode = value;
                    this.SendPropertyChanged("CountryCode");
                }
            }
        }
        
        /// <summary>
        /// Also copied into the placeholder PrimaryLocation when LocationsXml holds no locations.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostalCode", DbType="NVarChar(10) NOT NULL", CanBeNull=false)]
        public string PostalCode
        {
            get
            {
                return this._PostalCode;
            }
            set
            {
                if ((this._PostalCode != value))
                {
                    this.SendPropertyChanging();
                    this._PostalCode = value;
                    this.SendPropertyChanged("PostalCode");
                }
            }
        }
        
        /// <summary>
        /// UpdateCheck.Never keeps this NText column out of the optimistic-concurrency comparison
        /// LINQ to SQL makes on update, as for every NText column in this class; columns without
        /// the setting use the default check.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PhoneXml", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string PhoneXml
        {
            get
            {
                return this._PhoneXml;
            }
            set
            {
                if ((this._PhoneXml != value))
                {
                    this.SendPropertyChanging();
                    this._PhoneXml = value;
                    this.SendPropertyChanged("PhoneXml");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FaxXml", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string FaxXml
        {
            get
            {
                return this._FaxXml;
            }
            set
            {
                if ((this._FaxXml != value))
                {
                    this.SendPropertyChanging();
                    this._FaxXml = value;
                    this.SendPropertyChanged("FaxXml");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WebsiteURL", DbType="NVarChar(100)")]
        public string WebsiteURL
        {
            get
            {
                return this._WebsiteURL;
            }
            set
            {
                if ((this._WebsiteURL != value))
                {
                    this.SendPropertyChanging();
                    this._WebsiteURL = value;
                    this.SendPropertyChanged("WebsiteURL");
                }
            }
        }
        
        /// <summary>
        /// The != here is lifted over Nullable&lt;long&gt;: null against null counts as equal, so
        /// clearing an already-null AccountID raises no events, while null against any value counts
        /// as a change.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AccountID", DbType="BigInt")]
        public System.Nullable<long> AccountID
        {
            get
            {
                return this._AccountID;
            }
            set
            {
                if ((this._AccountID != value))
                {
                    this.SendPropertyChanging();
                    this._AccountID = value;
                    this.SendPropertyChanged("AccountID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if ((this._Description != value))
                {
                    this.SendPropertyChanging();
                    this._Description = value;
                    this.SendPropertyChanged("Description");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AnzSicCode", DbType="NVarChar(5)")]
        public string AnzSicCode
        {
            get
            {
                return this._AnzSicCode;
            }
            set
            {
                if ((this._AnzSicCode != value))
                {
                    this.SendPropertyChanging();
                    this._AnzSicCode = value;
                    this.SendPropertyChanged("AnzSicCode");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AnzSicClassification", DbType="NVarChar(250)")]
        public string AnzSicClassification
        {
            get
            {
                return this._AnzSicClassification;
            }
            set
            {
                if ((this._AnzSicClassification != value))
                {
                    this.SendPropertyChanging();
                    this._AnzSicClassification = value;
                    this.SendPropertyChanged("AnzSicClassification");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegisteredName", DbType="NVarChar(250)")]
        public string RegisteredName
        {
            get
            {
                return this._RegisteredName;
            }
            set
            {
                if ((this._RegisteredName != value))
                {
                    this.SendPropertyChanging();
                    this._RegisteredName = value;
                    this.SendPropertyChanged("RegisteredName");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegistrationType", DbType="NVarChar(50)")]
        public string RegistrationType
        {
            get
            {
                return this._RegistrationType;
            }
            set
            {
                if ((this._RegistrationType != value))
                {
                    this.SendPropertyChanging();
                    this._RegistrationType = value;
                    this.SendPropertyChanged("RegistrationType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegistrationNumber", DbType="NVarChar(50)")]
        public string RegistrationNumber
        {
            get
            {
                return this._RegistrationNumber;
            }
            set
            {
                if ((this._RegistrationNumber != value))
                {
                    this.SendPropertyChanging();
                    this._RegistrationNumber = value;
                    this.SendPropertyChanged("RegistrationNumber");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedDate", DbType="DateTime NOT NULL")]
        public System.DateTime CreatedDate
        {
            get
            {
                return this._CreatedDate;
            }
            set
            {
                if ((this._CreatedDate != value))
                {
                    this.SendPropertyChanging();
                    this._CreatedDate = value;
                    this.SendPropertyChanged("CreatedDate");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="BigInt NOT NULL")]
        public long CreatedBy
        {
            get
            {
                return this._CreatedBy;
            }
            set
            {
                if ((this._CreatedBy != value))
                {
                    this.SendPropertyChanging();
                    this._CreatedBy = value;
                    this.SendPropertyChanged("CreatedBy");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AccountManagerID", DbType="BigInt")]
        public System.Nullable<long> AccountManagerID
        {
            get
            {
                return this._AccountManagerID;
            }
            set
            {
                if ((this._AccountManagerID != value))
                {
                    this.SendPropertyChanging();
                    this._AccountManagerID = value;
                    this.SendPropertyChanged("AccountManagerID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AccountManagerName", DbType="NVarChar(50)")]
        public string AccountManagerName
        {
            get
            {
                return this._AccountManagerName;
            }
            set
            {
                if ((this._AccountManagerName != value))
                {
                    this.SendPropertyChanging();
                    this._AccountManagerName = value;
                    this.SendPropertyChanged("AccountManagerName");
                }
            }
        }
        
        /// <summary>
        /// Money maps to decimal; a null here is shown as $0.00 by TotalSalesText.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalSales", DbType="Money")]
        public System.Nullable<decimal> TotalSales
        {
            get
            {
                return this._TotalSales;
            }
            set
            {
                if ((this._TotalSales != value))
                {
                    this.SendPropertyChanging();
                    this._TotalSales = value;
                    this.SendPropertyChanged("TotalSales");
                }
            }
        }
        
        /// <summary>
        /// Null counts as zero in TotalYearlyRecurring and shows as $0.00 in MonthlyRecurringText;
        /// the quarterly and yearly columns below are treated the same way.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MonthlyRecurring", DbType="Money")]
        public System.Nullable<decimal> MonthlyRecurring
        {
            get
            {
                return this._MonthlyRecurring;
            }
            set
            {
                if ((this._MonthlyRecurring != value))
                {
                    this.SendPropertyChanging();
                    this._MonthlyRecurring = value;
                    this.SendPropertyChanged("MonthlyRecurring");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuarterlyRecurring", DbType="Money")]
        public System.Nullable<decimal> QuarterlyRecurring
        {
            get
            {
                return this._QuarterlyRecurring;
            }
            set
            {
                if ((this._QuarterlyRecurring != value))
                {
                    this.SendPropertyChanging();
                    this._QuarterlyRecurring = value;
                    this.SendPropertyChanged("QuarterlyRecurring");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_YearlyRecurring", DbType="Money")]
        public System.Nullable<decimal> YearlyRecurring
        {
            get
            {
                return this._YearlyRecurring;
            }
            set
            {
                if ((this._YearlyRecurring != value))
                {
                    this.SendPropertyChanging();
                    this._YearlyRecurring = value;
                    this.SendPropertyChanged("YearlyRecurring");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastUpated", DbType="DateTime")]
        public System.Nullable<System.DateTime> LastUpated
        {
            get
            {
                return this._LastUpated;
            }
            set
            {
                if ((this._LastUpated != value))
                {
                    this.SendPropertyChanging();
                    this._LastUpated = value;
                    this.SendPropertyChanged("LastUpated");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OwnedBy", DbType="BigInt NOT NULL")]
        public long OwnedBy
        {
            get
            {
                return this._OwnedBy;
            }
            set
            {
                if ((this._OwnedBy != value))
                {
                    this.SendPropertyChanging();
                    this._OwnedBy = value;
                    this.SendPropertyChanged("OwnedBy");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContactsXml", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string ContactsXml
        {
            get
            {
                return this._ContactsXml;
            }
            set
            {
                if ((this._ContactsXml != value))
                {
                    this.SendPropertyChanging();
                    this._ContactsXml = value;
                    this.SendPropertyChanged("ContactsXml");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LocationsXml", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string LocationsXml
        {
            get
            {
                return this._LocationsXml;
            }
            set
            {
                if ((this._LocationsXml != value))
                {
                    this.SendPropertyChanging();
                    this._LocationsXml = value;
                    this.SendPropertyChanged("LocationsXml");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OpportunitiesXml", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string OpportunitiesXml
        {
            get
            {
                return this._OpportunitiesXml;
            }
            set
            {
                if ((this._OpportunitiesXml != value))
                {
                    this.SendPropertyChanging();
                    this._OpportunitiesXml = value;
                    this.SendPropertyChanged("OpportunitiesXml");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_XmlDataType", DbType="NVarChar(50)")]
        public string XmlDataType
        {
            get
            {
                return this._XmlDataType;
            }
            set
            {
                if ((this._XmlDataType != value))
                {
                    this.SendPropertyChanging();
                    this._XmlDataType = value;
                    this.SendPropertyChanged("XmlDataType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_XmlDataVerison", DbType="Float")]
        public System.Nullable<double> XmlDataVerison
        {
            get
            {
                return this._XmlDataVerison;
            }
            set
            {
                if ((this._XmlDataVerison != value))
                {
                    this.SendPropertyChanging();
                    this._XmlDataVerison = value;
                    this.SendPropertyChanged("XmlDataVerison");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_XmlData", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string XmlData
        {
            get
            {
                return this._XmlData;
            }
            set
            {
                if ((this._XmlData != value))
                {
                    this.SendPropertyChanging();
                    this._XmlData = value;
                    this.SendPropertyChanged("XmlData");
                }
            }
        }
        
        /// <summary>
        /// One-to-many association: ID on this side matches CompanyID on SalesOpportunity.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Company_SalesOpportunity", Storage="_SalesOpportunities", ThisKey="ID", OtherKey="CompanyID")]
        public EntitySet<SalesOpportunity> SalesOpportunities
        {
            get
            {
                return this._SalesOpportunities;
            }
            set
            {
                // Assign replaces the set's contents rather than swapping the EntitySet instance,
                // so the attach and detach callbacks still fire for items that enter or leave.
                this._SalesOpportunities.Assign(value);
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // One shared args object with an empty property name is reused for every property,
                // so PropertyChanging listeners learn that something is about to change but not
                // which property.
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // Unlike the changing event, this passes the specific property name and builds a
                // new args object per call.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Raises PropertyChanging on the company so tracking notices the collection edit, then
        /// points the opportunity back at this company so both sides of the association agree.
        /// </summary>
        private void attach_SalesOpportunities(SalesOpportunity entity)
        {
            this.SendPropertyChanging();
            entity.Company = this;
        }
        
        private void detach_SalesOpportunities(SalesOpportunity entity)
        {
            this.SendPropertyChanging();
            // Clearing the reference detaches the opportunity from this company on the child side.
            entity.Company = null;
        }

		#region Variables
		/// <summary>
		/// Static field initializers run before any instance exists, so this is ready before the
		/// first SendPropertyChanging call.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		#endregion

		#region Properties

		public RecordStatus RecordStatus
		{
            get 
            { 
                // This is a plain cast with no range check, so an ID with no matching RecordStatus
                // member comes back as an unnamed enum value rather than failing.
                return (RecordStatus)RecordStatusID; 
            }
            set 
            {
                 // Writes through RecordStatusID, so that column's change notifications and
                 // tracking apply.
                 RecordStatusID = (int)value; 
            }
		}

        public string RecordStatusText
        {
            get
            {
                // Nothing is cached; the text follows the current RecordStatusID on every read.
                return ProspectHelper.GetRecordStatusText(RecordStatus);
            }
        }

        public ProspectStatus ProspectStatus
        {
            get
            {
                // This uses the same unchecked cast as RecordStatus, and the setter routes through
                // ProspectStatusID so change tracking sees it.
                return (ProspectStatus)ProspectStatusID;
            }
            set
            {
                ProspectStatusID = (int)value;
            }
        }

        public string ProspectStatusText
        {
            get
            {
                return ProspectHelper.GetProspectStatusText(ProspectStatus);
            }
        }

        public ProspectSource ProspectSource
        {
            get
            {
                // The cast is unchecked and the setter writes through ProspectSourceID, as with
                // the other enum properties.
                return (ProspectSource)ProspectSourceID;
            }
            set
            {
                ProspectSourceID = (int)value;
            }
        }

        public string ProspectSourceText
        {
            get
            {
                return ProspectHelper.GetProspectSourceText(ProspectSource);
            }
        }

		public List<CompanyContact> Contacts
		{
			// Deserializes a fresh list on every read, or returns an empty one when ContactsXml is
			// null or empty. Edits to the returned list or its items stay local until a list is
			// assigned back, which reserializes the whole list into ContactsXml.
			get { return ContactsXml.IsNotEmpty() ? ContactsXml.ToObjectFromXml<List<CompanyContact>>() : new List<CompanyContact>(); }
			// Replaces the whole column; nothing is merged with what was stored before.
			set { ContactsXml = value.ToXml(); }
		}


		public List<CompanyLocation> Locations
		{
			// Follows the same rule as Contacts: each read yields an independent copy, and only an
			// assignment writes LocationsXml.
			get { return LocationsXml.IsNotEmpty() ? LocationsXml.ToObjectFromXml<List<CompanyLocation>>() : new List<CompanyLocation>(); }
			set { LocationsXml = value.ToXml(); }
		}

		public CompanyContact PrimaryContact
		{
			get 
			{
				var list = Contacts;
				// With no stored contacts this returns a new blank contact that is saved nowhere.
				// With contacts, it returns the first one flagged primary, or null if none is
				// flagged.
				return (list == null || list.Count == 0) ? new CompanyContact() : list.Where(c => c.IsPrimary == true).FirstOrDefault();
			}
			set
			{
				// A null assignment is ignored rather than clearing the primary contact.
				if (value == null)
				{
					return;
				}

				// Flagged before merging, so whichever branch runs below leaves a primary contact
				// in the list.
				value.IsPrimary = true;				
				// Works on a deserialized copy; nothing reaches ContactsXml until the assignment
				// at the end.
				var list = Contacts;

				if (list == null || list.Count == 0)
				{
					list = new List<CompanyContact>();
					list.Add(value);
				}
				else
				{
					// Only the first contact flagged primary is considered if several carry the
					// flag.
					var item = list.Where(c => c.IsPrimary).FirstOrDefault();
					
					if (item == null)
					{
						// With no primary contact yet, the new one goes to index 0, ahead of the
						// existing contacts.
						list.Insert(0, value);
					}
					else
					{
						// An existing primary keeps its place and takes values from the new
						// contact through CopyPropertiesFrom, so the passed object itself is not
						// stored. For example, with [A, B primary] and new value C, the list stays
						// two long, with B holding C's values.
						item.CopyPropertiesFrom(value);
					}
				}
				
				// Writing back serializes the merged list and raises the ContactsXml change
				// events.
				Contacts = list;
			}
		}

		public CompanyLocation PrimaryLocation
		{
			get 
			{
				var list = Locations;
				// When no locations are stored, the placeholder copies this company's CountryCode
				// and PostalCode columns and is not saved. Otherwise the first location flagged
				// primary is returned, or null if none is flagged.
				return (list == null || list.Count == 0) ? new CompanyLocation { CountryCode = this.CountryCode, PostalCode = this.PostalCode } : list.Where(l => l.IsPrimary == true).FirstOrDefault();
			}
			set
			{
				if (value == null)
				{
					return;
				}

				// The merge matches PrimaryContact: null is ignored, an existing primary is
				// overwritten in place, the value is inserted at index 0 when none is primary, and
				// an empty store starts a new list.
				value.IsPrimary = true;				
				var list = Locations;

				if (list == null || list.Count == 0)
				{
					list = new List<CompanyLocation>();
					list.Add(value);
				}
				else
				{
					var item = list.Where(l => l.IsPrimary).FirstOrDefault();
					
					if (item == null)
					{
						list.Insert(0, value);
					}
					else
					{
						item.CopyPropertiesFrom(value);
					}
				}
				
				// Writes the merged list back into LocationsXml.
				Locations = list;
			}
		}

        public CompanyData CompanyData
        {
            get 
            { 
                // Each read returns a new CompanyData object, so changes only persist when it is
                // assigned back, as InsertLogItem does.
                return (XmlData.IsNotEmpty()) ? XmlData.ToObjectFromXml<CompanyData>() : new CompanyData(); 
            }
            set 
            { 
                XmlData = value.ToXml(); 
            }
        }

        public string TotalSalesText
        {
            get
            {
                // Null yields the literal "$0.00"; a value uses the standard "C" currency format
                // of the current culture.
                return (TotalSales != null) ? TotalSales.Value.ToString("C") : "$0.00";
            }
        }

        public string MonthlyRecurringText
        {
            get
            {
                return (MonthlyRecurring != null) ? MonthlyRecurring.Value.ToString("C") : "$0.00";
            }
        }

        public string QuarterlyRecurringText
        {
            get
            {
                return (QuarterlyRecurring != null) ? QuarterlyRecurring.Value.ToString("C") : "$0.00";
            }
        }

        public string YearlyRecurringText
        {
            get
            {
                return (YearlyRecurring != null) ? YearlyRecurring.Value.ToString("C") : "$0.00";
            }
        }

        public decimal TotalYearlyRecurring
        {
            get
            {
                // Annualizes the recurring amounts, with nulls counting as zero. Monthly 100,
                // quarterly 300 and yearly 50 give 100*12 + 300*4 + 50 = 2450.
                return ((MonthlyRecurring ?? 0m) * 12) + ((QuarterlyRecurring ?? 0m) * 4) + (YearlyRecurring ?? 0m);
            }
        }

        public string TotalYearlyRecurringText
        {
            get
            {
                // The total is never null, so the "C" format is applied directly with no fallback
                // string.
                return TotalYearlyRecurring.ToString("C");
            }
        }
		#endregion

        #region Methods

		public CompanyContact GetContact(Guid id)
		{
			// Searches a freshly deserialized list and returns null when no Id matches. The
			// contact returned is a copy, so edits to it do not reach ContactsXml on their own.
			return Contacts.Where(c => c.Id == id).FirstOrDefault();
		}


		public CompanyLocation GetLocation(Guid id)
		{
			// Has the same copy semantics as GetContact, over LocationsXml.
			return Locations.Where(l => l.Id == id).FirstOrDefault();
		}

		public SalesOpportunity GetOpportunity(Guid id)
		{
			// Filters the EntitySet in memory, so each call enumerates the whole set, loading it
			// first if it has not been loaded yet. Returns null when no ID matches.
			return SalesOpportunities.Where(o => o.ID == id).FirstOrDefault();
		}

        public void InsertLogItem(string action, string userName)
        {
            // The timestamp is local time from DateTime.Now.
            var logItem = new CompanyLogItem { Action = action, Timestamp = DateTime.Now, UserName = userName };

            // Takes a copy, prepends to it and assigns it back. Without the assignment the entry
            // would be lost, because CompanyData is rebuilt from XmlData on every read.
            var companyData = CompanyData;

			// Index 0 keeps the newest entry first.
			companyData.Logs.Insert(0, logItem);
			this.CompanyData = companyData;

            // The company goes straight to ProspectHelper.UpdateCompany, so every log entry
            // triggers that call.
            ProspectHelper.UpdateCompany(this);
        }

        public PhoneNumber GetPhoneNumber()
        {
            if (PhoneXml.IsEmpty())
            {
                return null;
            }
            else
            {
                try
                {
                    // Unreadable XML is caught and reported as null, the same result as an empty
                    // column, so callers cannot tell the two cases apart.
                    return PhoneXml.ToObjectFromXml<PhoneNumber>();
                }
                catch
                {
                    return null;
                }
            }
        }

        public string DisplayPhoneNumber
        {
            get
            {
                // Empty when there is no readable number; otherwise the display form, which can
                // itself be empty for very short numbers. Each call to GetPhoneNumber parses the
                // XML again.
                return (GetPhoneNumber() != null) ? GetPhoneNumber().FormatForDisplay : string.Empty;
            }
        }

        public void SetPhoneNumber(PhoneNumber p)
        {
            if (p == null)
            {
                // Null clears the column rather than storing an empty serialized object.
                PhoneXml = null;
                return;
            }
            else
            {
                PhoneXml = p.ToXml();
            }
        }

        public PhoneNumber GetFaxNumber()
        {
            // Applies the same rules as GetPhoneNumber to FaxXml: empty or unreadable content
            // yields null.
            if (FaxXml.IsEmpty())
            {
                return null;
            }
            else
            {
                try
                {
                    return FaxXml.ToObjectFromXml<PhoneNumber>();
                }
                catch
                {
                    return null;
                }
            }
        }

        public void SetFaxNumber(PhoneNumber p)
        {
            if (p == null)
            {
                // Null clears FaxXml; otherwise the whole number is serialized into it.
                FaxXml = null;
                return;
            }
            else
            {
                FaxXml = p.ToXml();
            }
        }

        #endregion  

	}
    #pragma warning restore 1591
}
