/*
 * Renders one page of a database-backed survey as ASP.NET server controls, reads the posted
 * answers back, saves them and moves to the next page. OnLoad calls RenderSurvey, which loads the
 * survey and the response named by LookupField and LookupValue, builds a question div and an
 * answer div for each question, and adds the navigation buttons. The Next click runs SaveResponse,
 * which finds those same controls again by the IDs GetControlID built, stores the answers, asks
 * the survey for the following page and renders it. The current page and the history used by
 * Previous are kept in ViewState as PageNumber and PageNumbers, so they survive postbacks. When
 * there is no next page, the response is marked complete and SurveyCompleted is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Linq;
using System.Text;
using System.Web.UI.WebControls.WebParts;
using Melvimex.AspNet.Controls;
using Melvimex.ExtensionMethods;

namespace Melvimex.Survey.WebControls
{
    [DefaultProperty("SurveyCode")]
    [ToolboxData("<{0}:SurveyControl runat=server></{0}:SurveyControl>")]
    public class SurveyControl : CompositeControl, INamingContainer
    {
        /// <summary>
        /// Default for DateRegex. The text boxes of DatePicker questions are validated against it
        /// unless another expression is set.
        /// </summary>
        private const string dateRegex = @"(^((((0[1-9])|([1-2][0-9])|(3[0-1]))|([1-9]))\x2F(((0[1-9])|(1[0-2]))|([1-9]))\x2F(([0-9]{2})|(((19)|([2]([0]{1})))([0-9]{2}))))$)"; // UK Format dd/MM/yyyy
        /// <summary>
        /// Default for DateFormat. It is only used to build the date validator's error message.
        /// </summary>
        private const string dateFormat = "dd/MM/yyyy";
        private const string numberRegex = @"^-?\d*(\.\d+)?$"; // UK Format 
        private const string numberFormat = "#.##";

        #region Public properties

        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string SurveyCode
        {
            // Key passed to SurveyHelpers.Runtime.GetSurvey. While this, LookupField or
            // LookupValue is empty, RenderSurvey shows a placeholder message instead of the
            // survey.
            get { return ViewState["SurveyCode"] as string; }
            set { ViewState["SurveyCode"] = value; }
        }

        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string LookupField
        {
            // Together with LookupValue, this selects the stored response to load. If none is
            // stored, it is copied into a new unsaved response.
            get { return ViewState["LookupField"] as string; }
            set { ViewState["LookupField"] = value; }
        }

        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string LookupValue
        {
            get { return ViewState["LookupValue"] as string; }
            set { ViewState["LookupValue"] = value; }
        }
       
        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string SurveyCompleteUrl
        {
            // When this is set, submit_Click redirects here once SaveResponse reports that the
            // survey is complete.
            get { return ViewState["SurveyCompleteUrl"] as string; }
            set { ViewState["SurveyCompleteUrl"] = value; }
        }

        [DefaultValue("[Select]")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string ListSelectText
        {
            // Text of the placeholder item that starts every drop-down. The string passed to
            // IfNullOrEmpty here matches the DefaultValue attribute, as it does in the other text
            // properties below.
            get { return (ViewState["ListSelectText"] as string).IfNullOrEmpty("[Select]"); }
            set { ViewState["ListSelectText"] = value; }
        }

        [DefaultValue("Next")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string SubmitButtonText
        {
            get { return (ViewState["SubmitButtonText"] as string).IfNullOrEmpty("Next"); }
            set { ViewState["SubmitButtonText"] = value; }
        }

        [DefaultValue("Previous")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string BackButtonText
        {
            get { return (ViewState["BackButtonText"] as string).IfNullOrEmpty("Previous"); }
            set { ViewState["BackButtonText"] = value; }
        }

        [DefaultValue("Please Specify:")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string OtherLabelText
        {
            get { return (ViewState["OtherLabelText"] as string).IfNullOrEmpty("Please Specify:"); }
            set { ViewState["OtherLabelText"] = value; }
        }

        [DefaultValue("Other")]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string OtherText
        {
            // Text of the extra item added for questions that allow an other response.
            // SaveResponse compares the chosen item's text with this value, and binding compares
            // stored answers with it, so changing it stops older stored answers from matching.
            get { return (ViewState["OtherText"] as string).IfNullOrEmpty("Other"); }
            set { ViewState["OtherText"] = value; }

        }

        [DefaultValue(true)]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public bool DisplayNavigationButtons
        {
            get
            {
                // An absent entry means the property was never set, and that counts as true, so
                // buttons show by default.
                var v = ViewState["DisplayNavigationButtons"];
                return v == null || Convert.ToBoolean(v);
            }
            set { ViewState["DisplayNavigationButtons"] = value; }
        }

        [DefaultValue(0)]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public int PageNumber
        {
            get 
            {
                // The value is stored as a boxed int. When it is absent, the control is on page 0.
                var o = ViewState["PageNumber"];
                if (o == null)
                {
                    return 0;
                }
                else
                {
                    return (int)o;
                }
            }
            set { ViewState["PageNumber"] = value; }
        }

        [DefaultValue(0)]
        [Localizable(false)]
        [Bindable(false)]
        [Category("Survey Options")]
        public List<int> PageNumbers
        {
            get 
            {
                // The list is created on first access and put straight into ViewState, so Clear
                // and Add calls on the returned list are what later postbacks read back. Pages are
                // recorded in the order they were first reached, and SaveResponse adds no
                // duplicates.
                var l = ViewState["PageNumbers"] as List<int>;
                if (l == null)
                {
                    l = new List<int>();
                    ViewState["PageNumbers"] = l;
                }
                return l;
            }
        }

        [DefaultValue(0)]
        [Localizable(false)]
        [Bindable(false)]
        [Category("Survey Options")]
        public int LastPageNumber
        {
            get 
            {
                // Returns the history entry just before the current page. Example: with history
                // [0, 2, 5] and PageNumber 5, IndexOf gives 2 and the result is 2. A history of
                // one entry, a current page that is the first entry, or one not in the history
                // (IndexOf -1) all give 0.
                var p = PageNumbers;
                if (p == null || p.Count <= 1)
                {
                    return 0;
                }
                var index = p.IndexOf(PageNumber);
                if (index <= 0)
                {
                    return 0;
                }
                return p[index - 1];
            }
        }

        /// <summary>
        /// Gets the gets and sets the datebox validation code
        /// </summary>
        [DefaultValue(SurveyControl.dateRegex)]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string DateRegex
        {
            get { return (ViewState["DateRegex"] as string).IfNullOrEmpty(dateRegex); }
            set { ViewState["DateRegex"] = value; }
        }

        /// <summary>
        /// Gets and sets the date format shown in the date validation message
        /// </summary>
        [DefaultValue(SurveyControl.dateFormat)]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string DateFormat
        {
            get { return (ViewState["DateFormat"] as string).IfNullOrEmpty(dateFormat); }
            set { ViewState["DateFormat"] = value; }
        }

        /// <summary>
        /// Gets and sets the number format
        /// </summary>
        [DefaultValue(SurveyControl.numberFormat)]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string NumberFormat
        {
            get { return (ViewState["NumberFormat"] as string).IfNullOrEmpty(numberFormat); }
            set { ViewState["NumberFormat"] = value; }
        }

        /// <summary>
        /// Gets and sets the number validation expression
        /// </summary>
        [DefaultValue(SurveyControl.numberRegex)]
        [Localizable(true)]
        [Bindable(true)]
        [Category("Survey Options")]
        public string NumberRegex
        {
            get { return (ViewState["NumberRegex"] as string).IfNullOrEmpty(numberRegex); }
            set { ViewState["NumberRegex"] = value; }
        }

        /// <summary>
        /// Gets the gets and sets the readonly flag
        /// </summary>
        [DefaultValue(false)]
        [Localizable(false)]
        [Bindable(true)]
        [Category("Survey Options")]
        public bool ReadOnly
        {
            get 
            {
                // An absent entry means false. When this is true, inputs are disabled, no
                // validators are added, and SaveResponse skips every database write while still
                // moving between pages.
                var v = ViewState["ReadOnly"];
                return (v != null && (bool)v);
            }
            set { ViewState["ReadOnly"] = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Private backing delegate. The public event's add and remove forward to it, and
        /// OnSurveyCompleted invokes it.
        /// </summary>
        private event EventHandler surveyCompleted;

        public event EventHandler SurveyCompleted
        {
            add { surveyCompleted += value; }
            remove { surveyCompleted -= value; }
        }

        #endregion

        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A hidden control builds nothing, so posted values are not restored into it.
            if (!this.Visible)
            {
                return;
            }

            // Controls are rebuilt during Load on every request. On the first request, stored
            // answers are bound into them. On a postback they are created empty, and ASP.NET then
            // loads the posted form values into controls added during Load before the button click
            // events run.
            RenderSurvey(!this.Page.IsPostBack);

            // Reset the current page stack.
            if (!this.Page.IsPostBack)
            {
                // This runs after rendering, so during the first render PageNumbers is still empty
                // and no Previous button appears. From here on, the history starts at page 0.
                PageNumbers.Clear();
                PageNumbers.Add(0);
            }
        }

        private void RenderSurvey(bool bindAnswers)
        {
            // Cleared first because RenderSurvey can run more than once in one request: in OnLoad,
            // and again from the Back and Next handlers after the page changes.
            this.Controls.Clear();

            // The design surface only gets a placeholder, and no data is loaded.
            if (this.DesignMode)
            {
                this.Controls.Add(CreateDiv("[Survey Control]", null));
                return;
            }

            // With any of the three settings empty, a message div replaces the survey and no data
            // is loaded.
            if (string.IsNullOrEmpty(SurveyCode) || string.IsNullOrEmpty(LookupField) || string.IsNullOrEmpty(LookupValue))
            {
                this.Controls.Add(CreateDiv("[Survey Control] - No survey or lookup fields specified", null));
                return;
            }

            var survey = GetSurvey();
            if (survey == null)
            {
                this.Controls.Add(CreateDiv("[Survey Control] - No survey specified", null));
                return;
            }
            
            // fully initialize the survey
            survey.InitializeSurvey();
            
            // Writes every page number and question text to the debug log. It does not affect the
            // output.
            foreach (var p in survey.Pages)
            {
                SurveySettings.LogDebug("Page Number: " + p.PageNumber);
                foreach (var q in p.Questions)
                {
                    SurveySettings.LogDebug("Question: " + q.QuestionText);
                }
                SurveySettings.LogDebug("--------------------------");
            }                

            // Add the response to the survey controls
            var response = GetResponse(survey);
            // GetResponse returns null only when LookupField or LookupValue is empty. Otherwise it
            // returns the stored response or a new unsaved one.
            if (response == null)
            {
                this.Controls.Add(CreateDiv("[Survey Control] - No response lookup field and/or value supplied", null));
                return;
            }

            SurveySettings.LogDebug("Databinding Survey Page #: " + PageNumber);

            // Get the defined page.
            var page = survey.GetPage(PageNumber);
            // If the survey has no page for PageNumber, the request ends with an exception instead
            // of a placeholder message.
            if (page == null)
            {
                throw new Exception("The page: " + PageNumber + " does not exist");
            }

            // Stores the number the returned page reports, so the history check below and
            // SaveResponse use that value.
            PageNumber = page.PageNumber;
            SurveySettings.LogDebug("Set current page number to: " + PageNumber);

            // Create the survey questions and controls
            var container = CreateDiv(null, "survey-container");
            this.Controls.Add(container);

            foreach (var question in page.Questions)
            {
                // On a postback, answer stays null, so the create methods leave their inputs
                // unfilled for the posted values.
                var answer = bindAnswers ? GetQuestionAnswer(question, response) : null;

                switch (question.AnswerDisplayType)
                {
                    // Markup questions get no div and no controls at all.
                    case AnswerDisplayType.Markup:
                        continue; // this is explicitly ignored

                    case AnswerDisplayType.Instructions:
                    case AnswerDisplayType.ImageCaption:
                    case AnswerDisplayType.GeneralMessage:
                    case AnswerDisplayType.StartMessage:
                    case AnswerDisplayType.EndMessage:
                        // Message types render their text as a div with no input. SaveResponse
                        // also stores nothing for them.
                        container.Controls.Add(CreateDiv(question.QuestionText, "survey-message"));
                        break;

                    case AnswerDisplayType.Image:
                    case AnswerDisplayType.MultimediaContent:
                        // These types abort rendering of the whole page.
                        throw new Exception("Not Implemented");

                    case AnswerDisplayType.MatrixScale:
                        container.Controls.Add(CreateDiv(question.QuestionText, "survey-question"));
                        var matrixControl = CreateDiv(null, "survey-answer");
                        // Each input type adds its text as one div and puts its controls,
                        // including validators and any other box, in a second div. The IDs set
                        // inside must stay as GetControlID builds them, or SaveResponse will not
                        // find them.
                        AddControls(matrixControl, CreateMatrixScale(survey.SurveyCode, question, answer, bindAnswers));
                        container.Controls.Add(matrixControl);
                        break;

                    case AnswerDisplayType.DropDownList: 
                        container.Controls.Add(CreateDiv(question.QuestionText, "survey-question"));
                        var comboControl = CreateDiv(null, "survey-answer");
                        AddControls(comboControl, CreateDropDown(survey.SurveyCode, question, answer, bindAnswers));
                        container.Controls.Add(comboControl);
                        break;
                        
                    case AnswerDisplayType.Checkboxes:
                        container.Controls.Add(CreateDiv(question.QuestionText, "survey-question"));
                        var checkControl = CreateDiv(null, "survey-answer");
                        AddControls(checkControl, CreateCheckBoxes(survey.SurveyCode, question, answer, bindAnswers));
                        container.Controls.Add(checkControl);
                        break;

                    case AnswerDisplayType.RadioButtons:
                        container.Controls.Add(CreateDiv(question.QuestionText, "survey-question"));
                        var radioVControl = CreateDiv(null, "survey-answer");
                        // RadioButtons are laid out vertically and Scale horizontally.
                        // CreateRadioButtons picks the CSS class from that direction.
                        AddControls(radioVControl, CreateRadioButtons(survey.SurveyCode, question, answer, RepeatDirection.Vertical, bindAnswers));
                        container.Controls.Add(radioVControl);
                        break;

                    case AnswerDisplayType.Scale:
                        container.Controls.Add(CreateDiv(question.QuestionText, "survey-question"));
                        var radioHControl = CreateDiv(null, "survey-answer");
                        AddControls(radioHControl, CreateRadioButtons(survey.SurveyCode, question, answer, RepeatDirection.Horizontal, bindAnswers));
                        container.Controls.Add(radioHControl);
                        break;

                    case AnswerDisplayType.Numeric:
                    case AnswerDisplayType.DatePicker:
                    case AnswerDisplayType.Text:
                    case AnswerDisplayType.TextArea:
                        container.Controls.Add(CreateDiv(question.QuestionText, "survey-question"));
                        var textControl = CreateDiv(null, "survey-answer");
                        // All four kinds share one text box. CreateTextBox sets length, CSS class
                        // and validators from AnswerDisplayType.
                        AddControls(textControl, CreateTextBox(survey.SurveyCode, question, answer, bindAnswers));
                        container.Controls.Add(textControl);
                        break;
                    default:
                        break;
                }
            }

            if (DisplayNavigationButtons)
            {
                var navigation = CreateDiv(null, "survey-navigation");
                container.Controls.Add(navigation);

                // Previous is offered once a page has been left behind in the page history.
                if (PageNumbers.IndexOf(PageNumber) > 0)
                {
                    // CausesValidation is false, so going back is never blocked by an unanswered
                    // required question. The current page's entries are not saved on Back.
                    var backButton = new Button { ID = "SurveyBack", Text = BackButtonText, CssClass = "survey-back", CausesValidation = false };
                    backButton.Click += backButton_Click;
                    navigation.Controls.Add(backButton);
                }

                // Next runs the page validators, and its click goes through submit_Click into
                // SaveResponse.
                var submitButton = new Button { ID = "SurveyNext", Text = SubmitButtonText, CssClass = "survey-next" };
                submitButton.Click += submit_Click;
                navigation.Controls.Add(submitButton);
            }
        }

        #endregion

        #region Events

        private void backButton_Click(object sender, EventArgs e)
        {
            // Moves to the entry before the current page in the history and rebuilds with stored
            // answers bound. Example: with history [0, 2, 5], Back from 5 goes to 2 and Back again
            // goes to 0. The page left stays in PageNumbers, so going Next to it later does not
            // add it twice.
            PageNumber = LastPageNumber;
            RenderSurvey(true);
        }

        private void submit_Click(object sender, EventArgs e)
        {
            // Validators added by the create methods decide this. An invalid page is redrawn with
            // its messages and nothing is saved.
            if (!Page.IsValid)
            {
                return;
            }
            
            // SaveResponse returns false both when it moved to another page and when the survey or
            // response could not be loaded. Only completion continues to the redirect.
            if (!SaveResponse())
            {
                return;
            }

            if (!string.IsNullOrEmpty(SurveyCompleteUrl))
            {
                // endResponse false lets the current request finish instead of ending it at this
                // call.
                HttpContext.Current.Response.Redirect(SurveyCompleteUrl, false);
            }
        }

        #endregion

        #region Control Creation

        /// <summary>
        /// Builds a table with one row per question answer and one radio button per scale column.
        /// The columns come from MatrixScaleData parsed from the question's XML, and missing or
        /// unreadable data throws.
        /// </summary>
        private List<Control> CreateMatrixScale(string surveyCode, Question question, ResponseAnswer answer, bool bindAnswer)
        {
            var list = new List<Control>();

            // Load the data forthe scale
            var scaleData = MatrixScaleData.FromXml(question.QuestionDataVersion, question.QuestionDataXml);
            if (scaleData == null)
            {
                throw new Exception("The matrix scale data is missing or invalid");
            }

            var table = new Table();
            table.Enabled = !ReadOnly;
            table.CssClass = "survey-matrix-table";
            // The table carries the plain question ID, but SaveResponse reads each radio by its
            // own longer ID, not through the table.
            table.ID = GetControlID(surveyCode, question);
            list.Add(table);

            // Create the header rows for the matrix scale
            var headRow = new TableHeaderRow();
            table.Rows.Add(headRow);

            // Do this so I can just use the same logic for calculating empty
            // columns for answers later.
            headRow.Cells.Add(new TableCell());

            // Create the scale header columns.
            foreach (var column in scaleData.Columns)
            {
                var cell = new TableCell();
                cell.Text = column.Label;
                cell.CssClass = "survey-table-head";
                cell.HorizontalAlign = HorizontalAlign.Center;
                headRow.Cells.Add(cell);
            }

            // Create the radio buttons for each answer
            foreach (var a in question.QuestionAnswers)
            {
                // Create the row for this answer
                var answerRow = new TableRow();
                table.Rows.Add(answerRow);

                // Create the first cell for the answer
                var questionCell = new TableCell();
                questionCell.CssClass = "survey-matrix-question";
                // The row label is the answer text, which also starts each line of the stored
                // matrix value.
                questionCell.Text = a.AnswerValue;
                answerRow.Cells.Add(questionCell);

                // Create the remaining cells with radio buttons
                foreach (var s in scaleData.Columns)
                {
                    var cell = new TableCell();
                    cell.CssClass = "survey-table-value";
                    // Columns share 70% of the width by integer division. Example: 4 columns give
                    // 70 / 4 = 17%. A scale with no columns never enters this loop, so the
                    // division never sees zero.
                    cell.Attributes.Add("style", "width: " + (70 / scaleData.Columns.Count) + "%");
                    answerRow.Cells.Add(cell);

                    var radio = new RadioButton();
                    // One group per question and row, so one column can be picked in each row and
                    // the rows stay independent.
                    radio.GroupName = question.ID + "_" + a.ID;
                    // Example: survey code CS, question 42, answer 7 and column value 3 give
                    // CS_42_7_3. SaveResponse rebuilds exactly this string to read Checked.
                    radio.ID = GetControlID(surveyCode, question) + "_" + a.ID + "_" + s.Value;

                    if (bindAnswer && answer != null)
                    {
                        // Stored matrix values hold one line per checked row, 'answer text:column'
                        // ended by Environment.NewLine. The column part is the label when
                        // LabelIsValue is set and the value otherwise, for example 'Price:3' plus
                        // a newline. A radio is checked when that exact line appears anywhere in
                        // the stored text.
                        var answerValue = string.Format("{0}:{1}{2}", a.AnswerValue, scaleData.LabelIsValue ? s.Label : s.Value.ToString(), Environment.NewLine);
                        radio.Checked = answer.AnswerValue.Contains(answerValue);
                    }

                    cell.Controls.Add(radio);
                }
            }

            return list;
        }

        private List<Control> CreateDropDown(string surveyCode, Question question, ResponseAnswer answer, bool bindAnswer)
        {
            // The three list kinds differ only in control type, CSS class and layout. Items, the
            // other box and validators all come from CreateListControl.
            var list = new DropDownList();
            list.Enabled = !ReadOnly;
            list.CssClass = "survey-dropdown";

            return CreateListControl(list, surveyCode, question, answer, bindAnswer);
        }

        private List<Control> CreateCheckBoxes(string surveyCode, Question question, ResponseAnswer answer, bool bindAnswer)
        {
            var list = new ULCheckboxList();
            list.Enabled = !ReadOnly;
            list.CssClass = "survey-checklist";
            list.RepeatLayout = RepeatLayout.Flow;

            return CreateListControl(list, surveyCode, question, answer, bindAnswer);
        }

        private List<Control> CreateRadioButtons(string surveyCode, Question question, ResponseAnswer answer, RepeatDirection direction, bool bindAnswer)
        {
            var list = new ULRadioButtonList();
            list.Enabled = !ReadOnly;
            list.RepeatDirection = direction;
            list.RepeatLayout = RepeatLayout.Flow;
            // Vertical lists get survey-scale and horizontal lists get survey-radio.
            list.CssClass = direction == RepeatDirection.Vertical ? "survey-scale" : "survey-radio";

            return CreateListControl(list, surveyCode, question, answer, bindAnswer);
        }

        private List<Control> CreateListControl(ListControl list, string surveyCode, Question question, ResponseAnswer answer, bool bindAnswer)
        {
            var controlList = new List<Control>();
            // The list takes the plain question ID, which SaveResponse uses to find it again.
            list.ID = GetControlID(surveyCode, question);
            
            controlList.Add(list);

            if (list.GetType() == typeof(DropDownList))
            {
                // The placeholder's value is a single space. The required validator's InitialValue
                // and SaveResponse both check for that exact value.
                var item = new ListItem(ListSelectText, " ");
                list.Items.Add(item);
                
            }

            foreach (var a in question.QuestionAnswers)
            {
                // A ListItem built from text alone uses the text as its value, so Value equals the
                // answer text that SaveResponse stores.
                var item = new ListItem(a.AnswerValue);
                if (bindAnswer && answer != null)
                {
                    if (list is ULCheckboxList)
                    {
                        // Checkbox answers are stored as each selected text followed by
                        // Environment.NewLine, so membership is tested with that line. Other lists
                        // store a single text and need an exact match.
                        item.Selected = answer.AnswerValue.Contains(item.Value + Environment.NewLine);
                    }
                    else
                    {
                        item.Selected = item.Value == answer.AnswerValue;
                    }
                }
                list.Items.Add(item);
            }

            // The other item is appended after all answers. SaveResponse's check of the last
            // checkbox item depends on this order.
            if (question.AllowOtherResponse)
            {
                var item = new ListItem(OtherText);
                if (answer != null)
                {
                    // Selected when a single stored value equals OtherText, or when stored
                    // checkbox lines contain it. This test does not depend on bindAnswer.
                    item.Selected = answer.AnswerValue == OtherText || answer.AnswerValue.Contains(OtherText + Environment.NewLine);
                }
                list.Items.Add(item);

                var other = CreateDiv(null, "survey-other");

                var label = new Label();
                label.CssClass = "survey-other-label";
                label.Text = OtherLabelText;
                // Points at the other text box, whose ID is the question ID plus _Other.
                label.AssociatedControlID = GetControlID(surveyCode, question) + "_Other";
                other.Controls.Add(label);
                
                var text = new TextBox();
                text.Enabled = !ReadOnly;
                text.ID = GetControlID(surveyCode, question) + "_Other";
                text.CssClass = "survey-other-text";
                // The other text is limited to 50 characters, the same limit as Text questions.
                text.MaxLength = 50;
                if (answer != null && !string.IsNullOrEmpty(answer.OtherValue))
                {
                    text.Text = answer.OtherValue;
                }
                other.Controls.Add(text);

                // Add validation to the "other" blank is OK
                if (!string.IsNullOrEmpty(question.ValidationExpression) && !ReadOnly)
                {
                    // Only the question's own expression is applied to the other box, and it is
                    // not required. A RegularExpressionValidator passes an empty box.
                    var regEx = new RegularExpressionValidator();
                    regEx.ID = text.ID + "_RE";
                    regEx.ControlToValidate = text.ID;
                    regEx.ValidationExpression = question.ValidationExpression;
                    regEx.ErrorMessage = question.ValidationMessage;
                    regEx.Display = ValidatorDisplay.Dynamic;
                    regEx.CssClass = "survey-validator";
                    other.Controls.Add(regEx);
                }

                controlList.Add(other);
            }

            // Add validation to the list
            if (question.IsRequired && !ReadOnly)
            {
                if (list.GetType() == typeof(DropDownList))
                {
                    // With InitialValue set to a single space, the validator fails while the
                    // placeholder is still selected.
                    var required = new RequiredFieldValidator();
                    required.ID = list.ID + "_RF";
                    required.ControlToValidate = list.ID;
                    required.Text = "Required";
                    required.ErrorMessage = "Please provide an answer to: " + question.QuestionText;
                    required.CssClass = "survey-validator";
                    required.InitialValue = " ";
                    required.Display = ValidatorDisplay.Dynamic;
                    controlList.Add(required);
                }
                else if (list.GetType() == typeof(ULRadioButtonList))
                {
                    // Check if an answer has already been selected.
                    if (answer == null || string.IsNullOrEmpty(answer.AnswerValue))
                    {
                        // No answer so just select the first item.
                        if (list.Items.Count > 0)
                        {
                            // A required radio list with no stored answer starts with its first
                            // item selected, so it always has a selection. Required checkbox lists
                            // get no validator here.
                            list.Items[0].Selected = true;
                        }
                    }
                }
            }

            return controlList;
        }

        /// <summary>
        /// Returns the text box followed by its validators, chosen from AnswerDisplayType,
        /// IsRequired, ValidationExpression and ReadOnly.
        /// </summary>
        private List<Control> CreateTextBox(string surveyCode, Question question, ResponseAnswer answer, bool bindAnswer)
        {
            var list = new List<Control>();

            var text = new TextBox();
            text.Enabled = !ReadOnly;
            text.ID = GetControlID(surveyCode, question);
            list.Add(text);

            if (bindAnswer && answer != null)
            {
                // The stored answer text is bound as it is, and SaveResponse trims it on the way
                // back.
                text.Text = answer.AnswerValue;
            }

            switch (question.AnswerDisplayType)
            {
                    // When date format add expression
                case AnswerDisplayType.DatePicker:
                    // Ten characters fit the dd/MM/yyyy shape of the default format.
                    text.MaxLength = 10;
                    text.CssClass = "survey-date";
                    if (!ReadOnly)
                    {
                        var regEx = new RegularExpressionValidator();
                        // The suffixes _RD, _RN, _RF and _RE keep the IDs of several validators on
                        // one text box distinct.
                        regEx.ID = text.ID + "_RD";
                        regEx.ControlToValidate = text.ID;
                        regEx.ErrorMessage = "Please enter a date using the format " + DateFormat;
                        regEx.CssClass = "survey-validator";
                        regEx.ValidationExpression = DateRegex;
                        list.Add(regEx);
                    }
                    break;

                    // When number format add expression
                case AnswerDisplayType.Numeric:
                    // Up to 16 characters for a number.
                    text.MaxLength = 16;
                    text.CssClass = "survey-numeric";
                    if (!ReadOnly)
                    {
                        var regEx = new RegularExpressionValidator();
                        regEx.ID = text.ID + "_RN";
                        regEx.ControlToValidate = text.ID;
                        regEx.ErrorMessage = "Please enter a valid number";
                        regEx.CssClass = "survey-validator";
                        regEx.ValidationExpression = NumberRegex;
                        list.Add(regEx);
                    }
                    break;

                    // When string format limit characters
                case AnswerDisplayType.Text:
                    text.MaxLength = 50;
                    text.CssClass = "survey-text";
                    break;

                    // When string format limit characters (no validation available)
                case AnswerDisplayType.TextArea:
                    // Multi-line boxes get no MaxLength.
                    text.TextMode = TextBoxMode.MultiLine;
                    text.CssClass = "survey-textarea";
                    break;
                
                default:
                    break;
            }

            if (question.IsRequired && !ReadOnly)
            {
                // A required text question fails validation while its box is empty.
                var required = new RequiredFieldValidator();
                required.ID = text.ID + "_RF";
                required.ControlToValidate = text.ID;
                required.CssClass = "survey-validator";
                required.Text = "Required";
                required.ErrorMessage = "Please provide an answer to: " + question.QuestionText;
                required.Display = ValidatorDisplay.Dynamic;
                list.Add(required);
            }

            if (!string.IsNullOrEmpty(question.ValidationExpression) && !ReadOnly)
            {
                // The question's own expression is added on top of any date or number check, and
                // both must pass for a non-empty value.
                var regEx = new RegularExpressionValidator();
                regEx.ID = text.ID + "_RE";
                regEx.ControlToValidate = text.ID;
                regEx.ValidationExpression = question.ValidationExpression;
                regEx.ErrorMessage = question.ValidationMessage;
                regEx.Display = ValidatorDisplay.Dynamic;
                regEx.CssClass = "survey-validator";
                list.Add(regEx);
            }

            return list;
        }

        #endregion

        #region Html Services

        /// <summary>
        /// Creates a div container using the specified message value and class name
        /// </summary>
        private Control CreateDiv(string value, string className)
        {
            // Every message, question and answer wrapper in this control is a div built here.
            return CreateHtmlControl("div", value, className);
        }

        /// <summary>
        /// Creates an html element using the specified tag, message and class name.
        /// </summary>
        private Control CreateHtmlControl(string tag, string value, string className)
        {
            // The value goes into InnerHtml unencoded, so question text holding markup renders as
            // HTML. The class attribute is written only when a name is given.
            var div = new HtmlGenericControl(tag);
            if (!string.IsNullOrEmpty(className))
            {
                div.Attributes.Add("class", className);
            }
            div.InnerHtml = value;

            return div;
        }
        
        #endregion

        #region Data Services

        private Survey GetSurvey()
        {
            // Called separately by RenderSurvey and SaveResponse, so each of them loads the survey
            // again.
            return SurveyHelpers.Runtime.GetSurvey(SurveyCode);
        }

        private Response GetResponse(Survey survey)
        {
            // Only this case makes GetResponse return null.
            if (string.IsNullOrEmpty(LookupField) || string.IsNullOrEmpty(LookupValue))
            {
                return null;
            }

            // Get the existing response
            var response = SurveyHelpers.Runtime.GetResponse(SurveyCode, LookupField, LookupValue);
            // A stored response is reused. Otherwise a new one is built with the survey ID, lookup
            // values, client IP, start time and geo data from SurveySettings, and it stays unsaved
            // until SaveResponse writes it.
            if (response != null)
            {
                return response;
            }

            // Return a default response not yet in the database
            return new Response { SurveyID = survey.ID, LookupField = LookupField, LookupValue = LookupValue, IPAddress = SurveySettings.IPAddress, DateStarted = DateTime.Now, GeoCountry = SurveySettings.GeoCountryCode, GeoRegion = SurveySettings.GeoRegionName };
        }

        private void AddControls(Control parent, List<Control> controls)
        {
            // Controls are added in list order, so validators follow the input they check.
            foreach (var control in controls)
            {
                parent.Controls.Add(control);
            }
        }

        private string GetControlID(string surveyCode, Question question)
        {
            // Base of every input ID, for example survey code CS and question 42 give CS_42.
            // Matrix radios, the other box and validators add their own suffixes to it.
            return string.Format("{0}_{1}", surveyCode, question.ID.ToString());
        }

        private ResponseAnswer GetQuestionAnswer(Question question, Response response)
        {
            // Returns the first stored answer for the question, or null when there is none.
            return response.ResponseAnswers.Where(r => r.QuestionID == question.ID).FirstOrDefault();
        }

        /// <summary>
        /// Reads the current page's controls into answer records, saves them and moves on. Returns
        /// true only on completion. It returns false after moving to the next page, or after adding
        /// a message div when the survey or response could not be loaded.
        /// </summary>
        public bool SaveResponse()
        {
            var survey = GetSurvey();
            if (survey == null)
            {
                this.Controls.Add(CreateDiv("[Survey Control] - No survey specified", null));
                return false;
            }

            // fully initialize the survey
            survey.InitializeSurvey();

            var response = GetResponse(survey);
            if (response == null)
            {
                this.Controls.Add(CreateDiv("[Survey Control] - No response lookup field and/or value supplied", null));
                return false;
            }

            SurveySettings.LogDebug("Saving response data for page number: " + PageNumber);

            // Get the defined page.
            var page = survey.GetPage(PageNumber);

            // Get the answers for the viewstate and save to database
            var answers = new List<ResponseAnswer>();

            foreach (var question in page.Questions)
            {
                var answer = GetQuestionAnswer(question, response);
                // A question with no stored answer gets a new record tied to the response. For a
                // response not yet saved, that is the ID the new object holds.
                if (answer == null)
                {
                    answer = new ResponseAnswer();
                    answer.QuestionID = question.ID;
                    answer.ResponseID = response.ID;
                }

                switch (question.AnswerDisplayType)
                {
                    case AnswerDisplayType.Markup:
                    case AnswerDisplayType.Instructions:
                    case AnswerDisplayType.ImageCaption:
                    case AnswerDisplayType.GeneralMessage:
                    case AnswerDisplayType.StartMessage:
                    case AnswerDisplayType.EndMessage:
                        // A null answer is dropped after the switch, so message types save
                        // nothing.
                        answer = null;
                        break;

                    case AnswerDisplayType.Image:
                    case AnswerDisplayType.MultimediaContent:
                        throw new Exception("Not Implemented");

                    case AnswerDisplayType.MatrixScale:
                        var scaleData = MatrixScaleData.FromXml(question.QuestionDataVersion, question.QuestionDataXml);
                        if (scaleData == null)
                        {
                            throw new Exception("The matrix scale data is missing or invalid");
                        }

                        // Clear the answer value each time because its the entire control
                        // not an item in a list.
                        answer.AnswerValue = string.Empty;

                        foreach (var item in question.QuestionAnswers)
                        {
                            foreach (var s in scaleData.Columns)
                            {
                                // Rebuilds each radio ID as CreateMatrixScale built it. A radio
                                // that cannot be found is skipped rather than raising an error.
                                var control = FindControlRecursive(this, GetControlID(survey.SurveyCode, question) + "_" + item.ID + "_" + s.Value) as RadioButton;
                                if (control != null)
                                {
                                    if (control.Checked)
                                    {
                                        // Appends the same 'answer:column' line format that
                                        // CreateMatrixScale matches when binding.
                                        answer.AnswerValue += string.Format("{0}:{1}{2}", item.AnswerValue, scaleData.LabelIsValue ? s.Label : s.Value.ToString(), Environment.NewLine);
                                    }
                                }
                            }
                        }
                        break;

                    case AnswerDisplayType.DropDownList:
                    case AnswerDisplayType.RadioButtons:
                    case AnswerDisplayType.Scale:
                        var list = FindControlRecursive(this, GetControlID(survey.SurveyCode, question)) as ListControl;
                        if (list != null && list.SelectedItem != null)
                        {
                            // The drop-down's placeholder item (value " ") stores no answer text.
                            answer.AnswerValue = list.SelectedValue == " " ? string.Empty : list.SelectedItem.Text;

                            // The other text is copied only when the Other item is chosen and its
                            // box is not empty. Otherwise OtherValue keeps what the record already
                            // held.
                            if (question.AllowOtherResponse)
                            {
                                // Get the "other" text and update the answer value too
                                if (answer.AnswerValue == OtherText)
                                {
                                    var control = FindControlRecursive(this, GetControlID(survey.SurveyCode, question) + "_Other") as TextBox;
                                    if (control != null)
                                    {
                                        if (!string.IsNullOrEmpty(control.Text))
                                        {
                                            answer.AnswerValue = OtherText;
                                            answer.OtherValue = control.Text.Trim();
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case AnswerDisplayType.Checkboxes:
                        var checkBoxList = FindControlRecursive(this, GetControlID(survey.SurveyCode, question)) as ULCheckboxList;
                        if (checkBoxList == null)
                        {
                            // continue skips the add below, so a missing list leaves this question
                            // out of the save.
                            continue;
                        }

                        // Because this is a list of answers we need to reset
                        // the answer array on each save.
                        var answerValue = new StringBuilder();

                        // Add each existing answer first
                        foreach (ListItem checkedItem in checkBoxList.Items)
                        {
                            if (checkedItem.Selected)
                            {
                                // Adds the text of each ticked box, one per line, including the
                                // Other item's text when it is ticked.
                                answerValue.Append(checkedItem.Text + Environment.NewLine);
                            }
                        }

                        if (question.AllowOtherResponse)
                        {
                            var control = FindControlRecursive(this, GetControlID(survey.SurveyCode, question) + "_Other") as TextBox;
                            if (control != null)
                            {
                                // The last item is the Other item because CreateListControl
                                // appends it after the answers. It is always added when other
                                // responses are allowed, so Count is at least 1 here.
                                if (checkBoxList.Items[checkBoxList.Items.Count - 1].Selected && !string.IsNullOrEmpty(control.Text))
                                {
                                    answer.OtherValue = control.Text.Trim();
                                }
                            }
                        }
                        answer.AnswerValue = answerValue.ToString();
                        break;

                    case AnswerDisplayType.Numeric:
                    case AnswerDisplayType.DatePicker:
                    case AnswerDisplayType.Text:
                    case AnswerDisplayType.TextArea:
                        var textbox = FindControlRecursive(this, GetControlID(survey.SurveyCode, question)) as TextBox;
                        if (textbox == null)
                        {
                            // As with checkboxes, a missing text box leaves this question out of
                            // the save.
                            continue;
                        }
                        // Trimmed, so whitespace-only input is stored as an empty string.
                        answer.AnswerValue = textbox.Text.Trim();
                        break;
                }

                if (answer != null)
                {
                    answers.Add(answer);
                }
            }

            SurveySettings.LogDebug("Saving response to database..");
            // Logs each collected answer before the save so it can be compared with the saved ones
            // below.
            foreach (var a in answers)
            {
                SurveySettings.LogDebug("Saving Answer: " + a.ToPropertiesString());
            }

            // Save the response and answers to the databse.
            if (!ReadOnly)
            {
                // The returned response replaces the local one, so the log lines and GetNextPage
                // below see the record as saved.
                response = SurveyHelpers.Runtime.SaveResponse(response, answers);

                SurveySettings.LogDebug("Response saved for page number: " + PageNumber);
                SurveySettings.LogDebug("Response for Page number " + PageNumber);
                SurveySettings.LogDebug(response.ToPropertiesString());
                foreach (var a in response.ResponseAnswers)
                {
                    SurveySettings.LogDebug("Saved Answer: " + a.ToPropertiesString());
                }
            }

            // GetNextPage receives the response as well as the current page number. In ReadOnly
            // mode it gets the unsaved response.
            SurveySettings.LogDebug("Getting the next page after page number: " + PageNumber);

            // Find the next page
            var nextPage = survey.GetNextPage(page.PageNumber, response);

            SurveySettings.LogDebug("The Next page will be: ");
            SurveySettings.LogDebug(nextPage == null ? "NONE" : nextPage.PageNumber.ToString());

            // Default to the completion page
            var complete = nextPage == null;
            // No next page means the survey is finished.
            if (complete)
            {
                if (!ReadOnly)
                {
                    SurveyHelpers.Runtime.MarkSurveyComplete(response);
                }

                // Cleared so nothing of the last page renders after completion.
                this.Controls.Clear();
                if (!ReadOnly)
                {
                    survey.PerformResponseSaved(response);
                }

                SurveySettings.LogDebug("The survey is complete");

                // Raised in ReadOnly mode too, even though nothing was saved or marked complete.
                OnSurveyCompleted(EventArgs.Empty);

                return true;
            }
            else
            {
                // The old page's controls are removed before the next page is built in their
                // place.
                this.Controls.Clear();
                // Load the next page
                SurveySettings.LogDebug("Setting current page number to: " + nextPage.PageNumber);
                PageNumber = nextPage.PageNumber;
                // New pages are appended to the history. A page already in it keeps its place, so
                // Back from it still goes to the page before its first visit.
                if (!PageNumbers.Contains(PageNumber))
                {
                    PageNumbers.Add(PageNumber);
                }

                SurveySettings.LogDebug("Rendering next page: " + PageNumber);
                // Binds stored answers, so a page visited before shows what was saved for it.
                RenderSurvey(true);
            }

            return false;
        }

        /// <summary>
        /// Depth-first search that checks the root before its children and returns the first exact,
        /// case-sensitive ID match, or null.
        /// </summary>
        private Control FindControlRecursive(Control Root, string Id)
        {
            if (Root.ID == Id)
            {
                return Root;
            }

            foreach (Control Ctl in Root.Controls)
            {
                Control FoundCtl = FindControlRecursive(Ctl, Id);
                if (FoundCtl != null)
                {
                    return FoundCtl;
                }
            }
            return null;
        }

        #endregion

        #region Virtual Methods

        protected void OnSurveyCompleted(EventArgs e)
        {
            // Copied to a local first, so a handler removed between the check and the call cannot
            // cause a null call.
            var handler = surveyCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
