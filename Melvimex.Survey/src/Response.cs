/*
 * Maps survey responses and their per-question answers for LINQ to SQL. A Response owns an
 * EntitySet of ResponseAnswer rows and points to its Survey. Each ResponseAnswer points back to
 * its Response and to a Question. The reference setters and the EntitySet attach and detach
 * callbacks keep both sides in step: assigning an answer's Response adds it to that Response's set
 * and copies the key, while adding to or removing from the set calls back into that setter. Column
 * setters raise PropertyChanging before a real change and PropertyChanged after it.
 */
namespace Melvimex.Survey
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System;
    
    
    /// <summary>
    /// One person's response to a survey, found again by its lookup field and value.
    /// </summary>
    [global::System.Serializable]
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Responses")]
    public class Response : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// One argument object serves every PropertyChanging event. It carries no property name, so
        /// it can be shared instead of being built per change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private long _ID;
        
        private long _SurveyID;
        
        private string _LookupField;
        
        private string _LookupValue;
        
        private string _IPAddress;
        
        private string _GeoCountry;
        
        private string _GeoRegion;
        
        private System.DateTime _DateStarted;
        
        private System.DateTime _DateEdited;
        
        /// <summary>
        /// This is the only nullable date here, so a row can have no DateCompleted while
        /// DateStarted and DateEdited always hold a value.
        /// </summary>
        private System.Nullable<System.DateTime> _DateCompleted;
        
        private EntitySet<ResponseAnswer> _ResponseAnswers;
        
        private EntityRef<Survey> _Survey;
        
        public Response()
        {
            // The set is built with this object's callbacks. Adding an answer to it therefore
            // points that answer's Response at this object, and removing one sets it to null.
            this._ResponseAnswers = new EntitySet<ResponseAnswer>(new Action<ResponseAnswer>(this.attach_ResponseAnswers), new Action<ResponseAnswer>(this.detach_ResponseAnswers));
            // An empty reference: HasLoadedOrAssignedValue stays false until LINQ to SQL loads it
            // or Survey is assigned, and until then SurveyID may be written freely.
            this._Survey = default(EntityRef<Survey>);
        }
        
        /// <summary>
        /// Identity value filled by the database. AutoSync.OnInsert writes it back after insert, so
        /// a new Response reads 0 here before SubmitChanges.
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
                // Writing the current value returns without raising either event.
                if ((this._ID != value))
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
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
                    // Once the Survey reference has been loaded or assigned, changing the raw key
                    // throws ForeignKeyReferenceAlreadyHasValueException, because the key and the
                    // referenced object would disagree; change Survey instead. Rewriting the same
                    // ID does not throw, because this check sits inside the inequality test.
                    if (this._Survey.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._SurveyID = value;
                    this.SendPropertyChanged("SurveyID");
                }
            }
        }
        
        /// <summary>
        /// A response is found again by this field name (up to 100 characters) together with
        /// LookupValue (up to 255). Both columns are NOT NULL.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LookupField", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
        public string LookupField
        {
            get
            {
                return this._LookupField;
            }
            set
            {
                if ((this._LookupField != value))
                {
                    this.SendPropertyChanging();
                    this._LookupField = value;
                    this.SendPropertyChanged("LookupField");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LookupValue", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
        public string LookupValue
        {
            get
            {
                return this._LookupValue;
            }
            set
            {
                if ((this._LookupValue != value))
                {
                    this.SendPropertyChanging();
                    this._LookupValue = value;
                    this.SendPropertyChanged("LookupValue");
                }
            }
        }
        
        /// <summary>
        /// IPAddress, GeoCountry and GeoRegion are nullable columns of at most 50, 50 and 100
        /// characters.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IPAddress", DbType="NVarChar(50)")]
        public string IPAddress
        {
            get
            {
                return this._IPAddress;
            }
            set
            {
                if ((this._IPAddress != value))
                {
                    this.SendPropertyChanging();
                    this._IPAddress = value;
                    this.SendPropertyChanged("IPAddress");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GeoCountry", DbType="NVarChar(50)")]
        public string GeoCountry
        {
            get
            {
                return this._GeoCountry;
            }
            set
            {
                if ((this._GeoCountry != value))
                {
                    this.SendPropertyChanging();
                    this._GeoCountry = value;
                    this.SendPropertyChanged("GeoCountry");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GeoRegion", DbType="NVarChar(100)")]
        public string GeoRegion
        {
            get
            {
                return this._GeoRegion;
            }
            set
            {
                if ((this._GeoRegion != value))
                {
                    this.SendPropertyChanging();
                    this._GeoRegion = value;
                    this.SendPropertyChanged("GeoRegion");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateStarted", DbType="DateTime NOT NULL")]
        public System.DateTime DateStarted
        {
            get
            {
                return this._DateStarted;
            }
            set
            {
                if ((this._DateStarted != value))
                {
                    this.SendPropertyChanging();
                    this._DateStarted = value;
                    this.SendPropertyChanged("DateStarted");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateEdited", DbType="DateTime NOT NULL")]
        public System.DateTime DateEdited
        {
            get
            {
                return this._DateEdited;
            }
            set
            {
                if ((this._DateEdited != value))
                {
                    this.SendPropertyChanging();
                    this._DateEdited = value;
                    this.SendPropertyChanged("DateEdited");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCompleted", DbType="DateTime")]
        public System.Nullable<System.DateTime> DateCompleted
        {
            get
            {
                return this._DateCompleted;
            }
            set
            {
                // Lifted comparison on Nullable<DateTime>: null against null counts as equal and
                // raises nothing, while null against a date, in either direction, counts as a
                // change.
                if ((this._DateCompleted != value))
                {
                    this.SendPropertyChanging();
                    this._DateCompleted = value;
                    this.SendPropertyChanged("DateCompleted");
                }
            }
        }
        
        /// <summary>
        /// Joins this ID to ResponseAnswer.ResponseID. The setter keeps the same EntitySet object,
        /// with its callbacks, and replaces only its contents through Assign.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Response_ResponseAnswer", Storage="_ResponseAnswers", ThisKey="ID", OtherKey="ResponseID")]
        public EntitySet<ResponseAnswer> ResponseAnswers
        {
            get
            {
                return this._ResponseAnswers;
            }
            set
            {
                this._ResponseAnswers.Assign(value);
            }
        }
        
        /// <summary>
        /// Internal, so only this assembly can read or move a response's survey. With DeleteOnNull,
        /// setting this reference to null marks the response for deletion at the next SubmitChanges
        /// instead of saving it with no survey. DeleteRule records the cascade for a database
        /// created from this mapping.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Survey_Response", Storage="_Survey", ThisKey="SurveyID", OtherKey="ID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
        internal Survey Survey
        {
            get
            {
                return this._Survey.Entity;
            }
            set
            {
                Survey previousValue = this._Survey.Entity;
                // The setter runs when the target changes, and also on the first assignment even
                // of null, since an unassigned reference still has HasLoadedOrAssignedValue false.
                if (((previousValue != value) 
                            || (this._Survey.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The old link is cleared before the response leaves the old survey's
                        // Responses. A call back into this setter during that removal then finds
                        // no survey and HasLoadedOrAssignedValue true, and returns at the check
                        // above.
                        this._Survey.Entity = null;
                        previousValue.Responses.Remove(this);
                    }
                    this._Survey.Entity = value;
                    if ((value != null))
                    {
                        value.Responses.Add(this);
                        // The key goes straight into the field, which bypasses the SurveyID setter
                        // and its exception. For a survey that is not yet inserted, this copies 0.
                        this._SurveyID = value.ID;
                    }
                    else
                    {
                        // The key is reset to 0 together with the reference. With DeleteOnNull,
                        // the row is then deleted on submit rather than saved with this 0.
                        this._SurveyID = default(long);
                    }
                    this.SendPropertyChanged("Survey");
                }
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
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
        /// Called by the EntitySet for each answer added. Pointing the answer back at this response
        /// also copies this ID into the answer's ResponseID.
        /// </summary>
        private void attach_ResponseAnswers(ResponseAnswer entity)
        {
            this.SendPropertyChanging();
            entity.Response = this;
        }
        
        private void detach_ResponseAnswers(ResponseAnswer entity)
        {
            // Called for each answer removed. The answer's ResponseID drops to 0, and because its
            // Response association is DeleteOnNull, the answer row is deleted at the next
            // SubmitChanges.
            this.SendPropertyChanging();
            entity.Response = null;
        }
    }
    
    /// <summary>
    /// The answer a response gives to one question; a response holds one per question.
    /// </summary>
    [global::System.Serializable]
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ResponseAnswers")]
    public class ResponseAnswer : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        /// <summary>
        /// ResponseID and QuestionID are both marked IsPrimaryKey, so the key is the pair; a second
        /// answer with the same pair conflicts with the first.
        /// </summary>
        private long _ResponseID;
        
        private long _QuestionID;
        
        private string _AnswerValue;
        
        private string _OtherValue;
        
        /// <summary>
        /// Nullable, so an answer may carry no data type. The lifted != treats null to null as no
        /// change.
        /// </summary>
        private System.Nullable<int> _DataType;
        
        private string _ResponseDataType;
        
        private System.Nullable<double> _ResponseDataVersion;
        
        private string _ResponseDataXml;
        
        private EntityRef<Response> _Response;
        
        private EntityRef<Question> _Question;
        
        public ResponseAnswer()
        {
            this._Response = default(EntityRef<Response>);
            this._Question = default(EntityRef<Question>);
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResponseID", DbType="BigInt NOT NULL", IsPrimaryKey=true)]
        public long ResponseID
        {
            get
            {
                return this._ResponseID;
            }
            set
            {
                if ((this._ResponseID != value))
                {
                    if (this._Response.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ResponseID = value;
                    this.SendPropertyChanged("ResponseID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuestionID", DbType="BigInt NOT NULL", IsPrimaryKey=true)]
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
                    if (this._Question.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._QuestionID = value;
                    this.SendPropertyChanged("QuestionID");
                }
            }
        }
        
        /// <summary>
        /// NText with UpdateCheck.Never: this column is left out of the optimistic-concurrency
        /// check that LINQ to SQL adds to UPDATE and DELETE statements, so a change made elsewhere
        /// is overwritten instead of being reported as a conflict.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AnswerValue", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string AnswerValue
        {
            get
            {
                return this._AnswerValue;
            }
            set
            {
                if ((this._AnswerValue != value))
                {
                    this.SendPropertyChanging();
                    this._AnswerValue = value;
                    this.SendPropertyChanged("AnswerValue");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OtherValue", DbType="NVarChar(255)")]
        public string OtherValue
        {
            get
            {
                return this._OtherValue;
            }
            set
            {
                if ((this._OtherValue != value))
                {
                    this.SendPropertyChanging();
                    this._OtherValue = value;
                    this.SendPropertyChanged("OtherValue");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataType", DbType="Int")]
        public System.Nullable<int> DataType
        {
            get
            {
                return this._DataType;
            }
            set
            {
                if ((this._DataType != value))
                {
                    this.SendPropertyChanging();
                    this._DataType = value;
                    this.SendPropertyChanged("DataType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResponseDataType", DbType="NVarChar(50)")]
        public string ResponseDataType
        {
            get
            {
                return this._ResponseDataType;
            }
            set
            {
                if ((this._ResponseDataType != value))
                {
                    this.SendPropertyChanging();
                    this._ResponseDataType = value;
                    this.SendPropertyChanged("ResponseDataType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResponseDataVersion", DbType="Float")]
        public System.Nullable<double> ResponseDataVersion
        {
            get
            {
                return this._ResponseDataVersion;
            }
            set
            {
                // Lifted comparison on a nullable double. NaN != NaN is true, so writing NaN over
                // NaN still raises both events.
                if ((this._ResponseDataVersion != value))
                {
                    this.SendPropertyChanging();
                    this._ResponseDataVersion = value;
                    this.SendPropertyChanged("ResponseDataVersion");
                }
            }
        }
        
        /// <summary>
        /// Like AnswerValue, this NText column is excluded from the concurrency check.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResponseDataXml", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string ResponseDataXml
        {
            get
            {
                return this._ResponseDataXml;
            }
            set
            {
                if ((this._ResponseDataXml != value))
                {
                    this.SendPropertyChanging();
                    this._ResponseDataXml = value;
                    this.SendPropertyChanged("ResponseDataXml");
                }
            }
        }
        
        /// <summary>
        /// Internal, and DeleteOnNull as on Response.Survey: clearing this reference marks the
        /// answer for deletion on submit. Its ResponseID key half is copied from the referenced
        /// response.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Response_ResponseAnswer", Storage="_Response", ThisKey="ResponseID", OtherKey="ID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
        internal Response Response
        {
            get
            {
                return this._Response.Entity;
            }
            set
            {
                Response previousValue = this._Response.Entity;
                if (((previousValue != value) 
                            || (this._Response.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // Cleared before the Remove. Removing the answer from the old response's
                        // set runs that response's detach_ResponseAnswers, which sets this
                        // property to null again; Entity is already null and
                        // HasLoadedOrAssignedValue is true, so that nested call fails the check
                        // above and returns at once.
                        this._Response.Entity = null;
                        previousValue.ResponseAnswers.Remove(this);
                    }
                    this._Response.Entity = value;
                    if ((value != null))
                    {
                        // Adding runs the new response's attach_ResponseAnswers, which assigns
                        // that same response back. Entity already equals value, so the nested call
                        // does nothing.
                        value.ResponseAnswers.Add(this);
                        // Copies the response's ID as it is now. For a response that is not yet
                        // inserted, that is 0.
                        this._ResponseID = value.ID;
                    }
                    else
                    {
                        this._ResponseID = default(long);
                    }
                    this.SendPropertyChanged("Response");
                }
            }
        }
        
        /// <summary>
        /// Built the same way as Response: internal, DeleteOnNull, and the raw QuestionID is copied
        /// from the question or reset to 0 when the reference is cleared.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Question_ResponseAnswer", Storage="_Question", ThisKey="QuestionID", OtherKey="ID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
        internal Question Question
        {
            get
            {
                return this._Question.Entity;
            }
            set
            {
                Question previousValue = this._Question.Entity;
                if (((previousValue != value) 
                            || (this._Question.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Question.Entity = null;
                        // The reference is emptied before the answer leaves the old question's
                        // ResponseAnswers, the same order as in the Response setter above.
                        previousValue.ResponseAnswers.Remove(this);
                    }
                    this._Question.Entity = value;
                    if ((value != null))
                    {
                        value.ResponseAnswers.Add(this);
                        // Copies the question's ID straight into the field, bypassing the
                        // QuestionID setter and its exception.
                        this._QuestionID = value.ID;
                    }
                    else
                    {
                        this._QuestionID = default(long);
                    }
                    this.SendPropertyChanged("Question");
                }
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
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
    }
}
