#pragma warning disable 1591

namespace Melvimex.Survey
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name="SurveyDB")]
    public partial class DatabaseDataContext : System.Data.Linq.DataContext
    {
        
        private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
        
        #region Extensibility Method Definitions
        partial void OnCreated();
        #endregion
        
        public DatabaseDataContext() : 
                base(global::System.Configuration.ConfigurationManager.ConnectionStrings["SurveyDBConnectionString"].ConnectionString, mappingSource)
        {
            OnCreated();
        }
        
        public DatabaseDataContext(string connection) : 
                base(connection, mappingSource)
        {
            OnCreated();
        }
        
        public System.Data.Linq.Table<Survey> Surveys
        {
            get
            {
                return this.GetTable<Survey>();
            }
        }
        
        public System.Data.Linq.Table<Question> Questions
        {
            get
            {
                return this.GetTable<Question>();
            }
        }
        
        public System.Data.Linq.Table<QuestionAnswer> QuestionAnswers
        {
            get
            {
                return this.GetTable<QuestionAnswer>();
            }
        }
        
        public System.Data.Linq.Table<QuestionDisplayRule> QuestionDisplayRules
        {
            get
            {
                return this.GetTable<QuestionDisplayRule>();
            }
        }
        
        public System.Data.Linq.Table<SurveyAction> SurveyActions
        {
            get
            {
                return this.GetTable<SurveyAction>();
            }
        }
        
        public System.Data.Linq.Table<Response> Responses
        {
            get
            {
                return this.GetTable<Response>();
            }
        }
        
        public System.Data.Linq.Table<ResponseAnswer> ResponseAnswers
        {
            get
            {
                return this.GetTable<ResponseAnswer>();
            }
        }
    }
}
#pragma warning restore 1591
