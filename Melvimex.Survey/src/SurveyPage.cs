using System.Collections.Generic;

namespace Melvimex.Survey
{
    /// <summary>
    /// One page of a survey: the questions shown together, in display order. Survey.InitializeSurvey
    /// numbers the pages from 1.
    /// </summary>
    [System.Serializable]
    public class SurveyPage
    {
        private int pageNumber;
        private List<Question> questions;

        public SurveyPage(int pageNumber)
        {
            this.pageNumber = pageNumber;
            this.questions = new List<Question>();
        }

        public int PageNumber
        {
            get { return pageNumber; }
            set { pageNumber = value; }
        }

        public List<Question> Questions
        {
            get { return questions; }
            set { questions = value; }
        }
    }
}
