/*
 * Builds a survey results report as nested HTML div elements inside a composite web control. The
 * report options are kept in ViewState, so they survive postbacks. On each load, a visible control
 * discards its child controls and rebuilds them from the report fetched for SurveyCode and the
 * optional lookup field and value. Each answer becomes a label plus a bar whose CSS width is its
 * share in percent, optionally labelled with a rounded percentage.
 */
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Melvimex.ExtensionMethods;

namespace Melvimex.Survey.WebControls
{
    [DefaultProperty("SurveyCode")]
    [ToolboxData("<{0}:SurveyReportControl runat=server></{0}:SurveyReportControl>")]
    public class SurveyReportControl : System.Web.UI.WebControls.CompositeControl, INamingContainer
    {
        [Category("Survey Options")]
        [Bindable(true)]
        [Localizable(true)]
        [DefaultValue("")]
        public string SurveyCode
        {
            // An unset value reads back as null, not as the empty DefaultValue shown to the
            // designer.
            get { return ViewState["SurveyCode"] as string; }
            set { ViewState["SurveyCode"] = value; }
        }

        [Category("Survey Options")]
        [Bindable(true)]
        [Localizable(true)]
        [DefaultValue("")]
        public string AnswerLookupField
        {
            get { return ViewState["AnswerLookupField"] as string; }
            set { ViewState["AnswerLookupField"] = value; }
        }

        [Category("Survey Options")]
        [Bindable(true)]
        [Localizable(true)]
        [DefaultValue("")]
        public string AnswerLookupValue
        {
            get { return ViewState["AnswerLookupValue"] as string; }
            set { ViewState["AnswerLookupValue"] = value; }
        }

        [Category("Survey Options")]
        [Bindable(true)]
        [Localizable(false)]
        [DefaultValue(false)]
        public bool HidePercentages
        {
            get
            {
                // A missing entry reads as null, so an unset flag means percentages are shown.
                var value = ViewState["HidePercentages"];
                return value != null && (bool)value;
            }
            set { ViewState["HidePercentages"] = value; }
        }

        #region Overrides

        /// <summary>
        /// Building in OnLoad recreates the child controls on every request, postbacks included,
        /// after ViewState has been restored, so the properties read by RenderReport are already
        /// available.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // don't render if hidden
            if (!Visible) return;

            RenderReport();
        }

        #endregion

        #region Methods

        public void RenderReport()
        {
            // Clearing first keeps a repeated call from appending a second copy of the report.
            Controls.Clear();

            var report = SurveyHelpers.Reports.GetSurveyReport(SurveyCode,
                AnswerLookupField.IfNullOrEmpty(null),
                AnswerLookupValue.IfNullOrEmpty(null));

            var divReport = CreateDiv(null, "survey-report");
            Controls.Add(divReport);

            // Without report data the output is only the wrapper div holding one message
            // paragraph.
            if (report == null)
            {
                divReport.Controls.Add(CreateHtmlControl("p", "No Survey data available", "center bold padded"));
                return;
            }

            divReport.Controls.Add(CreateHtmlControl("p", "Number of Responses: " + report.Responses, "center bold padded"));

            foreach (var question in report.Questions)
            {
                // question
                divReport.Controls.Add(CreateDiv(question.Question, "survey-report-question"));

                // question answers
                foreach (var answer in question.Answers)
                {
                    var divAnswer = CreateDiv(null, "survey-report-answer");
                    divReport.Controls.Add(divAnswer);

                    // answer
                    divAnswer.Controls.Add(CreateDiv(answer.Answer, "survey-report-label"));

                    // answer bar
                    var divBarArea = CreateDiv(null, "survey-report-bar-area");
                    divAnswer.Controls.Add(divBarArea);

                    var divBar = (HtmlGenericControl)CreateDiv(null, "survey-report-bar");
                    // Percentage is scaled by 100, so 0.25 gives "width: 25%;". The invariant
                    // culture keeps the decimal separator a period, so 0.125 yields "12.5%" even
                    // under a culture that writes "12,5", which CSS would reject.
                    divBar.Attributes.Add("style", "width: " + (answer.Percentage * 100).ToString(CultureInfo.InvariantCulture) + "%;");
                    divBarArea.Controls.Add(divBar);

                    // percentages
                    if (!HidePercentages)
                    {
                        // The "0" format rounds to a whole number, so 0.256 becomes 25.6 and is
                        // shown as "26%". The label sits inside the bar div itself.
                        var divPercentage = CreateDiv((answer.Percentage * 100).ToString("0") + "%", "survey-report-percentage");
                        divBar.Controls.Add(divPercentage);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        private Control CreateDiv(string value, string className)
        {
            return CreateHtmlControl("div", value, className);
        }

        /// <summary>
        /// InnerText HTML-encodes the value, so question and answer text is shown literally rather
        /// than interpreted as markup.
        /// </summary>
        private Control CreateHtmlControl(string tag, string value, string className)
        {
            var ctrl = new HtmlGenericControl(tag);
            if (!string.IsNullOrEmpty(className)) ctrl.Attributes.Add("class", className);
            ctrl.InnerText = value;
            return ctrl;
        }

        #endregion
    }
}
