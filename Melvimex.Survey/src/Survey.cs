/*
 * Maps one row of the dbo.Surveys table through LINQ to SQL attributes, raising change
 * notifications and keeping three child collections (responses, actions, questions) linked back to
 * this survey. On top of that data, InitializeSurvey splits the questions, taken in DisplayIndex
 * order, into numbered pages held in the pages field. GetPage and GetNextPage read that list
 * without a null check, so InitializeSurvey, or the Pages setter, has to run first. For a given
 * response, display rules compare stored answer values to decide which questions and pages are
 * shown. The class also renders question and answer text and runs the actions configured for a
 * saved response.
 */
namespace Melvimex.Survey {
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System.Text;
    using System;
    using Melvimex.ExtensionMethods;
    
    
    [global::System.Serializable]
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Surveys")]
    public class Survey : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// One shared instance serves every PropertyChanging event. Its property name is empty, so
        /// listeners learn only that this entity is about to change, not which member.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// A single logger for the class. It traces page layout, rule matching and navigation, and
        /// records failed survey actions.
        /// </summary>
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        
        private long _ID;
        
        private string _SurveyCode;
        
        private string _Website;
        
        private string _Title;
        
        private string _Description;
        
        private System.DateTime _DateCreated;
        
        private string _CreatedBy;
        
        private long _NumberOfViews;
        
        private long _NumberOfResponses;
        
        private int _SurveyStatusType;
        
        private bool _UseAnswerScoring;
        
        private System.Data.Linq.Binary _DateArchived;
        
        private System.Nullable<System.DateTime> _ArchivedBy;
        
        private string _Notes;
        
        private EntitySet<Response> _Responses;
        
        private EntitySet<SurveyAction> _SurveyActions;
        
        private EntitySet<Question> _Questions;

        /// <summary>
        /// Stays null until InitializeSurvey or the Pages setter assigns it. When InitializeSurvey
        /// builds it, page numbers start at 1 and rise by one in list order.
        /// </summary>
        private List<SurveyPage> pages;
        
        /// <summary>
        /// Each EntitySet gets attach and detach callbacks. Adding a child to a collection sets the
        /// child's Survey reference to this object, and removing the child clears it, so both sides
        /// of the relation stay consistent without extra calls.
        /// </summary>
        public Survey()
        {
            this._Responses = new EntitySet<Response>(new Action<Response>(this.attach_Responses), new Action<Response>(this.detach_Responses));
            this._SurveyActions = new EntitySet<SurveyAction>(new Action<SurveyAction>(this.attach_SurveyActions), new Action<SurveyAction>(this.detach_SurveyActions));
            this._Questions = new EntitySet<Question>(new Action<Question>(this.attach_Questions), new Action<Question>(this.detach_Questions));
        }
        
        /// <summary>
        /// Primary key filled by the database identity. AutoSync.OnInsert copies the new value back
        /// into the object after an insert.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
        public long ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                // Change events fire only when the value really differs, so assigning the same
                // value does not make listeners, including change tracking, see an edit. The same
                // pattern is used by every column property below.
                if ((this._ID != value))
                {
                    // PropertyChanging is raised before the field is written, so a listener can
                    // still read the old value.
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SurveyCode", DbType="NVarChar(50) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public string SurveyCode
        {
            get
            {
                return this._SurveyCode;
            }
            set
            {
                if ((this._SurveyCode != value))
                {
                    this.SendPropertyChanging();
                    this._SurveyCode = value;
                    this.SendPropertyChanged("SurveyCode");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Website", DbType="NVarChar(255) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public string Website
        {
            get
            {
                return this._Website;
            }
            set
            {
                if ((this._Website != value))
                {
                    this.SendPropertyChanging();
                    this._Website = value;
                    this.SendPropertyChanged("Website");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Title", DbType="NVarChar(255) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public System.DateTime DateCreated
        {
            get
            {
                return this._DateCreated;
            }
            set
            {
                if ((this._DateCreated != value))
                {
                    this.SendPropertyChanging();
                    this._DateCreated = value;
                    this.SendPropertyChanged("DateCreated");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="NVarChar(255) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
        public string CreatedBy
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumberOfViews", DbType="BigInt NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public long NumberOfViews
        {
            get
            {
                return this._NumberOfViews;
            }
            set
            {
                if ((this._NumberOfViews != value))
                {
                    this.SendPropertyChanging();
                    this._NumberOfViews = value;
                    this.SendPropertyChanged("NumberOfViews");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumberOfResponses", DbType="BigInt NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public long NumberOfResponses
        {
            get
            {
                return this._NumberOfResponses;
            }
            set
            {
                if ((this._NumberOfResponses != value))
                {
                    this.SendPropertyChanging();
                    this._NumberOfResponses = value;
                    this.SendPropertyChanged("NumberOfResponses");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SurveyStatusType", DbType="Int NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public int SurveyStatusType
        {
            get
            {
                return this._SurveyStatusType;
            }
            set
            {
                if ((this._SurveyStatusType != value))
                {
                    this.SendPropertyChanging();
                    this._SurveyStatusType = value;
                    this.SendPropertyChanged("SurveyStatusType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UseAnswerScoring", DbType="Bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool UseAnswerScoring
        {
            get
            {
                return this._UseAnswerScoring;
            }
            set
            {
                if ((this._UseAnswerScoring != value))
                {
                    this.SendPropertyChanging();
                    this._UseAnswerScoring = value;
                    this.SendPropertyChanged("UseAnswerScoring");
                }
            }
        }
        
        /// <summary>
        /// A rowversion column that the database sets. AutoSync.Always reads it back after each
        /// insert and update, and IsVersion makes LINQ to SQL use it as the row's token for update
        /// conflict checks.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateArchived", AutoSync=AutoSync.Always, DbType="rowversion", CanBeNull=true, IsDbGenerated=true, IsVersion=true, UpdateCheck=UpdateCheck.Never)]
        public System.Data.Linq.Binary DateArchived
        {
            get
            {
                return this._DateArchived;
            }
            set
            {
                if ((this._DateArchived != value))
                {
                    this.SendPropertyChanging();
                    this._DateArchived = value;
                    this.SendPropertyChanged("DateArchived");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ArchivedBy", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> ArchivedBy
        {
            get
            {
                return this._ArchivedBy;
            }
            set
            {
                if ((this._ArchivedBy != value))
                {
                    this.SendPropertyChanging();
                    this._ArchivedBy = value;
                    this.SendPropertyChanged("ArchivedBy");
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
        
        /// <summary>
        /// Holds the Response rows whose SurveyID equals this survey's ID. The setter calls Assign,
        /// which replaces the contents through the detach and attach callbacks.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Survey_Response", Storage="_Responses", ThisKey="ID", OtherKey="SurveyID")]
        public EntitySet<Response> Responses
        {
            get
            {
                return this._Responses;
            }
            set
            {
                this._Responses.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Survey_SurveyAction", Storage="_SurveyActions", ThisKey="ID", OtherKey="SurveyID")]
        public EntitySet<SurveyAction> SurveyActions
        {
            get
            {
                return this._SurveyActions;
            }
            set
            {
                this._SurveyActions.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Survey_Question", Storage="_Questions", ThisKey="ID", OtherKey="SurveyID")]
        public EntitySet<Question> Questions
        {
            get
            {
                return this._Questions;
            }
            set
            {
                this._Questions.Assign(value);
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Passes the shared empty-name args, so this method allocates nothing.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        /// <summary>
        /// Creates new args on each call so that they carry the changed property's name.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// The survey raises PropertyChanging before the child's back-reference is set. The other
        /// attach methods below follow the same order.
        /// </summary>
        private void attach_Responses(Response entity)
        {
            this.SendPropertyChanging();
            entity.Survey = this;
        }
        
        /// <summary>
        /// Detaching clears the child's Survey reference. The child therefore no longer points at
        /// this survey once it leaves the collection.
        /// </summary>
        private void detach_Responses(Response entity)
        {
            this.SendPropertyChanging();
            entity.Survey = null;
        }
        
        private void attach_SurveyActions(SurveyAction entity)
        {
            this.SendPropertyChanging();
            entity.Survey = this;
        }
        
        private void detach_SurveyActions(SurveyAction entity)
        {
            this.SendPropertyChanging();
            entity.Survey = null;
        }
        
        private void attach_Questions(Question entity)
        {
            this.SendPropertyChanging();
            entity.Survey = this;
        }
        
        private void detach_Questions(Question entity)
        {
            this.SendPropertyChanging();
            entity.Survey = null;
        }

        /// <summary>
        /// Casts the stored int to the enum and back. The cast passes values that match no defined
        /// member through unchanged.
        /// </summary>
        public SurveyStatusType SurveyStatus
        {
            get { return (SurveyStatusType)SurveyStatusType; }
            set { SurveyStatusType = (int)value; }
        }

        /// <summary>
        /// Adds up MaxScore over every question, including message and page-break entries. The
        /// result is 0 when there are no questions.
        /// </summary>
        public int MaximumScore
        {
            get 
            {
                return Questions.Select(q => q.MaxScore).Sum(); 
            }
        }
        
        public List<SurveyPage> Pages
        {
            get { return pages; }
            set { pages = value; }
        }

        /// <summary>
        /// Builds a new list on each call. OrderBy is a stable sort, so questions with equal
        /// DisplayIndex keep their order from the collection.
        /// </summary>
        public List<Question> AllQuestions
        {
            get { return Questions.OrderBy(q => q.DisplayIndex).ToList(); }
        }

        /// <summary>
        /// Example, with entries in DisplayIndex order: StartMessage S, A with no rules, B and C
        /// with equal rule sets, D with no rules, a PageBreak, EndMessage E. The result is page 1
        /// [S], page 2 [A], page 3 [B, C], page 4 [D], page 5 [] and page 6 [E]. The break opens
        /// page 5, and the end message then opens page 6, so page 5 stays empty. DisplayPage later
        /// skips empty pages like that one.
        /// </summary>
        public void InitializeSurvey()
        {
            pages = new List<SurveyPage>();
            // Holds the display rules of the last question added to the current page, if that
            // question had rules. It is null when the page's latest entry had no rules or a page
            // boundary was just made. Consecutive questions share a page only when their rule sets
            // match.
            List<QuestionDisplayRule> lastRules = null;
            var pageNumber = 1;
            var currentPage = new SurveyPage(pageNumber);
            pages.Add(currentPage);
            foreach (var q in Questions.OrderBy(q => q.DisplayIndex))
            {
                switch (q.AnswerDisplayType)
                {
                    // A start message ends the current page, so whatever follows begins on a new
                    // page.
                    case AnswerDisplayType.StartMessage:
                        currentPage.Questions.Add(q);
                        pageNumber++;
                        currentPage = new SurveyPage(pageNumber);
                        pages.Add(currentPage);
                        lastRules = null;
                        break;
                    // An end message always starts a new page and becomes that page's first entry.
                    case AnswerDisplayType.EndMessage:
                        pageNumber++;
                        currentPage = new SurveyPage(pageNumber);
                        pages.Add(currentPage);
                        currentPage.Questions.Add(q);
                        lastRules = null;
                        break;
                    // A page break opens an empty page and adds no entry of its own.
                    case AnswerDisplayType.PageBreak:
                        pageNumber++;
                        currentPage = new SurveyPage(pageNumber);
                        pages.Add(currentPage);
                        lastRules = null;
                        break;
                    default:
                        if (q.QuestionDisplayRules.Count > 0)
                        {
                            // A question with rules goes onto a fresh page, such as one opened by
                            // a start message or a page break, without any rule comparison.
                            if (currentPage.Questions.Count == 0)
                            {
                                // nothing in here, add regardless
                                currentPage.Questions.Add(q);
                                lastRules = q.QuestionDisplayRules.ToList();
                            }
                            else
                                if (lastRules == null)
                                {
                                    pageNumber++;
                                    currentPage = new SurveyPage(pageNumber);
                                    currentPage.Questions.Add(q);
                                    pages.Add(currentPage);
                                    lastRules = q.QuestionDisplayRules.ToList();
                                }
                                else if (RulesMatch(lastRules, q))
                                {
                                    currentPage.Questions.Add(q);
                                    lastRules = q.QuestionDisplayRules.ToList();
                                }
                                else
                                {
                                    pageNumber++;
                                    currentPage = new SurveyPage(pageNumber);
                                    currentPage.Questions.Add(q);
                                    pages.Add(currentPage);
                                    lastRules = q.QuestionDisplayRules.ToList();
                                }
                        }
                        else
                        {
                            // A question without rules that follows a rule-bearing group must not
                            // share that group's page. Otherwise the group's conditions would hide
                            // or show it along with the group.
                            if (lastRules != null)
                            {
                                pageNumber++;
                                currentPage = new SurveyPage(pageNumber);
                                currentPage.Questions.Add(q);
                                pages.Add(currentPage); 
                            }
                            else
                            {
                                currentPage.Questions.Add(q);
                            }
                            // Reset so that the next rule-bearing question starts its own page and
                            // is not compared against older rules.
                            lastRules = null;
                        }
                        break;
                }
            }
            // Writes the finished layout to the debug log, page by page.
            foreach (var p in pages)
            {
                log.Debug("Page :" + p.PageNumber);
                foreach (var q in p.Questions)
                    log.Debug("Q: "+q.QuestionText);
                log.Debug("--------------------");
            }
        }


        /// <summary>
        /// Returns true only when both sets have the same number of rules and each rule in the list
        /// has a counterpart in the question's rules with equal type, related question ID and
        /// condition. Order does not matter, and ProcessingIndex and StopProcessing are not
        /// compared.
        /// </summary>
        private bool RulesMatch(List<QuestionDisplayRule> rules, Question question)
        {
            log.Debug("Checking if rules match - last rules count: "+rules.Count);
            // A question without rules never matches. In InitializeSurvey this method is called
            // only for questions that have rules.
            if (question.QuestionDisplayRules == null || question.QuestionDisplayRules.Count == 0)
            {
                log.Debug("The current Q has no rules");
                return false;
            }

            // The count check is cheap, so a set of a different size is rejected before any
            // per-rule search.
            if (rules.Count != question.QuestionDisplayRules.Count)
            {
                log.Debug("The current Q has a different amount of rules: "+question.QuestionDisplayRules.Count);
                return false;
            }

            foreach (var rule in rules)
            {
                log.Debug("Looking for matches to the rule - related Q: " + rule.DisplayRuleQuestionID+", Condition: "+rule.DisplayRuleCondition+", RuleType: "+rule.DisplayRule);
                var match = question.QuestionDisplayRules.Where(r => r.DisplayRuleType == rule.DisplayRuleType
                                                                     &&
                                                                     r.DisplayRuleQuestionID ==
                                                                     rule.DisplayRuleQuestionID
                                                                     && r.DisplayRuleCondition ==
                                                                        rule.DisplayRuleCondition).FirstOrDefault();
                if (match == null)
                {
                    log.Debug("No match found");
                    return false;
                }
            }
            log.Debug("Match found, yay!");
            return true;
        }
        
        /// <summary>
        /// Tries each page number after the current one in turn and returns the first page that
        /// DisplayPage accepts. It makes at most pages.Count - 1 attempts. Example: with 6 pages
        /// and current page 2, it checks pages 3 to 7, and page 7 does not exist, so GetPage
        /// returns null for it. The method returns null when no page qualifies.
        /// </summary>
        public SurveyPage GetNextPage(int currentPageNumber, Response response)
        {
            log.Debug("Getting next page.. current page: " + currentPageNumber);
            // Page 0 is treated as page 1, as in GetPage, so the first candidate page is 2.
            if (currentPageNumber == 0)
            {
                currentPageNumber = 1;
                log.Debug("Page number forced to 1");
            }
            
            for (int i = 1; i < pages.Count; i++)
            {
                log.Debug("Checking page number: " + (currentPageNumber + i));
                var nextPage = GetPage(currentPageNumber + i);
                if (DisplayPage(nextPage, response))
                {
                    log.Debug("Returning page: " + nextPage.PageNumber);
                    return nextPage;
                }
            }
            log.Debug("There is no next page to display!");
            return null;
        }

        /// <summary>
        /// Shows a page when at least one of its questions passes DisplayQuestion. A null page, or
        /// one with no questions, is never shown, which is how the empty pages from
        /// InitializeSurvey get skipped.
        /// </summary>
        private bool DisplayPage(SurveyPage page, Response response)
        {
            if (page == null || page.Questions == null || page.Questions.Count == 0)
                return false;
            
            foreach(Question q in page.Questions)
                if (DisplayQuestion(q, response))
                    return true;

            return false;
        }

        /// <summary>
        /// Maps 0 to 1. A number with no matching page gives null.
        /// </summary>
        public SurveyPage GetPage(int pageNum)
        {
            if(pageNum == 0)
                pageNum = 1;
            
            return pages.Where(p => p.PageNumber == pageNum).FirstOrDefault();
        }


        /// <summary>
        /// Rules run in ProcessingIndex order, and display starts as true. MustDisplayIf ends
        /// processing at once with its result. OnlyDisplayIf sets display to its condition, and
        /// DoNotDisplayIf sets it to the negation. Each of those two returns early when
        /// StopProcessing is set; otherwise later rules overwrite display. Example: OnlyDisplayIf
        /// Q5 == "Yes" without a stop, then DoNotDisplayIf Q6 == "No". With answers Q5 "Yes" and Q6
        /// "No", the first rule gives true and the second gives false, so the question is hidden.
        /// </summary>
        public bool DisplayQuestion(Question question, Response response)
        {
            // A question without rules is always displayable.
            if (question.QuestionDisplayRules.Count == 0)
                return true;

            var display = true;
            foreach (var rule in question.QuestionDisplayRules.OrderBy(r => r.ProcessingIndex))
            {
                switch (rule.DisplayRule)
                {
                    case DisplayRuleType.MustDisplayIf:
                        display = AnswerMeetsCondition(rule.DisplayRuleQuestionID, rule.DisplayRuleCondition, response);
                        return display;
                    case DisplayRuleType.OnlyDisplayIf:
                        display = AnswerMeetsCondition(rule.DisplayRuleQuestionID, rule.DisplayRuleCondition, response);
                        if (rule.StopProcessing)
                            return display;
                        break;
                    case DisplayRuleType.DoNotDisplayIf:
                        display = !AnswerMeetsCondition(rule.DisplayRuleQuestionID, rule.DisplayRuleCondition, response);
                        if (rule.StopProcessing)
                            return display;
                        break;
                }
            }
            // The last processed rule decides. A rule type outside these three cases leaves
            // display unchanged.
            return display;
        }
        

        /// <summary>
        /// Takes the first answer the response holds for the related question. An unanswered
        /// question fails every condition, so a DoNotDisplayIf rule on it lets the question show.
        /// The comparison is ordinal and case-sensitive.
        /// </summary>
        private bool AnswerMeetsCondition(long questionID, string match, Response response)
        {
            var answer = response.ResponseAnswers.Where(r => r.QuestionID == questionID).FirstOrDefault();
            if (answer == null)
                return false;
            else
                return answer.AnswerValue == match;
        }

        /// <summary>
        /// Appends one formatted line per answered question, in display order. {0} is the question
        /// text, and {1} is the answer value, or nullString when the value is null. Lines are
        /// joined with no separator, so lineFormat must carry any line break. Example: with format
        /// "{0}: {1}\n" and nullString "-", an answer row with a null value renders "Age: -\n".
        /// </summary>
        public string RenderQuestionsAndAnswers(Response response, string lineFormat, string nullString)
        {
            var sb = new StringBuilder();
            foreach(var q in AllQuestions)
            {
                switch(q.AnswerDisplayType)
                {
                    // These entry types hold no answer worth listing, so they are skipped before
                    // any answer lookup.
                    case AnswerDisplayType.GeneralMessage:
                    case AnswerDisplayType.MatrixScale:
                    case AnswerDisplayType.PageBreak:
                    case AnswerDisplayType.FileUpload:
                    case AnswerDisplayType.Captcha:
                    case AnswerDisplayType.StartMessage:
                    case AnswerDisplayType.EndMessage:
                        continue;
                }
                var answer = FindAnswer(q.ID, response);
                // A question with no answer row in the response produces no line at all.
                // nullString covers only an answer whose value is null.
                if (answer != null)
                {
                    sb.Append(string.Format(lineFormat, q.QuestionText,  
                        answer != null && answer.AnswerValue != null ? answer.AnswerValue : nullString ));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the first answer row for the question, or null when the response has none.
        /// </summary>
        private ResponseAnswer FindAnswer(long questionID, Response response)
        {
            return response.ResponseAnswers.Where(r => r.QuestionID == questionID).FirstOrDefault();
        }


        /// <summary>
        /// Runs every configured action of type ResponseSaved for the saved response. It does
        /// nothing when response is null.
        /// </summary>
        public void PerformResponseSaved(Response response)
        {
            if (this.SurveyActions == null || response == null)
                return;

            foreach (var a in SurveyActions)
            {
                // Each action runs in its own try block, so an action that throws does not stop
                // the later ones; the failure is logged.
                try
                {
                    if (a.ActionType == SurveyActionType.ResponseSaved)
                    {
                        // EmailSurveyResult is the only data type handled here. An action with any
                        // other ActionDataType is passed over without a log entry.
                        switch (a.ActionDataType)
                        {
                            case "EmailSurveyResult":
                                // The action's XML settings are read into a new EmailSurveyResult
                                // on every call. The action then gets both this survey and the
                                // response, so it can use the survey's questions together with the
                                // answers.
                                var action = a.ActionData.ToObjectFromXml<Melvimex.Survey.Actions.EmailSurveyResult>();
                                action.PerformAction(this, response);
                                break;
                        }
                    }
                }
                catch (Exception ex)
                { 
                    log.Error(ex, "The survey action " + a.ActionDataType + " failed");
                }
            }
        }
    }
}
