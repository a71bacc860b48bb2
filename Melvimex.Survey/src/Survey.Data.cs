/*
 * Maps rows of dbo.Questions to a LINQ to SQL entity and builds serializable report, paging and
 * result objects around surveys. Question raises change notifications before and after each write.
 * Its attach and detach callbacks keep the child collections, the parent Survey reference and the
 * foreign key in step. SurveyReport.FromSurvey walks a survey's questions and tallies each one's
 * stored response answers into counts and fractions, reading matrix layouts from XML on the
 * question. EmailSurveyResult is a survey action that renders one response as plain text or an
 * HTML list and sends it over SMTP.
 */
using System;
using System.Data;
using System.ComponentModel;
using Melvimex.ExtensionMethods;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Melvimex.Utils;

namespace Melvimex.Survey
{
    #region Linq

    /// <summary>
    /// Entity for one survey question; its columns are tracked through the PropertyChanging and
    /// PropertyChanged events, and its associations link it to its survey, its predefined answers,
    /// its display rules and the answers given in responses.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Questions")]
    [global::System.SerializableAttribute()]
    public class Question : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// One shared instance with an empty property name, so every PropertyChanging event reports
        /// that the entity is about to change without naming the member.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private long _ID;
        
        private long _SurveyID;
        
        private int _DisplayIndex;
        
        private int _QuestionType;
        
        private string _Question1;
        
        private bool _IsRequired;
        
        private bool _AllowOtherResponse;
        
        private string _ValidationExpression;
        
        private string _ValidationMessage;
        
        private int _MaxScore;
        
        private string _QuestionDataType;
        
        private System.Nullable<double> _QuestionDataVersion;
        
        private string _QuestionDataXml;
        
        private string _Notes;

        private EntitySet<ResponseAnswer> _ResponseAnswers;
        
        private EntitySet<QuestionAnswer> _QuestionAnswers;

        private EntitySet<QuestionDisplayRule> _QuestionDisplayRules;

        /// <summary>
        /// Holds the parent survey; SurveyID and this reference must agree, and the Survey setter
        /// keeps both in step.
        /// </summary>
        private EntityRef<Survey> _Survey;
        
        public Question()
        {
            // Each collection gets attach and detach callbacks, so adding or removing a child also
            // sets or clears that child's Question back-reference.
            this._ResponseAnswers = new EntitySet<ResponseAnswer>(new Action<ResponseAnswer>(this.attach_ResponseAnswers), new Action<ResponseAnswer>(this.detach_ResponseAnswers));
            this._QuestionAnswers = new EntitySet<QuestionAnswer>(new Action<QuestionAnswer>(this.attach_QuestionAnswers), new Action<QuestionAnswer>(this.detach_QuestionAnswers));
            this._QuestionDisplayRules = new EntitySet<QuestionDisplayRule>(new Action<QuestionDisplayRule>(this.attach_QuestionDisplayRules), new Action<QuestionDisplayRule>(this.detach_QuestionDisplayRules));
            // A default EntityRef has neither loaded nor assigned a value, which lets SurveyID be
            // set directly until a Survey is attached.
            this._Survey = default(EntityRef<Survey>);
        }
        
        /// <summary>
        /// The database generates the identity, and AutoSync.OnInsert copies the new value back
        /// into _ID after the insert is submitted.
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
					// Once a Survey reference is loaded or assigned, the key may only change by
					// setting Survey; changing the raw id here would make the two disagree, so it
					// throws.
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayIndex", DbType="Int NOT NULL")]
        public int DisplayIndex
        {
            get
            {
                return this._DisplayIndex;
            }
            set
            {
                if ((this._DisplayIndex != value))
                {
                    this.SendPropertyChanging();
                    this._DisplayIndex = value;
                    this.SendPropertyChanged("DisplayIndex");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuestionType", DbType="Int NOT NULL")]
        public int QuestionType
        {
            get
            {
                return this._QuestionType;
            }
            set
            {
                if ((this._QuestionType != value))
                {
                    this.SendPropertyChanging();
                    this._QuestionType = value;
                    this.SendPropertyChanged("QuestionType");
                }
            }
        }
        
        /// <summary>
        /// Stored in the column named Question; NText columns are left out of optimistic
        /// concurrency checks on update, which is why UpdateCheck is Never here and on the other
        /// NText columns.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name="Question", Storage="_Question1", DbType="NText NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public string QuestionText
        {
            get
            {
                return this._Question1;
            }
            set
            {
                if ((this._Question1 != value))
                {
                    this.SendPropertyChanging();
                    this._Question1 = value;
                    this.SendPropertyChanged("QuestionText");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsRequired", DbType="Bit NOT NULL")]
        public bool IsRequired
        {
            get
            {
                return this._IsRequired;
            }
            set
            {
                if ((this._IsRequired != value))
                {
                    this.SendPropertyChanging();
                    this._IsRequired = value;
                    this.SendPropertyChanged("IsRequired");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowOtherResponse", DbType="Bit NOT NULL")]
        public bool AllowOtherResponse
        {
            get
            {
                return this._AllowOtherResponse;
            }
            set
            {
                if ((this._AllowOtherResponse != value))
                {
                    this.SendPropertyChanging();
                    this._AllowOtherResponse = value;
                    this.SendPropertyChanged("AllowOtherResponse");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValidationExpression", DbType="NVarChar(500)")]
        public string ValidationExpression
        {
            get
            {
                return this._ValidationExpression;
            }
            set
            {
                if ((this._ValidationExpression != value))
                {
                    this.SendPropertyChanging();
                    this._ValidationExpression = value;
                    this.SendPropertyChanged("ValidationExpression");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValidationMessage", DbType="NVarChar(100)")]
        public string ValidationMessage
        {
            get
            {
                return this._ValidationMessage;
            }
            set
            {
                if ((this._ValidationMessage != value))
                {
                    this.SendPropertyChanging();
                    this._ValidationMessage = value;
                    this.SendPropertyChanged("ValidationMessage");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxScore", DbType="Int NOT NULL")]
        public int MaxScore
        {
            get
            {
                return this._MaxScore;
            }
            set
            {
                if ((this._MaxScore != value))
                {
                    this.SendPropertyChanging();
                    this._MaxScore = value;
                    this.SendPropertyChanged("MaxScore");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuestionDataType", DbType="NVarChar(50)")]
        public string QuestionDataType
        {
            get
            {
                return this._QuestionDataType;
            }
            set
            {
                if ((this._QuestionDataType != value))
                {
                    this.SendPropertyChanging();
                    this._QuestionDataType = value;
                    this.SendPropertyChanged("QuestionDataType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuestionDataVersion", DbType="Float")]
        public System.Nullable<double> QuestionDataVersion
        {
            get
            {
                return this._QuestionDataVersion;
            }
            set
            {
                // Nullable comparison treats two nulls as equal, so setting null over null raises
                // no events.
                if ((this._QuestionDataVersion != value))
                {
                    this.SendPropertyChanging();
                    this._QuestionDataVersion = value;
                    this.SendPropertyChanged("QuestionDataVersion");
                }
            }
        }
        
        /// <summary>
        /// Raw XML whose meaning depends on the question type; for matrix scale questions
        /// FromSurvey reads it through MatrixScaleData.FromXml.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuestionDataXml", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string QuestionDataXml
        {
            get
            {
                return this._QuestionDataXml;
            }
            set
            {
                if ((this._QuestionDataXml != value))
                {
                    this.SendPropertyChanging();
                    this._QuestionDataXml = value;
                    this.SendPropertyChanged("QuestionDataXml");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="NText", UpdateCheck=UpdateCheck.Never)]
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
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Question_ResponseAnswer", Storage="_ResponseAnswers", ThisKey="ID", OtherKey="QuestionID")]
        public EntitySet<ResponseAnswer> ResponseAnswers
        {
            get
            {
                return this._ResponseAnswers;
            }
            set
            {
                // Assign replaces the collection's contents, and the attach and detach callbacks
                // run for the entities added and removed.
                this._ResponseAnswers.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Question_QuestionAnswer", Storage="_QuestionAnswers", ThisKey="ID", OtherKey="QuestionID")]
        public EntitySet<QuestionAnswer> QuestionAnswers
        {
            get
            {
                return this._QuestionAnswers;
            }
            set
            {
                this._QuestionAnswers.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Question_QuestionDisplayRule", Storage="_QuestionDisplayRules", ThisKey="ID", OtherKey="QuestionID")]
        public EntitySet<QuestionDisplayRule> QuestionDisplayRules
        {
            get
            {
                return this._QuestionDisplayRules;
            }
            set
            {
                this._QuestionDisplayRules.Assign(value);
            }
        }

        /// <summary>
        /// DeleteOnNull means that setting Survey to null marks this question for deletion when
        /// changes are submitted, not just unlinking it.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Survey_Question", Storage="_Survey", ThisKey="SurveyID", OtherKey="ID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
        internal Survey Survey
        {
            get
            {
                return this._Survey.Entity;
            }
            set
            {
                Survey previousValue = this._Survey.Entity;
				// Also runs when no value was ever loaded or assigned, so the first assignment
				// goes through even if it is null.
				if (((previousValue != value) 
							|| (this._Survey.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // Clears the reference before removing this question from the old survey's
                        // collection, so a callback that sets Survey back to null finds nothing
                        // changed and returns at once.
                        this._Survey.Entity = null;
                        previousValue.Questions.Remove(this);
                    }
                    this._Survey.Entity = value;
                    if ((value != null))
                    {
                        // If adding to the new survey's collection calls back into this setter
                        // with the same survey, the reference is already set and the call does
                        // nothing, which ends the recursion.
                        value.Questions.Add(this);
                        // Writes the field directly, because the SurveyID setter would throw now
                        // that a reference is assigned.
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
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised before a change so that a change tracker listening on this event can record the
        /// entity's state before the write.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        /// <summary>
        /// Raised after the write with the public property name, for example "QuestionText" and not
        /// the storage field name.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs when a ResponseAnswer is added to ResponseAnswers; it sets the child's
        /// back-reference to this question.
        /// </summary>
        private void attach_ResponseAnswers(ResponseAnswer entity)
        {
            this.SendPropertyChanging();
            entity.Question = this;
        }
        
        /// <summary>
        /// Runs when a ResponseAnswer is removed from ResponseAnswers; it clears the child's
        /// back-reference.
        /// </summary>
        private void detach_ResponseAnswers(ResponseAnswer entity)
        {
            this.SendPropertyChanging();
            entity.Question = null;
        }

        /// <summary>
        /// Same back-reference upkeep as for response answers, applied to the predefined answers.
        /// </summary>
        private void attach_QuestionAnswers(QuestionAnswer entity)
        {
            this.SendPropertyChanging();
            entity.Question = this;
        }
        
        private void detach_QuestionAnswers(QuestionAnswer entity)
        {
            this.SendPropertyChanging();
            entity.Question = null;
        }

        /// <summary>
        /// Same back-reference upkeep, applied to display rules.
        /// </summary>
        private void attach_QuestionDisplayRules(QuestionDisplayRule entity)
        {
            this.SendPropertyChanging();
            entity.Question = this;
        }
        
        private void detach_QuestionDisplayRules(QuestionDisplayRule entity)
        {
            this.SendPropertyChanging();
            entity.Question = null;
        }

        /// <summary>
        /// Typed view of the QuestionType column; the setter goes through QuestionType, so change
        /// tracking still fires, and an integer with no matching enum member reads back as an
        /// unnamed enum value.
        /// </summary>
        public AnswerDisplayType AnswerDisplayType
        {
            get { return (AnswerDisplayType)QuestionType; }
            set { QuestionType = (int)value; }
        }

    }

    #endregion

    #region Helper Classes

    #region ListResponseInfo

	/// <summary>
	/// One page of results together with the total row count; the two values are set separately, so
	/// Items.Count can be smaller than TotalRecords.
	/// </summary>
	[Serializable]
    public class ListResponseInfo<T>
    {
        private int totalRecords;
        private List<T> items;

        #region Public Properties

        public int TotalRecords
        {
            get { return totalRecords; }
            set { totalRecords = value; }
        }

        public List<T> Items
        {
            get { return items; }
            set { items = value; }
        }

        #endregion
    }

    #endregion

    #region SurveyReport

	/// <summary>
	/// Serializable summary of a survey's results: one entry per reportable question, each holding
	/// its answers with counts and fractions.
	/// </summary>
	[Serializable]
    public class SurveyReport
    {
        private string surveyCode;
        private string title;
        private string description;
        private long responses;
        private List<SurveyReportQuestion> questions;

        #region Constructors

        public SurveyReport()
        {
            questions = new List<SurveyReportQuestion>();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns null for a null survey; otherwise it builds one SurveyReportQuestion for each
        /// question that is not skipped and fills its answers by one of three ways, chosen by
        /// display type.
        /// </summary>
        public static SurveyReport FromSurvey(Survey survey)
        {
            if (survey == null)
            {
                return null;
            }

            SurveyReport report = new SurveyReport();
            report.surveyCode = survey.SurveyCode;
            report.title = survey.Title;
            report.description = survey.Description;
            // Every fraction below divides by this survey-wide response count, not by the number
            // of people who answered the given question.
            report.responses = survey.NumberOfResponses;

            foreach (Question q in survey.Questions)
            {
                // These display types hold no tallied answers, so they get no entry in the report.
                if (q.AnswerDisplayType == AnswerDisplayType.Captcha || 
                    q.AnswerDisplayType == AnswerDisplayType.EndMessage ||
                    q.AnswerDisplayType == AnswerDisplayType.FileUpload || 
                    q.AnswerDisplayType == AnswerDisplayType.Hidden ||
                    q.AnswerDisplayType == AnswerDisplayType.PageBreak ||
                    q.AnswerDisplayType == AnswerDisplayType.StartMessage ||
                    q.AnswerDisplayType == AnswerDisplayType.DatePicker ||
                    q.AnswerDisplayType == AnswerDisplayType.TextArea)
                {
                    continue;
                }

                SurveyReportQuestion surveyReportQuestion = new SurveyReportQuestion();
                surveyReportQuestion.Question = q.QuestionText;
                report.questions.Add(surveyReportQuestion);

                // Free-text and numeric questions have no predefined answers, so each distinct
                // non-empty value that was entered becomes its own row.
                if (q.AnswerDisplayType == AnswerDisplayType.Text || q.AnswerDisplayType == AnswerDisplayType.Numeric)
                {
                    var items = q.ResponseAnswers
                        .Where(a => !String.IsNullOrEmpty(a.AnswerValue))
                        .Select(a => a.AnswerValue)
                        .OrderBy(v => v)
                        .Distinct();

                    foreach (string value in items)
                    {
                        SurveyReportAnswer surveyReportAnswer = new SurveyReportAnswer();
                        surveyReportAnswer.Answer = value;

                        // Exact match on the stored value; for example, entries "5", "7", "5" give
                        // "5" a count of 2, and with 4 survey responses its fraction is 0.5.
                        surveyReportAnswer.Count = q.ResponseAnswers
                            .Where(c => c.QuestionID == q.ID && c.AnswerValue == value).Count();

                        surveyReportAnswer.Percentage = Percentage(surveyReportAnswer.Count, report.responses);
                        surveyReportQuestion.Answers.Add(surveyReportAnswer);
                    }

                    // Continue here so that text and numeric questions do not also go through the
                    // predefined-answer and Other branches below.
                    continue;
                }

                if (q.AnswerDisplayType == AnswerDisplayType.MatrixScale)
                {
                    // Matrix questions need their column layout from the question XML; without it
                    // no score can be computed, so the report fails with an exception.
                    MatrixScaleData matrixScaleData = MatrixScaleData.FromXml(q.QuestionDataVersion, q.QuestionDataXml);

                    if (matrixScaleData == null)
                    {
                        throw new Exception("The matrix data is missing or invalid");
                    }

                    // Each predefined answer is one matrix row; its score is built up from all the
                    // columns.
                    foreach (QuestionAnswer answer in q.QuestionAnswers)
                    {
                        SurveyReportAnswer surveyReportAnswer = new SurveyReportAnswer();
                        surveyReportAnswer.Answer = answer.AnswerValue;
                        surveyReportQuestion.Answers.Add(surveyReportAnswer);
                        
                        int scoreValues = 0;
                        foreach (ScaleColumn column in matrixScaleData.Columns)
                        {
                            // Stored matrix answers hold one "row:column" line per row, for
                            // example row "Service" with column value 3 gives "Service:3" plus a
                            // newline, or "Service:Good" when LabelIsValue is set and the label is
                            // Good.
                            string match = answer.AnswerValue + ":" +
                                (matrixScaleData.LabelIsValue ? column.Label : column.Value.ToString()) + Environment.NewLine;
                            
                            var count = q.ResponseAnswers
                                .Where(c => c.QuestionID == q.ID && c.AnswerValue.Contains(match))
                                .Count();

                            // Weighted sum: if two responses chose the column worth 3 and one
                            // chose the column worth 1, the row's score is 2*3 + 1*1 = 7.
                            scoreValues += count * column.Value;
                        }

                        // Count here is the number of stored answers to the whole question, the
                        // same for every row, and not a per-row count.
                        surveyReportAnswer.Count = q.ResponseAnswers.Count;
                        float percent = Percentage(scoreValues, report.responses);
                        // Average score scaled by the maximum: 7 over 3 responses is about 2.333,
                        // and with MaxScore 3 that gives about 0.778.
                        surveyReportAnswer.Percentage = (percent / q.MaxScore);
                    }

                    continue;
                }

                // All remaining display types are tallied against their predefined answers, in the
                // order of the QuestionAnswers collection.
                foreach (QuestionAnswer a in q.QuestionAnswers)
                {
                    SurveyReportAnswer surveyReportAnswer = new SurveyReportAnswer();
                    surveyReportAnswer.Answer = a.AnswerValue;

                    // A checkbox answer stores each checked option followed by a newline in one
                    // string, so the match looks for the option plus newline anywhere in the
                    // stored value.
                    if (q.AnswerDisplayType == AnswerDisplayType.Checkboxes)
                    {
                        surveyReportAnswer.Count = q.ResponseAnswers
                            .Where(c => c.QuestionID == q.ID && c.AnswerValue.Contains(a.AnswerValue + Environment.NewLine)).Count();
                    }
                    else
                    {
                        // Single-choice types store exactly one option, so the match is an exact
                        // string comparison.
                        surveyReportAnswer.Count = q.ResponseAnswers
                            .Where(c => c.QuestionID == q.ID && c.AnswerValue == a.AnswerValue).Count();
                    }

                    surveyReportAnswer.Percentage = Percentage(surveyReportAnswer.Count, report.responses);
                    surveyReportQuestion.Answers.Add(surveyReportAnswer);
                }

                // Free-text Other entries are listed after the predefined answers, one row per
                // distinct value, with the prefix "Other: " on the displayed text.
                if (q.AllowOtherResponse)
                {
                    var items = q.ResponseAnswers
                        .Where(a => !String.IsNullOrEmpty(a.OtherValue))
                        .Select(a => a.OtherValue)
                        .OrderBy(v => v)
                        .Distinct();

                    foreach (string value in items)
                    {
                        SurveyReportAnswer surveyReportAnswer = new SurveyReportAnswer();
                        surveyReportAnswer.Answer = "Other: " + value;

                        surveyReportAnswer.Count = q.ResponseAnswers
                            .Where(c => c.QuestionID == q.ID && c.OtherValue == value).Count();
                        
                        surveyReportAnswer.Percentage = Percentage(surveyReportAnswer.Count, report.responses);
                        surveyReportQuestion.Answers.Add(surveyReportAnswer);
                    }
                }
            }
            
            return report;
        }

        /// <summary>
        /// The share of the responses; 0 when there are none.
        /// </summary>
        private static float Percentage(int count, long responses)
        {
            // Yields a fraction, not a multiple of 100: 3 of 4 responses gives 0.75, and zero
            // responses give 0 instead of NaN or infinity.
            return responses == 0 ? 0f : (float)count / (float)responses;
        }

        #endregion

        #region Public Properties

        public string SurveyCode
        {
            get { return surveyCode; }
            set { surveyCode = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public List<SurveyReportQuestion> Questions
        {
            get { return questions; }
            set { questions = value; }
        }

        public long Responses
        {
            get { return responses; }
            set { responses = value; }
        }

        #endregion
    }

	/// <summary>
	/// One report question: its text and its answer rows, in the order FromSurvey added them.
	/// </summary>
	[Serializable]
    public class SurveyReportQuestion
    {
        private string question;
        private List<SurveyReportAnswer> answers;
        
        #region Constructors

        public SurveyReportQuestion()
        {
            answers = new List<SurveyReportAnswer>();
        }

        #endregion

        #region Public Properties

        public string Question
        {
            get { return question; }
            set { question = value; }
        }

        public List<SurveyReportAnswer> Answers
        {
            get { return answers; }
            set { answers = value; }
        }

        #endregion
    }

	/// <summary>
	/// One report row; Percentage holds a fraction computed by FromSurvey, not a value scaled to
	/// 100.
	/// </summary>
	[Serializable]
    public class SurveyReportAnswer
    {
        private string answer;
        private int count;
        private float percentage;

        #region Public Properties

        public string Answer
        {
            get { return answer; }
            set { answer = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public float Percentage
        {
            get { return percentage; }
            set { percentage = value; }
        }

        #endregion
    }

    #endregion

    #region SurveyData

	/// <summary>
	/// Carries a survey together with one of its responses as a single serializable value.
	/// </summary>
	[Serializable]
    public class SurveyData
    {
        private Survey survey;
        private Response response;

        #region Constructors

        public SurveyData()
        {
        }

        public SurveyData(Survey survey, Response response)
        {
            this.survey = survey;
            this.response = response;
        }

        #endregion

        #region Public Properties

        public Survey Survey
        {
            get { return survey; }
            set { survey = value; }
        }

        public Response Response
        {
            get { return response; }
            set { response = value; }
        }

        #endregion
    }

	/// <summary>
	/// Result wrapper; the parameterless constructor leaves HadErrors false and Message null, while
	/// the other two constructors fill both fields.
	/// </summary>
	[Serializable]
    public class ResponseInfo<T>
    {
        private bool hadErrors;
        private string message;
        private T data;

        #region Constructors

        public ResponseInfo()
        {
        }

        /// <summary>
        /// When T is string, a string argument binds to this error constructor and not to the data
        /// constructor, because C# prefers the parameter whose type is not a type parameter.
        /// </summary>
        public ResponseInfo(string error)
        {
            hadErrors = true;
            message = error;
        }

        /// <summary>
        /// Success always carries the message "OK".
        /// </summary>
        public ResponseInfo(T data)
        {
            hadErrors = false;
            message = "OK";
            this.data = data;
        }

        #endregion

        #region Properties

        public bool HadErrors
        {
            get { return hadErrors;  }
            set { hadErrors = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value;  }
        }

        public T Data
        {
            get { return data; }
            set { data = value; }
        }

        #endregion
    }

    #endregion

    #region MatrixScaleData

	/// <summary>
	/// Column layout of a matrix scale question, read from and written to the question's XML
	/// column.
	/// </summary>
	[Serializable]
    public class MatrixScaleData
    {
        private List<ScaleColumn> columns;
        private bool labelIsValue;

        #region Constructors

        public MatrixScaleData()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Parses the XML with the ToObjectFromXml extension; FromSurvey treats a null result as
        /// missing or invalid data.
        /// </summary>
        public static MatrixScaleData FromXml(double? version, string xml)
        {
            return xml.ToObjectFromXml<MatrixScaleData>();
        }
        
        public string ToXml()
        {
            // The cast to object makes the call bind to the ToXml extension method; without it,
            // the call would bind to this instance method and recurse without end.
            return ((object)this).ToXml();
        }
        
        #endregion
        
        #region Public Properties

        public List<ScaleColumn> Columns
        {
            get { return columns;  }
            set { columns = value; }
        }

        /// <summary>
        /// Chooses what the stored answers hold for a column: the label when true, the numeric
        /// value when false; it shapes the match string in FromSurvey.
        /// </summary>
        public bool LabelIsValue
        {
            get { return labelIsValue; }
            set { labelIsValue = value; }
        }

        #endregion
    }

	/// <summary>
	/// One matrix column; Value is the weight added to a row's score once for each response that
	/// chose this column.
	/// </summary>
	[Serializable]
    public class ScaleColumn
    {
        private int value;
        private string label;

        #region Constructors

        public ScaleColumn()
        {
        }

        #endregion

        #region Public Properties

        public int Value
        {
            get { return value;  }
            set { this.value = value; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        #endregion
    }

    #endregion

    #endregion
}

namespace Melvimex.Survey.Actions
{
    #region EmailSurveyResult

	/// <summary>
	/// Survey action that emails one response using the SMTP settings held in its own properties.
	/// </summary>
	[Serializable]
    public class EmailSurveyResult : ISurveyAction
    {
        private string smtpServer;
        private int smtpPort;
        private string account;
        private string password;
        private bool useSmtpAutentication;
        private bool useSsl;
        private bool sendAsHtml;
        private string subject;
        private string from;
        private string to;
        private string ccTo;

        #region Constructors

        public EmailSurveyResult()
        {
        }

        #endregion

        #region Public Methods

        public void PerformAction(Survey survey, Response response)
        {
            // The + binds tighter than ?:, so only the plain-text format gets a trailing newline;
            // the HTML format is one list item per question, and "N/A" is passed as the third
            // argument to RenderQuestionsAndAnswers.
            string body = survey.RenderQuestionsAndAnswers(response, sendAsHtml ? "<li><strong>{0}</strong>: {1}</li>" : "{0}: {1}" + Environment.NewLine, "N/A");
            
            if (sendAsHtml)
            {
                // The list items only become a valid list once wrapped in a single ul element.
                body = "<ul>" + body + "</ul>";    
            }

            // The boolean result is discarded; a failed send shows up as an exception thrown out
            // of this method.
            SendEmail(this, body);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one message and one client, disposing both when done; every setting comes from
        /// the settings object, so it must be configured before PerformAction runs.
        /// </summary>
        private static bool SendEmail(EmailSurveyResult settings, string body)
        {
            using (System.Net.Mail.MailMessage m = new System.Net.Mail.MailMessage())
            using (System.Net.Mail.SmtpClient s = new System.Net.Mail.SmtpClient())
            {
                // MailAddressCollection.Add takes a string that can list several comma-separated
                // addresses; a null or empty To makes it throw.
                m.To.Add(settings.To);
                // CC is optional and added only when a value is set.
                if (!String.IsNullOrEmpty(settings.CcTo))
                {
                    m.CC.Add(settings.CcTo);
                }
                m.From = new System.Net.Mail.MailAddress(settings.From);
                m.IsBodyHtml = settings.SendAsHtml;
                m.Subject = settings.Subject;
                m.Body = body;
                s.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                s.Host = settings.SmtpServer;
                s.Port = settings.SmtpPort;
                // Credentials are attached only when authentication is turned on; otherwise the
                // account and password are not used.
                if (settings.UseSmtpAuthentication)
                {
                    s.Credentials = new System.Net.NetworkCredential(settings.SmtpAccount, settings.SmtpPassword);
                }
                // Chooses whether the SMTP connection uses SSL.
                s.EnableSsl = settings.UseSSL;
                s.Send(m);
            }

            // Send either completes or throws, so reaching this line always returns true.
            return true;
        }

        #endregion

        #region Public Properties

        public string SmtpServer
        {
            get { return smtpServer; }
            set { smtpServer = value;  }
        }

        public int SmtpPort
        {
            get { return smtpPort; }
            set { smtpPort = value; }
        }

        public string SmtpAccount
        {
            get { return account; }
            set { account = value;  }
        }

        public string SmtpPassword
        {
            get { return password; }
            set { password = value;  }
        }

        /// <summary>
        /// Property name differs from its backing field's spelling; both refer to the same flag.
        /// </summary>
        public bool UseSmtpAuthentication
        {
            get { return useSmtpAutentication; }
            set { useSmtpAutentication = value; }
        }

        public bool UseSSL
        {
            get { return useSsl; }
            set { useSsl = value; }
        }

        public bool SendAsHtml
        {
            get { return sendAsHtml; }
            set { sendAsHtml = value; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value;  }
        }

        public string From
        {
            get { return from; }
            set { from = value;  }
        }

        public string To
        {
            get { return to; }
            set { to = value; }
        }

        public string CcTo
        {
            get { return ccTo; }
            set { ccTo = value; }
        }

        #endregion
    }

    #endregion
}
