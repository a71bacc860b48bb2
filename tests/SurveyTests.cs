/*
 * Runs the survey library against a new SQL Server Compact database made from the survey schema,
 * and puts its connection string into the static SurveyHelpers setting before any helper call.
 * Small helpers build fixtures through the admin API and write display rules straight through the
 * data context. They save responses through the runtime API, keyed by an email lookup. The facts
 * then cover admin create, read, update and delete with paging, page splitting and display-rule
 * evaluation, saving and completing responses, the emailed result action, and the aggregated
 * report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.ExtensionMethods;
using Melvimex.Survey;
using Melvimex.Survey.Actions;
using Xunit;

namespace Melvimex.Tests
{
	using Survey = Melvimex.Survey.Survey;

	public class SurveyTests
	{
		/// <summary>
		/// Kept so that fixtures the admin API cannot build, such as display rules and other
		/// values, can open their own DatabaseDataContext on the database the helpers use.
		/// </summary>
		private readonly string connectionString;

		public SurveyTests()
		{
			// xUnit builds a new instance for each fact, so each fact starts on its own empty
			// database file.
			connectionString = TestDatabase.Create("SurveyDB.sql");
			// This must be set before any SurveyHelpers call, because the helpers read this static
			// value rather than taking a connection.
			SurveyHelpers.ConnectionString = connectionString;
		}

		/// <summary>
		/// Makes an active survey; the 8 given to InsertSurvey is the length that a generated code
		/// is checked to have when code is null.
		/// </summary>
		private static Survey NewSurvey(string code, string website = "example.org", string title = "Customer survey")
		{
			Survey survey = new Survey { SurveyCode = code, Website = website, Title = title, CreatedBy = "admin", SurveyStatus = SurveyStatusType.Active };
			return SurveyHelpers.Admin.InsertSurvey(survey, 8).Data;
		}

		/// <summary>
		/// Choices get display indexes 0, 1, 2 and so on in the order given, with other responses
		/// off and no data type.
		/// </summary>
		private static Question AddQuestion(Survey survey, int index, AnswerDisplayType type, string text, params string[] choices)
		{
			Question q = SurveyHelpers.Admin.InsertQuestion(new Question { SurveyID = survey.ID, DisplayIndex = index, AnswerDisplayType = type, QuestionText = text, AllowOtherResponse = false }).Data;
			int i = 0;
			foreach (string choice in choices)
				SurveyHelpers.Admin.InsertAnswer(new QuestionAnswer { QuestionID = q.ID, DisplayIndex = i++, AnswerValue = choice, DataType = AnswerDataType.None });
			return q;
		}

		/// <summary>
		/// Evaluation follows ProcessingIndex order, and stop ends it early, as the last part of
		/// PagingAndDisplayRules shows.
		/// </summary>
		private void AddRule(Question q, Question source, DisplayRuleType type, string condition, int index = 0, bool stop = false)
		{
			using (var db = new DatabaseDataContext(connectionString))
			{
				db.QuestionDisplayRules.InsertOnSubmit(new QuestionDisplayRule { QuestionID = q.ID, DisplayRule = type, DisplayRuleQuestionID = source.ID, DisplayRuleCondition = condition, ProcessingIndex = index, StopProcessing = stop });
				db.SubmitChanges();
			}
		}

		/// <summary>
		/// The arguments alternate between a Question and its answer string; an odd count throws at
		/// i + 1, and a wrong type fails its cast. The lookup field is always "email", so saving
		/// again under the same value updates the same response.
		/// </summary>
		private static Response Answer(Survey survey, string lookup, params object[] questionsAndAnswers)
		{
			List<ResponseAnswer> answers = new List<ResponseAnswer>();
			for (int i = 0; i < questionsAndAnswers.Length; i += 2)
				answers.Add(new ResponseAnswer { QuestionID = ((Question)questionsAndAnswers[i]).ID, AnswerValue = (string)questionsAndAnswers[i + 1] });
			return SurveyHelpers.Runtime.SaveResponse(new Response { SurveyID = survey.ID, LookupField = "email", LookupValue = lookup, IPAddress = "127.0.0.1" }, answers);
		}

		[Fact]
		public void AdminSurveysQuestionsAnswersAndActions()
		{
			// A null code makes InsertSurvey generate one.
			Survey generated = NewSurvey(null);
			Assert.Equal(8, generated.SurveyCode.Length);
			Assert.True(generated.ID > 0);
			NewSurvey("FEEDBACK", "shop.example", "Shop feedback");
			// A code already used on the same website is refused with a message rather than
			// inserted.
			ResponseInfo<Survey> taken = SurveyHelpers.Admin.InsertSurvey(new Survey { SurveyCode = "FEEDBACK", Website = "shop.example", Title = "again", CreatedBy = "x" }, 8);
			Assert.True(taken.HadErrors);
			Assert.Contains("already exists", taken.Message);

			Survey feedback = SurveyHelpers.Admin.SelectSingleSurvey("FEEDBACK").Data;
			Assert.Equal("Shop feedback", feedback.Title);
			Assert.True(SurveyHelpers.Admin.SelectSingleSurvey("NONE").HadErrors);
			for (int i = 0; i < 3; i++) NewSurvey("S" + i, "shop.example", "Quarterly " + i);
			// TotalRecords counts all four surveys on that website (FEEDBACK and S0 to S2),
			// whatever the page size, while Items holds only this page.
			ListResponseInfo<Survey> page = SurveyHelpers.Admin.SelectSurveys(1, 2, "shop.example");
			Assert.Equal(4, page.TotalRecords);
			Assert.Equal(2, page.Items.Count);
			// The two text terms narrow by title: only "Quarterly 1" matches both, so S1 is the
			// only result.
			Assert.Equal(new[] { "S1" }, SurveyHelpers.Admin.SelectSurveys(0, 10, null, "Quarterly", "1").Items.Select(s => s.SurveyCode));

			feedback.Title = "Shop feedback 2024";
			Assert.Equal("Shop feedback 2024", SurveyHelpers.Admin.UpdateSurvey(feedback).Data.Title);
			Assert.Equal("Shop feedback 2024", SurveyHelpers.Admin.SelectSingleSurvey("FEEDBACK").Data.Title);
			Assert.True(SurveyHelpers.Admin.UpdateSurvey(new Survey { SurveyCode = "NONE" }).HadErrors);
			// Another website's survey under the same code is changed and deleted on its own.
			Survey blog = NewSurvey("FEEDBACK", "blog.example", "Blog feedback");
			blog.Title = "Blog feedback 2024";
			Assert.Equal("Blog feedback 2024", SurveyHelpers.Admin.UpdateSurvey(blog).Data.Title);
			Assert.False(SurveyHelpers.Admin.DeleteSurvey(blog).HadErrors);
			Assert.Equal("Shop feedback 2024", SurveyHelpers.Admin.SelectSingleSurvey("FEEDBACK").Data.Title);

			Question q = AddQuestion(feedback, 1, AnswerDisplayType.RadioButtons, "How was it?", "Good", "Bad");
			q.QuestionText = "How was your visit?";
			Assert.False(SurveyHelpers.Admin.UpdateQuestion(q).HadErrors);
			// Reloaded so that the answer carries the ID the database gave it; AddQuestion does
			// not return its answers.
			QuestionAnswer bad = SurveyHelpers.Admin.SelectSingleSurvey("FEEDBACK").Data.Questions.Single().QuestionAnswers.Single(a => a.AnswerValue == "Bad");
			bad.AnswerValue = "Poor";
			Assert.Equal("Poor", SurveyHelpers.Admin.UpdateAnswer(bad).Data.AnswerValue);
			Assert.False(SurveyHelpers.Admin.DeleteAnswer(bad).HadErrors);
			// Deleting the same answer a second time reports an error instead of passing silently;
			// the deletes at the end follow the same pattern.
			Assert.True(SurveyHelpers.Admin.DeleteAnswer(bad).HadErrors);
			Assert.True(SurveyHelpers.Admin.UpdateQuestion(new Question { ID = 999, SurveyID = feedback.ID }).HadErrors);

			SurveyAction action = SurveyHelpers.Admin.InsertAction(new SurveyAction { SurveyID = feedback.ID, ActionType = SurveyActionType.ResponseSaved, ActionDataType = "EmailSurveyResult", ActionVersion = 1, ActionData = "<x/>" }).Data;
			action.ActionVersion = 2;
			Assert.Equal(2, SurveyHelpers.Admin.Updateaction(action).Data.ActionVersion);
			Assert.False(SurveyHelpers.Admin.Deleteaction(action).HadErrors);
			// Updating an action after it has been deleted is refused.
			Assert.True(SurveyHelpers.Admin.Updateaction(action).HadErrors);

			Survey reloaded = SurveyHelpers.Admin.SelectSingleSurvey("FEEDBACK").Data;
			Assert.Equal("How was your visit?", reloaded.Questions.Single().QuestionText);
			// Only "Good" remains, because the renamed answer was deleted.
			Assert.Equal(new[] { "Good" }, reloaded.Questions.Single().QuestionAnswers.Select(a => a.AnswerValue));
			Assert.Empty(reloaded.SurveyActions);

			Assert.False(SurveyHelpers.Admin.DeleteQuestion(q).HadErrors);
			Assert.True(SurveyHelpers.Admin.DeleteQuestion(q).HadErrors);
			Assert.False(SurveyHelpers.Admin.DeleteSurvey(reloaded).HadErrors);
			Assert.True(SurveyHelpers.Admin.SelectSingleSurvey("FEEDBACK").HadErrors);
			Assert.True(SurveyHelpers.Admin.DeleteSurvey(reloaded).HadErrors);
		}

		[Fact]
		public void PagingAndDisplayRules()
		{
			Survey survey = NewSurvey("RULES");
			Question start = AddQuestion(survey, 1, AnswerDisplayType.StartMessage, "Welcome");
			Question owner = AddQuestion(survey, 2, AnswerDisplayType.RadioButtons, "Do you own a car?", "Yes", "No");
			Question age = AddQuestion(survey, 3, AnswerDisplayType.Numeric, "Your age");
			AddQuestion(survey, 4, AnswerDisplayType.PageBreak, "");
			Question make = AddQuestion(survey, 5, AnswerDisplayType.Text, "Which make?");
			Question colour = AddQuestion(survey, 6, AnswerDisplayType.Text, "Which colour?");
			Question bus = AddQuestion(survey, 7, AnswerDisplayType.Text, "Which bus do you take?");
			Question note = AddQuestion(survey, 8, AnswerDisplayType.Text, "Anything else?");
			AddQuestion(survey, 9, AnswerDisplayType.EndMessage, "Thank you");
			AddRule(make, owner, DisplayRuleType.OnlyDisplayIf, "Yes");
			AddRule(colour, owner, DisplayRuleType.OnlyDisplayIf, "Yes");
			AddRule(bus, owner, DisplayRuleType.DoNotDisplayIf, "Yes");
			AddRule(note, owner, DisplayRuleType.MustDisplayIf, "No");

			Survey loaded = SurveyHelpers.Runtime.GetSurvey("RULES");
			// InitializeSurvey is called before any GetPage or GetNextPage.
			loaded.InitializeSurvey();
			// The start message sits on a page of its own, and the page break ends page 2.
			// Questions with the same rule share page 3, while the rules that differ give pages 4
			// and 5.
			Assert.Equal(new[] { "Welcome" }, loaded.GetPage(1).Questions.Select(q => q.QuestionText));
			Assert.Equal(new[] { "Do you own a car?", "Your age" }, loaded.GetPage(2).Questions.Select(q => q.QuestionText));
			Assert.Equal(new[] { "Which make?", "Which colour?" }, loaded.GetPage(3).Questions.Select(q => q.QuestionText));
			Assert.Equal(new[] { "Which bus do you take?" }, loaded.GetPage(4).Questions.Select(q => q.QuestionText));
			Assert.Equal(new[] { "Anything else?" }, loaded.GetPage(5).Questions.Select(q => q.QuestionText));
			Assert.Equal(new[] { "Thank you" }, loaded.GetPage(6).Questions.Select(q => q.QuestionText));
			// Page 0 gives the same page object as page 1.
			Assert.Same(loaded.GetPage(1), loaded.GetPage(0));

			Response yes = Answer(survey, "a@example.org", owner, "Yes");
			// With "Yes", page 3 is shown. From page 3 the bus page (DoNotDisplayIf Yes) and the
			// note page (MustDisplayIf No) are skipped, so 3 goes to 6.
			Assert.Equal(3, loaded.GetNextPage(2, yes).PageNumber);
			Assert.Equal(6, loaded.GetNextPage(3, yes).PageNumber);
			Response no = Answer(survey, "b@example.org", owner, "No");
			// With "No", page 3 (OnlyDisplayIf Yes) is skipped, so 2 goes to 4. After the last
			// page there is no next page.
			Assert.Equal(4, loaded.GetNextPage(2, no).PageNumber);
			Assert.Equal(5, loaded.GetNextPage(4, no).PageNumber);
			Assert.Null(loaded.GetNextPage(6, no));

			// The last rule evaluated wins unless an earlier one stops processing.
			Question last = AddQuestion(survey, 10, AnswerDisplayType.Text, "Last");
			AddRule(last, owner, DisplayRuleType.OnlyDisplayIf, "Yes", 0, true);
			AddRule(last, owner, DisplayRuleType.DoNotDisplayIf, "Yes", 1);
			// Fetched again because loaded was read before the two new rules existed.
			Question ruled = SurveyHelpers.Runtime.GetSurvey("RULES").Questions.Single(q => q.QuestionText == "Last");
			// For "Yes" the first rule matches and stops processing, so the later DoNotDisplayIf
			// rule never hides the question; for "No" it stays hidden.
			Assert.True(loaded.DisplayQuestion(ruled, yes));
			Assert.False(loaded.DisplayQuestion(ruled, no));
		}

		[Fact]
		public void SaveResponseAndMarkComplete()
		{
			Survey survey = NewSurvey("SAVE");
			Question name = AddQuestion(survey, 1, AnswerDisplayType.Text, "Name");
			Question colour = AddQuestion(survey, 2, AnswerDisplayType.DropDownList, "Colour", "Red", "Blue");

			// The first save under a lookup value makes a new response that is not yet completed.
			Response first = Answer(survey, "c@example.org", name, "Cy");
			Assert.True(first.ID > 0);
			Assert.Null(first.DateCompleted);
			// The same lookup value reuses the saved response, replaces the name answer and adds
			// the colour answer.
			Response second = Answer(survey, "c@example.org", name, "Cyril", colour, "Blue");
			Assert.Equal(first.ID, second.ID);
			// Sorted by question ID, so the check does not depend on the order in which answers
			// come back.
			Assert.Equal(new[] { "Cyril", "Blue" }, second.ResponseAnswers.OrderBy(a => a.QuestionID).Select(a => a.AnswerValue));

			Response loaded = SurveyHelpers.Runtime.GetResponse("SAVE", "email", "c@example.org");
			Assert.Equal(2, loaded.ResponseAnswers.Count);
			// An unknown lookup value and an unknown survey code both give null rather than an
			// error.
			Assert.Null(SurveyHelpers.Runtime.GetResponse("SAVE", "email", "other@example.org"));
			Assert.Null(SurveyHelpers.Runtime.GetResponse("NONE", "email", "c@example.org"));

			SurveyHelpers.Runtime.MarkSurveyComplete(loaded);
			// Read again to show that DateCompleted was stored, not only set on the object in
			// memory.
			Assert.NotNull(SurveyHelpers.Runtime.GetResponse("SAVE", "email", "c@example.org").DateCompleted);

			Survey editing = SurveyHelpers.Admin.InsertSurvey(new Survey { SurveyCode = "DRAFT", Website = "x", Title = "Draft", CreatedBy = "a", SurveyStatus = SurveyStatusType.Editing }, 8).Data;
			// The runtime does not return a survey that is in Editing status.
			Assert.Null(SurveyHelpers.Runtime.GetSurvey("DRAFT"));
		}

		[Fact]
		public void CompletedResponseIsMailed()
		{
			using (LocalSmtpServer smtp = new LocalSmtpServer())
			{
				Survey survey = NewSurvey("MAIL");
				Question name = AddQuestion(survey, 1, AnswerDisplayType.Text, "Name");
				AddQuestion(survey, 2, AnswerDisplayType.GeneralMessage, "Just a message");
				Question colour = AddQuestion(survey, 3, AnswerDisplayType.RadioButtons, "Colour", "Red", "Blue");
				AddQuestion(survey, 4, AnswerDisplayType.Text, "Unanswered");
				// The action stores its settings as the XML from EmailSurveyResult, aimed at the
				// local SMTP server's port.
				EmailSurveyResult mail = new EmailSurveyResult { SmtpServer = "127.0.0.1", SmtpPort = smtp.Port, From = "survey@example.org", To = "owner@example.org", Subject = "New response" };
				SurveyHelpers.Admin.InsertAction(new SurveyAction { SurveyID = survey.ID, ActionType = SurveyActionType.ResponseSaved, ActionDataType = "EmailSurveyResult", ActionVersion = 1, ActionData = mail.ToXml() });

				Response response = Answer(survey, "d@example.org", name, "Di", colour, "Red");
				Survey loaded = SurveyHelpers.Runtime.GetSurvey("MAIL");
				// Each answered question gets one line in the given format. The message question
				// and the unanswered question give no line, so the placeholder text is not used.
				Assert.Equal("Name: Di" + Environment.NewLine + "Colour: Red" + Environment.NewLine, loaded.RenderQuestionsAndAnswers(response, "{0}: {1}" + Environment.NewLine, "N/A"));
				// Runs the survey's ResponseSaved actions; here that is the single mail action, so
				// exactly one message is expected.
				loaded.PerformResponseSaved(response);

				string message = smtp.Messages.Single();
				Assert.Contains("Subject: New response", message);
				Assert.Contains("To: owner@example.org", message);
				Assert.Contains("Name: Di", message);
				Assert.Contains("Colour: Red", message);
				Assert.DoesNotContain("Just a message", message);
			}
		}

		[Fact]
		public void SurveyReport()
		{
			Survey survey = NewSurvey("REPORT");
			Question colour = AddQuestion(survey, 1, AnswerDisplayType.RadioButtons, "Colour", "Red", "Blue");
			Question city = AddQuestion(survey, 2, AnswerDisplayType.Text, "City");
			Question extras = AddQuestion(survey, 3, AnswerDisplayType.Checkboxes, "Extras", "Wifi", "Parking");
			string nl = Environment.NewLine;

			SurveyReport empty = SurveyHelpers.Reports.GetSurveyReport("REPORT", null, null);
			// With no responses, counts and every percentage are 0 rather than the result of a
			// division by zero.
			Assert.Equal(0, empty.Responses);
			Assert.All(empty.Questions.SelectMany(q => q.Answers), a => Assert.Equal(0f, a.Percentage));

			// A checkbox answer stores each chosen value followed by a newline.
			Answer(survey, "1", colour, "Red", city, "Perth", extras, "Wifi" + nl + "Parking" + nl);
			Answer(survey, "2", colour, "Other", city, "Perth", extras, "Wifi" + nl);
			Answer(survey, "3", colour, "Blue", city, "Hobart");
			Answer(survey, "4", colour, "Other", city, "Perth");
			// Two respondents give the same other colour.
			using (var db = new DatabaseDataContext(connectionString))
			{
				// The Answer helper cannot set OtherValue or turn on other responses, so both are
				// written directly; AsEnumerable filters the answers in memory.
				db.Questions.Single(q => q.ID == colour.ID).AllowOtherResponse = true;
				foreach (ResponseAnswer a in db.ResponseAnswers.AsEnumerable().Where(a => a.AnswerValue == "Other")) a.OtherValue = "Crimson";
				db.SubmitChanges();
			}

			SurveyReport report = SurveyHelpers.Reports.GetSurveyReport("REPORT", null, null);
			Assert.Equal(4, report.Responses);
			SurveyReportQuestion colours = report.Questions.Single(q => q.Question == "Colour");
			// Percentage is count divided by responses: Red 1 of 4 gives 0.25. The two "Other"
			// answers are grouped by their other value and labelled with it, giving 2 of 4, or
			// 0.5.
			Assert.Equal(new[] { "Red:1:0.25", "Blue:1:0.25", "Other: Crimson:2:0.5" }, colours.Answers.Select(a => a.Answer + ":" + a.Count + ":" + a.Percentage));
			SurveyReportQuestion cities = report.Questions.Single(q => q.Question == "City");
			// Free-text answers are grouped by their value: Perth 3 of 4 gives 0.75.
			Assert.Equal(new[] { "Hobart:1:0.25", "Perth:3:0.75" }, cities.Answers.Select(a => a.Answer + ":" + a.Count + ":" + a.Percentage));
			SurveyReportQuestion extra = report.Questions.Single(q => q.Question == "Extras");
			// Checkbox values are split on newlines and counted one by one, so Wifi counts 2 from
			// two respondents.
			Assert.Equal(new[] { "Wifi:2", "Parking:1" }, extra.Answers.Select(a => a.Answer + ":" + a.Count));

			// The lookup field and value limit the report to the one matching response.
			SurveyReport one = SurveyHelpers.Reports.GetSurveyReport("REPORT", "email", "3");
			Assert.Equal(1, one.Responses);
			// Choices nobody picked are still listed, with count 0.
			Assert.Equal(new[] { "Red:0", "Blue:1" }, one.Questions.Single(q => q.Question == "Colour").Answers.Select(a => a.Answer + ":" + a.Count));
			Assert.Equal(new[] { "Hobart:1:1" }, one.Questions.Single(q => q.Question == "City").Answers.Select(a => a.Answer + ":" + a.Count + ":" + a.Percentage));
			// An unknown survey code gives a null report.
			Assert.Null(SurveyHelpers.Reports.GetSurveyReport("NONE", null, null));
		}
	}
}
