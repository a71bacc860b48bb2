using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;

namespace Melvimex.Survey
{
    /// <summary>
    /// Represents a single display rule for a question. 
    /// <para>
    /// A question can have multiple display rules. Within each rule the display condition is evaluated. 
    /// If the condition evaluates to TRUE then the display rule type is set as the question display rule. 
    /// If StopProcessing is TRUE then the application should stop processing further rules; this is useful 
    /// if you want zero or more matched rules, are willing to stop processing after first match.
    /// </para>
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.QuestionDisplayRules")]
    [Serializable()]
    public partial class QuestionDisplayRule : INotifyPropertyChanging, INotifyPropertyChanged {

        /// <summary>
        /// One shared instance with an empty property name, so PropertyChanging handlers learn only
        /// that the object is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private long _ID;

        private long _QuestionID;

        /// <summary>
        /// Sets the order in which this question's rules are evaluated. Processing stops after a
        /// matching rule whose StopProcessing is true.
        /// </summary>
        private int _ProcessingIndex;

        private int _DisplayRuleType;

        /// <summary>
        /// A plain value with no association. Nothing here checks that it names an existing
        /// question.
        /// </summary>
        private long _DisplayRuleQuestionID;

        private string _DisplayRuleCondition;

        private bool _StopProcessing;

        private EntityRef<Question> _Question;

        #region Extensibility Method Definitions

        #endregion

        public QuestionDisplayRule()
        {
            // The Question reference starts unloaded, so QuestionID stays directly settable until
            // it is assigned.
            this._Question = default(EntityRef<Question>);

            OnCreated();
        }

        /// <summary>
        /// Database identity, copied back on insert. It reads 0 until the object is saved.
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
                    // Setter order: partial hook, changing notice, store, changed notice, partial
                    // hook. The changing notice must come before the store for change tracking.
                    this.OnIDChanging(value);
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                    this.OnIDChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuestionID", DbType="BigInt NOT NULL")]
        public long QuestionID
        {
            get
            {
                return this._QuestionID;
            }
            set
            {
                if ((this._QuestionID != value))
                {
                    // Once the Question reference is loaded or assigned, a direct key change
                    // throws. Move the rule through the Question property instead.
                    if (this._Question.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnQuestionIDChanging(value);
                    this.SendPropertyChanging();
                    this._QuestionID = value;
                    this.SendPropertyChanged("QuestionID");
                    this.OnQuestionIDChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessingIndex", DbType="Int NOT NULL")]
        public int ProcessingIndex
        {
            get
            {
                return this._ProcessingIndex;
            }
            set
            {
                if ((this._ProcessingIndex != value))
                {
                    this.OnProcessingIndexChanging(value);
                    this.SendPropertyChanging();
                    this._ProcessingIndex = value;
                    this.SendPropertyChanged("ProcessingIndex");
                    this.OnProcessingIndexChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayRuleType", DbType="Int NOT NULL")]
        public int DisplayRuleType
        {
            get
            {
                return this._DisplayRuleType;
            }
            set
            {
                if ((this._DisplayRuleType != value))
                {
                    this.OnDisplayRuleTypeChanging(value);
                    this.SendPropertyChanging();
                    this._DisplayRuleType = value;
                    this.SendPropertyChanged("DisplayRuleType");
                    this.OnDisplayRuleTypeChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayRuleQuestionID", DbType="BigInt NOT NULL")]
        public long DisplayRuleQuestionID
        {
            get
            {
                return this._DisplayRuleQuestionID;
            }
            set
            {
                if ((this._DisplayRuleQuestionID != value))
                {
                    this.OnDisplayRuleQuestionIDChanging(value);
                    this.SendPropertyChanging();
                    this._DisplayRuleQuestionID = value;
                    this.SendPropertyChanged("DisplayRuleQuestionID");
                    this.OnDisplayRuleQuestionIDChanged();
                }
            }
        }

        /// <summary>
        /// The condition text is limited to 255 characters by the column. The SQL Server type is
        /// not checked on assignment, so a longer value fails only when it is saved.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayRuleCondition", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
        public string DisplayRuleCondition
        {
            get
            {
                return this._DisplayRuleCondition;
            }
            set
            {
                if ((this._DisplayRuleCondition != value))
                {
                    this.OnDisplayRuleConditionChanging(value);
                    this.SendPropertyChanging();
                    this._DisplayRuleCondition = value;
                    this.SendPropertyChanged("DisplayRuleCondition");
                    this.OnDisplayRuleConditionChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopProcessing", DbType="Bit NOT NULL")]
        public bool StopProcessing
        {
            get
            {
                return this._StopProcessing;
            }
            set
            {
                if ((this._StopProcessing != value))
                {
                    this.OnStopProcessingChanging(value);
                    this.SendPropertyChanging();
                    this._StopProcessing = value;
                    this.SendPropertyChanged("StopProcessing");
                    this.OnStopProcessingChanged();
                }
            }
        }

        /// <summary>
        /// DeleteOnNull: setting Question to null marks this rule for deletion on SubmitChanges.
        /// The database cascade also removes rules when their question is deleted.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Question_QuestionDisplayRule", Storage="_Question", ThisKey="QuestionID", OtherKey="ID", IsForeignKey=true, DeleteRule="CASCADE", DeleteOnNull=true)]
        internal Question Question
        {
            get
            {
                return this._Question.Entity;
            }
            set
            {
                Question previousValue = this._Question.Entity;
                // It also runs for an unchanged value when nothing is loaded yet, so the reference
                // becomes assigned.
                if (((previousValue != value) 
                            || (this._Question.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // Cleared before Remove, so when the collection calls back into this
                        // setter it sees null and does not recurse.
                        this._Question.Entity = null;
                        previousValue.QuestionDisplayRules.Remove(this);
                    }
                    this._Question.Entity = value;
                    if ((value != null))
                    {
                        value.QuestionDisplayRules.Add(this);
                        // The key is written to the field directly, bypassing the QuestionID
                        // guard. It is 0 while the question is unsaved.
                        this._QuestionID = value.ID;
                    }
                    else
                    {
                        // A detached rule keeps key 0 and is deleted on submit because of
                        // DeleteOnNull.
                        this._QuestionID = default(long);
                    }
                    this.SendPropertyChanged("Question");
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
        /// <para>Called immediately after the QuestionDisplayRule.ID value has changed.</para>
        /// </summary>
        partial void OnIDChanged();
        /// <summary>
        /// <para>Called before the QuestionID value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the QuestionID value will have. To see the old
        /// value, check here.</param>
        partial void OnQuestionIDChanging(long value);
        /// <summary>
        /// <para>Called immediately after the QuestionDisplayRule.QuestionID value has changed.</para>
        /// </summary>
        partial void OnQuestionIDChanged();
        /// <summary>
        /// <para>Called before the ProcessingIndex value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the ProcessingIndex value will have. To see the
        /// old value, check here.</param>
        partial void OnProcessingIndexChanging(int value);
        /// <summary>
        /// <para>Called immediately after the QuestionDisplayRule.ProcessingIndex value has changed.</para>
        /// </summary>
        partial void OnProcessingIndexChanged();
        /// <summary>
        /// <para>Called before the DisplayRuleType value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the DisplayRuleType value will have. To see
        /// the old value, check here.</param>
        partial void OnDisplayRuleTypeChanging(int value);
        /// <summary>
        /// <para>Called immediately after the QuestionDisplayRule.DisplayRuleType value has changed.</para>
        /// </summary>
        partial void OnDisplayRuleTypeChanged();
        /// <summary>
        /// <para>Called before the DisplayRuleQuestionID value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the DisplayRuleQuestionID value will have.
        /// To see the old value, check here.</param>
        partial void OnDisplayRuleQuestionIDChanging(long value);
        /// <summary>
        /// <para>Called immediately after the QuestionDisplayRule.DisplayRuleQuestionID value
        /// has changed.</para>
        /// </summary>
        partial void OnDisplayRuleQuestionIDChanged();
        /// <summary>
        /// <para>Called before the DisplayRuleCondition value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the DisplayRuleCondition value will have. To
        /// see the old value, check here.</param>
        partial void OnDisplayRuleConditionChanging(string value);
        /// <summary>
        /// <para>Called immediately after the QuestionDisplayRule.DisplayRuleCondition value
        /// has changed.</para>
        /// </summary>
        partial void OnDisplayRuleConditionChanged();
        /// <summary>
        /// <para>Called before the StopProcessing value of this object is about to change.</para>
        /// </summary>
        /// <param name="value">The new value that the StopProcessing value will have. To see the
        /// old value, check here.</param>
        partial void OnStopProcessingChanging(bool value);
        /// <summary>
        /// <para>Called immediately after the QuestionDisplayRule.StopProcessing value has changed.</para>
        /// </summary>
        partial void OnStopProcessingChanged();
        
        /// <summary>
        /// No notice is sent when nothing is subscribed.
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

        public DisplayRuleType DisplayRule
        {
            // A plain cast with no range check. An unknown stored integer comes back as an
            // undefined enum value.
            get { return (DisplayRuleType)DisplayRuleType; }
            set { DisplayRuleType = (int)value; }
        }
    }
}
