using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;

namespace Melvimex.Survey
{
    /// <summary>
    /// Represents a single action (Attachment or Expression) for a survey
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SurveyActions")]
    [Serializable()]
    public partial class SurveyAction : INotifyPropertyChanging, INotifyPropertyChanged {

        /// <summary>
        /// One shared instance with an empty property name serves every change notification, so
        /// PropertyChanging handlers learn that something on this object is about to change but not
        /// which property.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private long _ID;

        private long _SurveyID;

        private int _SurveyActionType;

        private string _ActionDataType;

        private double _ActionVersion;

        private string _ActionData;

        /// <summary>
        /// Lazily holds the owning Survey. HasLoadedOrAssignedValue on it decides whether SurveyID
        /// may still be set directly.
        /// </summary>
        private EntityRef<Survey> _Survey;

        #region Extensibility Method Definitions

        #endregion

        public SurveyAction()
        {
            // The EntityRef starts empty, so the Survey is not loaded or assigned and SurveyID
            // stays writable until the association is used.
            this._Survey = default(EntityRef<Survey>);

            // The partial hook runs last, after the association field is initialised.
            OnCreated();
        }

        /// <summary>
        /// The database assigns this value on insert, and AutoSync.OnInsert copies it back after
        /// SubmitChanges, so a new, unsaved object reads 0 here.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public long ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                if ((this._ID != value))
                {
                    // Order in every setter: partial hook, changing notice, store, changed notice,
                    // partial hook. Change tracking needs the changing notice before the field is
                    // overwritten.
                    this.OnIDChanging(value);
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                    this.OnIDChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SurveyID", DbType="BigInt NOT NULL")]
        public long SurveyID
        {
            get
            {
                return this._SurveyID;
            }
            set
            {
                if ((this._SurveyID != value))
                {
                    // Once the Survey reference is loaded or assigned, the key must move through
                    // the Survey property. Setting a different ID here throws instead of letting
                    // the key and the reference disagree.
                    if (this._Survey.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnSurveyIDChanging(value);
                    this.SendPropertyChanging();
                    this._SurveyID = value;
                    this.SendPropertyChanged("SurveyID");
                    this.OnSurveyIDChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SurveyActionType", DbType="Int NOT NULL")]
        public int SurveyActionType
        {
            get
            {
                return this._SurveyActionType;
            }
            set
            {
                if ((this._SurveyActionType != value))
                {
                    this.OnSurveyActionTypeChanging(value);
                    this.SendPropertyChanging();
                    this._SurveyActionType = value;
                    this.SendPropertyChanged("SurveyActionType");
                    this.OnSurveyActionTypeChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActionDataType", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
        public string ActionDataType
        {
            get
            {
                return this._ActionDataType;
            }
            set
            {
                if ((this._ActionDataType != value))
                {
                    this.OnActionDataTypeChanging(value);
                    this.SendPropertyChanging();
                    this._ActionDataType = value;
                    this.SendPropertyChanged("ActionDataType");
                    this.OnActionDataTypeChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActionVersion", DbType="Float NOT NULL")]
        public double ActionVersion
        {
            get
            {
                return this._ActionVersion;
            }
            set
            {
                if ((this._ActionVersion != value))
                {
                    this.OnActionVersionChanging(value);
                    this.SendPropertyChanging();
                    this._ActionVersion = value;
                    this.SendPropertyChanged("ActionVersion");
                    this.OnActionVersionChanged();
                }
            }
        }

        /// <summary>
        /// UpdateCheck.Never leaves this NText column out of the optimistic concurrency check, so
        /// concurrent edits to it are not detected on update.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActionData", DbType="NText NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public string ActionData
        {
            get
            {
                return this._ActionData;
            }
            set
            {
                if ((this._ActionData != value))
                {
                    this.OnActionDataChanging(value);
                    this.SendPropertyChanging();
                    this._ActionData = value;
                    this.SendPropertyChanged("ActionData");
                    this.OnActionDataChanged();
                }
            }
        }

        /// <summary>
        /// DeleteOnNull means that setting Survey to null marks this action for deletion on
        /// SubmitChanges instead of saving it as an orphan. The database cascade also removes
        /// actions when their survey is deleted.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Survey_SurveyAction", Storage="_Survey", ThisKey="SurveyID", OtherKey="ID", IsForeignKey=true, DeleteRule="CASCADE", DeleteOnNull=true)]
        internal Survey Survey
        {
            get
            {
                return this._Survey.Entity;
            }
            set
            {
                Survey previousValue = this._Survey.Entity;
                // It runs even when the value is the same but nothing is loaded yet. Assigning the
                // current null then still marks the reference as assigned.
                if (((previousValue != value) 
                            || (this._Survey.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before calling Remove. Remove can call back
                        // into this setter, and it then sees null and does not loop.
                        this._Survey.Entity = null;
                        previousValue.SurveyActions.Remove(this);
                    }
                    this._Survey.Entity = value;
                    if ((value != null))
                    {
                        // Adds this action to the new survey's collection so both sides of the
                        // association agree. The field is written directly to skip the foreign-key
                        // guard in the SurveyID setter.
                        value.SurveyActions.Add(this);
                        // A survey that has not been saved yet still has ID 0. AutoSync updates
                        // the key once the survey is inserted.
                        this._SurveyID = value.ID;
                    }
                    else
                    {
                        // With no survey the key falls back to 0.
                        this._SurveyID = default(long);
                    }
                    this.SendPropertyChanged("Survey");
                }
            }
        }
        
        /// <summary>
        /// Raised before any value of this object is about to change.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        
        /// <summary>
        /// Raised immediately after any value of this object changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// <para>Called before the construction of this object is fully complete.</para>
        /// </summary>
        partial void OnCreated();
        
        /// <summary>
        /// <para>Called before the ID value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the ID value will have. To see the old value,
        /// check here.</param>
        partial void OnIDChanging(long value);
        /// <summary>
        /// <para>Called immediately after the SurveyAction.ID value has changed.</para>
        /// </summary>
        partial void OnIDChanged();
        /// <summary>
        /// <para>Called before the SurveyID value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the SurveyID value will have. To see the old
        /// value, check here.</param>
        partial void OnSurveyIDChanging(long value);
        /// <summary>
        /// <para>Called immediately after the SurveyAction.SurveyID value has changed.</para>
        /// </summary>
        partial void OnSurveyIDChanged();
        /// <summary>
        /// <para>Called before the SurveyActionType value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the SurveyActionType value will have. To see
        /// the old value, check here.</param>
        partial void OnSurveyActionTypeChanging(int value);
        /// <summary>
        /// <para>Called immediately after the SurveyAction.SurveyActionType value has changed.</para>
        /// </summary>
        partial void OnSurveyActionTypeChanged();
        /// <summary>
        /// <para>Called before the ActionDataType value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the ActionDataType value will have. To see the
        /// old value, check here.</param>
        partial void OnActionDataTypeChanging(string value);
        /// <summary>
        /// <para>Called immediately after the SurveyAction.ActionDataType value has changed.</para>
        /// </summary>
        partial void OnActionDataTypeChanged();
        /// <summary>
        /// <para>Called before the ActionVersion value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the ActionVersion value will have. To see the
        /// old value, check here.</param>
        partial void OnActionVersionChanging(double value);
        /// <summary>
        /// <para>Called immediately after the SurveyAction.ActionVersion value has changed.</para>
        /// </summary>
        partial void OnActionVersionChanged();
        /// <summary>
        /// <para>Called before the ActionData value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the ActionData value will have. To see the old
        /// value, check here.</param>
        partial void OnActionDataChanging(string value);
        /// <summary>
        /// <para>Called immediately after the SurveyAction.ActionData value has changed.</para>
        /// </summary>
        partial void OnActionDataChanged();
        
        /// <summary>
        /// Handlers are read from the event field and invoked directly, so no notice is sent when
        /// nothing is subscribed.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the type of this action
        /// </summary>
        public SurveyActionType ActionType
        {
            // A plain cast with no range check. A stored integer outside the enum's defined values
            // comes back as an undefined enum value instead of throwing.
            get { return (SurveyActionType)this.SurveyActionType; }
            set { this.SurveyActionType = (int)value; }
        }
    }
}
