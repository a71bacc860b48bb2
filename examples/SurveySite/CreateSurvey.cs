/*
 * Builds the survey site's database from scratch and fills it with one sample survey. Main reads
 * SurveyDBConnectionString from the web.config one folder above the executable and deletes the
 * database file that string names. It then runs the SQL schema through a fresh SqlCeConnection,
 * and only after that points SurveyHelpers at the same connection string. The survey, with code
 * VISIT, gets fifteen questions numbered 1 to 15 in display order, their choices, and an email
 * action of type ResponseSaved. The two Question overloads share the insert: the first builds a
 * Question from plain fields, and the second inserts any Question together with its choices.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.IO;
using Melvimex.ExtensionMethods;
using Melvimex.Survey;
using Melvimex.Survey.Actions;

namespace SurveySite
{
	/// <summary>
	/// Makes the site's survey database from the shipped schema (through the SQL Server Compact
	/// stand-in that web.config registers) and a small survey in it through SurveyHelpers.Admin.
	/// </summary>
	public static class CreateSurvey
	{
		public static int Main(string[] args)
		{
			// The site root is taken as the parent of the folder the program runs from, and
			// web.config is expected there.
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
			ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(site, "web.config") };
			string connectionString = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["SurveyDBConnectionString"].ConnectionString;
			// The DbConnectionStringBuilder indexer throws ArgumentException when the key is
			// absent, so a connection string without a Data Source stops the program here.
			string file = new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"].ToString();
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// Deleting the file first means each run starts from an empty database, with no rows
			// left over from an earlier run.
			File.Delete(file);
			using (DbConnection connection = new System.Data.SqlServerCe.SqlCeConnection(connectionString))
			{
				connection.Open();
				DbCommand command = connection.CreateCommand();
				command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SurveyDB.sql"));
				command.ExecuteNonQuery();
			}

			// SurveyHelpers is pointed at the database only after the schema has run, because
			// every Admin call below needs its tables.
			SurveyHelpers.ConnectionString = connectionString;
			Survey survey = SurveyHelpers.Admin.InsertSurvey(new Survey { SurveyCode = "VISIT", Website = "localhost", Title = "Visitor survey", CreatedBy = "admin", SurveyStatus = SurveyStatusType.Active }, 6).Data;
			// index is pre-incremented, so the welcome message gets DisplayIndex 1 and the end
			// message 15.
			int index = 0;
			Question(survey, ++index, AnswerDisplayType.StartMessage, "Welcome to the visitor survey", false);
			Question(survey, ++index, AnswerDisplayType.Text, "Your name", true);
			Question(survey, ++index, AnswerDisplayType.DropDownList, "How did you hear of us?", true, "Friend", "Web", "Radio");
			Question(survey, ++index, AnswerDisplayType.PageBreak, "", false);
			Question(survey, ++index, AnswerDisplayType.RadioButtons, "How was your visit?", true, "Good", "Fair", "Poor");
			// This question is built by hand to set AllowOtherResponse, which the shorter overload
			// cannot pass; IsRequired stays at its default.
			Question(new Question { SurveyID = survey.ID, DisplayIndex = ++index, AnswerDisplayType = AnswerDisplayType.Checkboxes, QuestionText = "What did you use?", AllowOtherResponse = true }, "Shop", "Cafe", "Parking");
			Question(survey, ++index, AnswerDisplayType.Scale, "Rate the staff", false, "1", "2", "3", "4", "5");
			Question(survey, ++index, AnswerDisplayType.PageBreak, "", false);
			Question(survey, ++index, AnswerDisplayType.Markup, "<p>About your visits</p>", false);
			Question(survey, ++index, AnswerDisplayType.Numeric, "How many times a year do you visit?", false);
			Question(survey, ++index, AnswerDisplayType.DatePicker, "Date of your last visit", false);
			MatrixScaleData scale = new MatrixScaleData { Columns = new List<ScaleColumn> { new ScaleColumn { Value = 1, Label = "Poor" }, new ScaleColumn { Value = 2, Label = "Good" } } };
			// MaxScore is 2, the highest Value among the scale columns. The columns are stored as
			// XML in QuestionDataXml, while Food and Prices are inserted as the question's
			// answers.
			Question(new Question { SurveyID = survey.ID, DisplayIndex = ++index, AnswerDisplayType = AnswerDisplayType.MatrixScale, QuestionText = "Rate the cafe", MaxScore = 2, QuestionDataXml = scale.ToXml() }, "Food", "Prices");
			Question(survey, ++index, AnswerDisplayType.TextArea, "Anything else?", false);
			Question(survey, ++index, AnswerDisplayType.DropDownList, "Will you come again?", false, "Yes", "No");
			Question(survey, ++index, AnswerDisplayType.EndMessage, "Thank you", false);
			// A completed response is mailed to whoever listens for mail on 127.0.0.1:2525.
			EmailSurveyResult mail = new EmailSurveyResult { SmtpServer = "127.0.0.1", SmtpPort = 2525, From = "survey@localhost", To = "owner@localhost", Subject = "Visitor survey response" };
			// ActionDataType names the class whose XML is stored in ActionData.
			SurveyHelpers.Admin.InsertAction(new SurveyAction { SurveyID = survey.ID, ActionType = SurveyActionType.ResponseSaved, ActionDataType = "EmailSurveyResult", ActionVersion = 1, ActionData = mail.ToXml() });
			Console.WriteLine("Survey VISIT made in " + file);
			return 0;
		}

		private static void Question(Survey survey, int index, AnswerDisplayType type, string text, bool required, params string[] choices)
		{
			Question(new Question { SurveyID = survey.ID, DisplayIndex = index, AnswerDisplayType = type, QuestionText = text, IsRequired = required }, choices);
		}

		private static void Question(Question question, params string[] choices)
		{
			Question q = SurveyHelpers.Admin.InsertQuestion(question).Data;
			// Answers are numbered from 0 in the order given, while the questions above start at
			// 1.
			int i = 0;
			foreach (string choice in choices)
				SurveyHelpers.Admin.InsertAnswer(new QuestionAnswer { QuestionID = q.ID, DisplayIndex = i++, AnswerValue = choice, DataType = AnswerDataType.None });
		}
	}
}
