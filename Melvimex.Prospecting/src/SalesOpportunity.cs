/*
 * Maps one row of dbo.SalesOpportunities for LINQ to SQL. Each mapped column property compares the
 * new value with its backing field and, only when it differs, raises PropertyChanging, writes the
 * field and then raises PropertyChanged with the property name; this is how a DataContext learns
 * what to update. The enum properties are typed views over the integer ID columns, and Logs and
 * Messages are list views over the NText columns LogData and MessageData, held as XML. The Company
 * association keeps CompanyID and the parent company's SalesOpportunities collection in step with
 * the assigned entity.
 */
namespace Melvimex.Prospecting
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data.SqlClient;
	using Melvimex.ExtensionMethods;

	/// <summary>
	/// Sales Opportunity
	/// </summary>
	[Serializable()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.SalesOpportunities")]
	public class SalesOpportunity : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is passed for every PropertyChanging
		/// event, so handlers cannot tell from the arguments which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

		/// <summary>
		/// Gets or sets the hiring logs.
		/// </summary>
		/// <value>
		/// The hiring logs.
		/// </value>
		public List<CompanyLogItem> Logs
		{
			// The list is rebuilt from LogData on every read. Adding or removing items on the
			// returned list never reaches the column; the list has to be assigned back through the
			// setter. A null or empty LogData reads as a new empty list.
			get
			{
				if (!string.IsNullOrEmpty(this.LogData)) return this.LogData.ToObjectFromXml<List<CompanyLogItem>>();
				else return new List<CompanyLogItem>();
			}

			// Null clears the column to null; any other list is serialized to XML. The write goes
			// through the LogData property, so change notifications fire and the row is marked for
			// update.
			set
			{
				this.LogData = (value == null) ? null : value.ToXml();
			}
		}
		/// <summary>
		/// Gets or sets the company messages.
		/// </summary>
		/// <value>
		/// The company messages.
		/// </value>
		public List<CompanyMessage> Messages
		{
			// Works like Logs: each read deserializes MessageData afresh, and null or empty text
			// gives an empty list, so edits count only once the list is assigned back.
			get
			{
				if (!string.IsNullOrEmpty(this.MessageData)) return this.MessageData.ToObjectFromXml<List<CompanyMessage>>();
				else return new List<CompanyMessage>();
			}

			// Goes through the MessageData property so that the change is tracked; null stores
			// null.
			set
			{
				this.MessageData = (value == null) ? null : value.ToXml();
			}
		}

		/// <summary>
		/// Gets or sets the status.
		/// </summary>
		/// <value>
		/// The status.
		/// </value>
		public SalesOpportunityStatus Status
		{
			// A plain cast with no range check, so a stored number that matches no
			// SalesOpportunityStatus member comes back as that raw value. The setter writes
			// through OpportunityStatusID so that the change raises notifications.
			get { return (SalesOpportunityStatus)this.OpportunityStatusID; }
			set { this.OpportunityStatusID = (int)value; }
		}

		/// <summary>
		/// Gets the status text.
		/// </summary>
		/// <value>
		/// The status text.
		/// </value>
		public string StatusText
		{
			// Reads the status through Status, so the text always follows the current
			// OpportunityStatusID.
			get { return ProspectHelper.GetSalesOpportunityStatusText(this.Status); }
		}

		/// <summary>
		/// Gets or sets the stage.
		/// </summary>
		/// <value>
		/// The stage.
		/// </value>
		public SalesOpportunityStage Stage
		{
			// Same cast as Status: an unknown OpportunityStageID gives an unnamed enum value, and
			// nothing is checked on the way in.
			get { return (SalesOpportunityStage)this.OpportunityStageID; }
			set { this.OpportunityStageID = (int)value; }
		}

		/// <summary>
		/// Gets the stage text.
		/// </summary>
		/// <value>
		/// The stage text.
		/// </value>
		public string StageText
		{
			// The label comes from ProspectHelper for whatever Stage currently holds.
			get { return ProspectHelper.GetSalesOpportunityStageText(this.Stage); }
		}

		/// <summary>
		/// Gets or sets the type of the opportunity.
		/// </summary>
		/// <value>
		/// The type of the opportunity.
		/// </value>
		public SalesOpportunityType OpportunityType
		{
			// Stored as OpportunityTypeID; the cast is unchecked in both directions.
			get { return (SalesOpportunityType)this.OpportunityTypeID; }
			set { this.OpportunityTypeID = (int)value; }
		}

		/// <summary>
		/// Gets the opportunity type text.
		/// </summary>
		/// <value>
		/// The opportunity type text.
		/// </value>
		public string OpportunityTypeText
		{
			// The label comes from ProspectHelper for the current OpportunityType.
			get { return ProspectHelper.GetSalesOpportunityTypeText(this.OpportunityType); }
		}
		/// <summary>
		/// Each ColumnAttribute names one of these fields as its Storage, so LINQ to SQL fills them
		/// directly when it loads a row, and no change events are raised while it does so.
		/// </summary>
		private System.Guid _ID;

		private long _AgencyID;

		private long _CompanyID;

		private string _CompanyName;

		private string _Title;

		private string _Description;

		/// <summary>
		/// Null here stands for a NULL in the column, meaning no location is linked.
		/// </summary>
		private System.Nullable<System.Guid> _LocationID;

		private System.Nullable<System.Guid> _ContactID;

		private long _ConsultantID;

		private string _ConsultantName;

		private int _OpportunityStatusID;

		private int _OpportunityStageID;

		private int _OpportunityTypeID;

		private int _Progress;

		private int _CloseProbability;

		private System.Nullable<System.DateTime> _ProjectedCloseDate;

		private decimal _ProjectedValue;

		private System.Nullable<System.DateTime> _ActualCloseDate;

		private decimal _ActualValue;

		private System.DateTime _CreatedDate;

		private long _CreatedBy;

		private System.Nullable<System.DateTime> _DeletedDate;

		private System.Nullable<long> _DeletedBy;

		private string _XmlDataType;

		private System.Nullable<double> _XmlDataVersion;

		private string _XmlData;

		private string _Notes;

		private string _LogData;

		private string _MessageData;

		/// <summary>
		/// Holds the related Company, which is loaded on demand or assigned through the Company
		/// property.
		/// </summary>
		private EntityRef<Company> _Company;

		/// <summary>
		/// Initializes a new instance of the <see cref="SalesOpportunity"/> class.
		/// </summary>
		public SalesOpportunity()
		{
			// Starts with no company loaded or assigned, which leaves CompanyID free to be set
			// directly.
			this._Company = default(EntityRef<Company>);
		}

		/// <summary>
		/// The constructor does not assign this key, so a new opportunity holds Guid.Empty until a
		/// caller sets it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
		public System.Guid ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// An unchanged value raises no events and does not mark the entity as modified.
				if ((this._ID != value))
				{
					// The changing event has to come before the field is written, so that a
					// tracker listening to it can take the original state first.
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AgencyID", DbType = "BigInt NOT NULL")]
		public long AgencyID
		{
			get
			{
				return this._AgencyID;
			}
			set
			{
				if ((this._AgencyID != value))
				{
					this.SendPropertyChanging();
					this._AgencyID = value;
					this.SendPropertyChanged("AgencyID");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CompanyID", DbType = "BigInt NOT NULL")]
		public long CompanyID
		{
			get
			{
				return this._CompanyID;
			}
			set
			{
				if ((this._CompanyID != value))
				{
					// Once a Company entity has been loaded or assigned, the key can change only
					// through the Company property; a direct change throws. Writing back the value
					// it already has passes, because this check is reached only when the value
					// differs.
					if (this._Company.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._CompanyID = value;
					this.SendPropertyChanged("CompanyID");
				}
			}
		}
        
		/// <summary>
		/// NOT NULL with CanBeNull false, so a null name fails when changes are submitted; values
		/// are limited to 100 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CompanyName", DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
		public string CompanyName
		{
			get
			{
				return this._CompanyName;
			}
			set
			{
				if ((this._CompanyName != value))
				{
					this.SendPropertyChanging();
					this._CompanyName = value;
					this.SendPropertyChanged("CompanyName");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Title", DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
		public string Title
		{
			get
			{
				return this._Title;
			}
			set
			{
				if ((this._Title != value))
				{
					this.SendPropertyChanging();
					this._Title = value;
					this.SendPropertyChanged("Title");
				}
			}
		}
        
		/// <summary>
		/// UpdateCheck.Never keeps this NText column out of the optimistic concurrency comparison
		/// when the row is updated. The same holds for XmlData, Notes, LogData and MessageData.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Description", DbType = "NText", UpdateCheck = global::System.Data.Linq.Mapping.UpdateCheck.Never)]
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
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LocationID", DbType = "UniqueIdentifier")]
		public System.Nullable<System.Guid> LocationID
		{
			get
			{
				return this._LocationID;
			}
			set
			{
				if ((this._LocationID != value))
				{
					this.SendPropertyChanging();
					this._LocationID = value;
					this.SendPropertyChanged("LocationID");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ContactID", DbType = "UniqueIdentifier")]
		public System.Nullable<System.Guid> ContactID
		{
			get
			{
				return this._ContactID;
			}
			set
			{
				if ((this._ContactID != value))
				{
					this.SendPropertyChanging();
					this._ContactID = value;
					this.SendPropertyChanged("ContactID");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ConsultantID", DbType = "BigInt NOT NULL")]
		public long ConsultantID
		{
			get
			{
				return this._ConsultantID;
			}
			set
			{
				if ((this._ConsultantID != value))
				{
					this.SendPropertyChanging();
					this._ConsultantID = value;
					this.SendPropertyChanged("ConsultantID");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ConsultantName", DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
		public string ConsultantName
		{
			get
			{
				return this._ConsultantName;
			}
			set
			{
				if ((this._ConsultantName != value))
				{
					this.SendPropertyChanging();
					this._ConsultantName = value;
					this.SendPropertyChanged("ConsultantName");
				}
			}
		}
        
		/// <summary>
		/// Raw storage behind Status. Setting either one raises notifications only for
		/// OpportunityStatusID, not for Status or StatusText.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OpportunityStatusID", DbType = "Int NOT NULL")]
		public int OpportunityStatusID
		{
			get
			{
				return this._OpportunityStatusID;
			}
			set
			{
				if ((this._OpportunityStatusID != value))
				{
					this.SendPropertyChanging();
					this._OpportunityStatusID = value;
					this.SendPropertyChanged("OpportunityStatusID");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OpportunityStageID", DbType = "Int NOT NULL")]
		public int OpportunityStageID
		{
			get
			{
				return this._OpportunityStageID;
			}
			set
			{
				if ((this._OpportunityStageID != value))
				{
					this.SendPropertyChanging();
					this._OpportunityStageID = value;
					this.SendPropertyChanged("OpportunityStageID");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OpportunityTypeID", DbType = "Int NOT NULL")]
		public int OpportunityTypeID
		{
			get
			{
				return this._OpportunityTypeID;
			}
			set
			{
				if ((this._OpportunityTypeID != value))
				{
					this.SendPropertyChanging();
					this._OpportunityTypeID = value;
					this.SendPropertyChanged("OpportunityTypeID");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Progress", DbType = "Int NOT NULL")]
		public int Progress
		{
			get
			{
				return this._Progress;
			}
			set
			{
				if ((this._Progress != value))
				{
					this.SendPropertyChanging();
					this._Progress = value;
					this.SendPropertyChanged("Progress");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CloseProbability", DbType = "Int NOT NULL")]
		public int CloseProbability
		{
			get
			{
				return this._CloseProbability;
			}
			set
			{
				if ((this._CloseProbability != value))
				{
					this.SendPropertyChanging();
					this._CloseProbability = value;
					this.SendPropertyChanged("CloseProbability");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ProjectedCloseDate", DbType = "DateTime")]
		public System.Nullable<System.DateTime> ProjectedCloseDate
		{
			get
			{
				return this._ProjectedCloseDate;
			}
			set
			{
				if ((this._ProjectedCloseDate != value))
				{
					this.SendPropertyChanging();
					this._ProjectedCloseDate = value;
					this.SendPropertyChanged("ProjectedCloseDate");
				}
			}
		}
		
		/// <summary>
		/// The column has a scale of 0, so it keeps no decimal places and a fractional amount does
		/// not survive the round trip to the database. ActualValue is mapped the same way.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ProjectedValue", DbType = "Decimal(18,0) NOT NULL")]
		public decimal ProjectedValue
		{
			get
			{
				return this._ProjectedValue;
			}
			set
			{
				if ((this._ProjectedValue != value))
				{
					this.SendPropertyChanging();
					this._ProjectedValue = value;
					this.SendPropertyChanged("ProjectedValue");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ActualCloseDate", DbType = "DateTime")]
		public System.Nullable<System.DateTime> ActualCloseDate
		{
			get
			{
				return this._ActualCloseDate;
			}
			set
			{
				if ((this._ActualCloseDate != value))
				{
					this.SendPropertyChanging();
					this._ActualCloseDate = value;
					this.SendPropertyChanged("ActualCloseDate");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ActualValue", DbType = "Decimal(18,0) NOT NULL")]
		public decimal ActualValue
		{
			get
			{
				return this._ActualValue;
			}
			set
			{
				if ((this._ActualValue != value))
				{
					this.SendPropertyChanging();
					this._ActualValue = value;
					this.SendPropertyChanged("ActualValue");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CreatedDate", DbType = "DateTime NOT NULL")]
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
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CreatedBy", DbType = "BigInt NOT NULL")]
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
        
		/// <summary>
		/// DeletedDate and DeletedBy are both nullable, and nothing here sets one together with the
		/// other.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DeletedDate", DbType = "DateTime")]
		public System.Nullable<System.DateTime> DeletedDate
		{
			get
			{
				return this._DeletedDate;
			}
			set
			{
				if ((this._DeletedDate != value))
				{
					this.SendPropertyChanging();
					this._DeletedDate = value;
					this.SendPropertyChanged("DeletedDate");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DeletedBy", DbType = "BigInt")]
		public System.Nullable<long> DeletedBy
		{
			get
			{
				return this._DeletedBy;
			}
			set
			{
				if ((this._DeletedBy != value))
				{
					this.SendPropertyChanging();
					this._DeletedBy = value;
					this.SendPropertyChanged("DeletedBy");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_XmlDataType", DbType = "NVarChar(50)")]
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
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_XmlDataVersion", DbType = "Float")]
		public System.Nullable<double> XmlDataVersion
		{
			get
			{
				return this._XmlDataVersion;
			}
			set
			{
				if ((this._XmlDataVersion != value))
				{
					this.SendPropertyChanging();
					this._XmlDataVersion = value;
					this.SendPropertyChanged("XmlDataVersion");
				}
			}
		}
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_XmlData", DbType = "NText", UpdateCheck = global::System.Data.Linq.Mapping.UpdateCheck.Never)]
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
        
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Notes", DbType = "NText", UpdateCheck = global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public string Notes
		{
			get
			{
				return this._Notes;
			}
			set
			{
				if ((this._Notes != value))
				{
					this.SendPropertyChanging();
					this._Notes = value;
					this.SendPropertyChanged("Notes");
				}
			}
		}
        
		/// <summary>
		/// Raw XML behind Logs. Writing text here directly skips serialization, and Logs will try
		/// to parse whatever is stored.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LogData", DbType = "NText", UpdateCheck = global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public string LogData
		{
			get
			{
				return this._LogData;
			}
			set
			{
				if ((this._LogData != value))
				{
					this.SendPropertyChanging();
					this._LogData = value;
					this.SendPropertyChanged("LogData");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_MessageData", DbType = "NText", UpdateCheck = global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public string MessageData
		{
			get
			{
				return this._MessageData;
			}
			set
			{
				if ((this._MessageData != value))
				{
					this.SendPropertyChanging();
					this._MessageData = value;
					this.SendPropertyChanged("MessageData");
				}
			}
		}
        
		/// <summary>
		/// DeleteOnNull means that setting Company to null on a tracked opportunity marks it for
		/// deletion when changes are submitted, rather than leaving an orphaned row.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Company_SalesOpportunity", Storage = "_Company", ThisKey = "CompanyID", OtherKey = "ID", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
		internal Company Company
            
		{
			get
			{
				return this._Company.Entity;
			}
			set
			{
				Company previousValue = this._Company.Entity;
				// The second condition lets the very first assignment through even when it equals
				// the current entity, for example null while nothing has been loaded yet.
				if (((previousValue != value) 
							|| (this._Company.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Detaches this opportunity from both sides of the old link: the reference
						// is cleared and it is removed from the previous company's collection.
						this._Company.Entity = null;
						previousValue.SalesOpportunities.Remove(this);
					}
					this._Company.Entity = value;
					if ((value != null))
					{
						// The key is copied into the field directly, bypassing the CompanyID
						// setter and its check; PropertyChanged then names only "Company", with no
						// separate event for "CompanyID".
						value.SalesOpportunities.Add(this);
						this._CompanyID = value.ID;
					}
					else
					{
						// Clearing the company resets the key to 0, the default for long.
						this._CompanyID = default(long);
					}
					this.SendPropertyChanged("Company");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
        
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing when no handler is subscribed; otherwise it sends the shared empty-name
		/// arguments.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
        
		/// <summary>
		/// Creates new arguments on each call so that the property name reaches handlers, unlike
		/// the changing event.
		/// </summary>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
