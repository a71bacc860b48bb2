/*
 * Starts the example survey site through its run script and waits until it answers, then drives it
 * as a browser would. Every request shares one cookie container and does not follow redirects, and
 * the body of the last response is kept in html. Post rebuilds the form from that page's hidden
 * inputs plus the given pairs, so each step must follow the page it acts on. The fact walks the
 * survey page by page, then reads the saved response from the site's database and checks the
 * report. Dispose stops the script with SIGTERM.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Melvimex.Survey;
using Xunit;

namespace Melvimex.Tests
{
	/// <summary>
	/// Runs the web example (examples/SurveySite/run: nginx and mono-fastcgi-server4 on 127.0.0.1)
	/// and fills its survey in as a browser would, by page requests.
	/// </summary>
	public class SurveyWebTests : IDisposable
	{
		/// <summary>
		/// Given to the run script as its argument; it has to agree with the port in Site.
		/// </summary>
		private const int Port = 8123;
		private const string Site = "http://127.0.0.1:8123/";
		private readonly Process site;
		/// <summary>
		/// Sends any cookies the site sets back on later requests, so that the steps act as one
		/// visitor.
		/// </summary>
		private readonly CookieContainer cookies = new CookieContainer();
		/// <summary>
		/// Overwritten by every Send; Post and Checked always read the last page fetched.
		/// </summary>
		private string html;

		public SurveyWebTests()
		{
			string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "examples", "SurveySite", "run");
			// The script path is quoted in case it has spaces, and output is redirected so that
			// the wait below can read it.
			site = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
			string line;
			// Blocks until the script prints its ready line; the loop also ends if the output
			// closes first.
			while ((line = site.StandardOutput.ReadLine()) != null && !line.StartsWith("Survey site:")) { }
			// nginx answers 502 until mono-fastcgi-server4 listens.
			for (int i = 0; i < 120; i++)
			{
				// There are up to 120 tries, 500 ms apart, so about a minute. If none succeeds,
				// the constructor still returns and the fact fails at its first request.
				try { Get("Survey.aspx"); return; }
				catch (WebException) { Thread.Sleep(500); }
			}
		}

		public void Dispose()
		{
			// Sends SIGTERM to the script's process, then waits up to 10 seconds for it to exit.
			Process.Start("kill", "-TERM " + site.Id).WaitForExit();
			site.WaitForExit(10000);
		}

		private HttpWebResponse Send(string path, string form)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Site + path);
			request.CookieContainer = cookies;
			// Redirects are not followed, so the final 302 and its Location header can be checked.
			request.AllowAutoRedirect = false;
			request.Timeout = 60000;
			if (form != null)
			{
				byte[] body = Encoding.UTF8.GetBytes(form);
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
			}
			// GetResponse throws WebException on error statuses, which the constructor's retry
			// loop depends on.
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			using (StreamReader reader = new StreamReader(response.GetResponseStream())) html = reader.ReadToEnd();
			return response;
		}

		private void Get(string path)
		{
			Send(path, null);
		}

		/// <summary>
		/// Posts the page's form back with the hidden fields it carries and the given fields.
		/// </summary>
		private HttpWebResponse Post(string path, params string[] fields)
		{
			// Matches only hidden inputs written with the attributes in the order name, id, value.
			// Values are HTML-decoded, then URL-escaped, so that view state posts back as the page
			// had it.
			List<string> form = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
				.Cast<Match>().Select(m => m.Groups[1].Value + "=" + Uri.EscapeDataString(WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
			// Fields alternate between name and value; an odd count throws.
			for (int i = 0; i < fields.Length; i += 2) form.Add(Uri.EscapeDataString(fields[i]) + "=" + Uri.EscapeDataString(fields[i + 1]));
			return Send(path, string.Join("&", form));
		}

		private bool Checked(string value)
		{
			// Looks only at the first input that carries the value, and tells whether that input
			// is checked.
			return Regex.Match(html, "<input[^>]* value=\"" + value + "\"[^>]*>").Value.Contains("checked=\"checked\"");
		}

		[Fact]
		public void FillTheSurveyPageByPage()
		{
			const string page = "Survey.aspx?code=VISIT&who=tess";
			using (LocalSmtpServer smtp = new LocalSmtpServer(2525))
			{
				Get(page);
				Assert.Contains("Welcome to the visitor survey", html);
				// The first page has no Previous button.
				Assert.DoesNotContain("survey$SurveyBack", html);
				Post(page, "survey$SurveyNext", "Next");
				Assert.Contains("Your name", html);

				// Required answers left empty are refused by their validators.
				Post(page, "survey$SurveyNext", "Next", "survey$VISIT_2", "", "survey$VISIT_3", " ");
				Assert.Contains("id=\"survey_VISIT_2_RF\" class=\"survey-validator\" style=\"color:Red;\">Required", html);
				Assert.Contains("survey_VISIT_3_RF", html);
				Post(page, "survey$SurveyNext", "Next", "survey$VISIT_2", "Tess <3", "survey$VISIT_3", "Web");
				Assert.Contains("<ul id=\"survey_VISIT_6\" class=\"survey-checklist\">", html);

				// Checkbox items post under the question name plus a $ and their index.
				Post(page, "survey$SurveyNext", "Next", "survey$VISIT_5", "Fair", "survey$VISIT_6$0", "Shop", "survey$VISIT_6$2", "Parking", "survey$VISIT_7", "4");
				// The page opens with a Markup question; the questions after it and Next still show.
				Assert.Contains("How many times a year", html);
				Assert.Contains("Rate the cafe", html);
				Assert.Contains("survey$SurveyNext", html);
				// A matrix row left blank posts without error.
				Match food = Regex.Match(html, "name=\"([^\"]+)\" value=\"(VISIT_12_\\d+_2)\"");
				// A non-numeric count and a bad date are both refused, and the page stays where it
				// is.
				Post(page, "survey$SurveyNext", "Next", "survey$VISIT_10", "many", "survey$VISIT_11", "31/02/2024x", food.Groups[1].Value, food.Groups[2].Value);
				Assert.Contains("Please enter a valid number", html);
				Assert.Contains("Please enter a date using the format dd/MM/yyyy", html);

				// Previous shows the answers saved for the page before.
				Post(page, "survey$SurveyBack", "Previous");
				Assert.True(Checked("Fair") && Checked("Shop") && Checked("Parking") && Checked("4"));
				Assert.False(Checked("Cafe"));
				// Choosing Other posts its text box as a separate field.
				Post(page, "survey$SurveyNext", "Next", "survey$VISIT_5", "Good", "survey$VISIT_6$0", "Shop", "survey$VISIT_6$3", "Other", "survey$VISIT_6_Other", "Pumpkins", "survey$VISIT_7", "4");
				Post(page, "survey$SurveyNext", "Next", "survey$VISIT_10", "12", "survey$VISIT_11", "01/02/2024", "survey$VISIT_13", "Lovely cafe", "survey$VISIT_14", " ", food.Groups[1].Value, food.Groups[2].Value);
				Assert.Contains("Thank you", html);

				// Next on the end message redirects to the report instead of returning a page.
				HttpWebResponse done = Post(page, "survey$SurveyNext", "Next");
				Assert.Equal(HttpStatusCode.Found, done.StatusCode);
				Assert.StartsWith("/Report.aspx?code=VISIT", new Uri(new Uri(Site), done.Headers["Location"]).PathAndQuery);
				// The mail may arrive after the response returns, so the test polls for up to 5
				// seconds.
				for (int i = 0; i < 20 && smtp.Messages.Count == 0; i++) Thread.Sleep(250);
				Assert.Contains("Your name: Tess", smtp.Messages.Single());
			}

			// Points the library at the site's own database to read back what the site saved.
			SurveyHelpers.ConnectionString = "Data Source=/tmp/melvimex-site/Survey.sdf";
			Response saved = SurveyHelpers.Runtime.GetResponse("VISIT", "visitor", "tess");
			Assert.NotNull(saved.DateCompleted);
			// Keyed by question ID, so these checks depend on the IDs in the example survey.
			Dictionary<long, string> answers = saved.ResponseAnswers.ToDictionary(a => a.QuestionID, a => a.AnswerValue);
			string nl = Environment.NewLine;
			Assert.Equal("Tess <3", answers[2]);
			Assert.Equal("Web", answers[3]);
			Assert.Equal("Good", answers[5]);
			// Checkbox values are joined with newlines, and the text typed for Other is kept in
			// OtherValue.
			Assert.Equal("Shop" + nl + "Other" + nl, answers[6]);
			Assert.Equal("Pumpkins", saved.ResponseAnswers.Single(a => a.QuestionID == 6).OtherValue);
			Assert.Equal("4", answers[7]);
			Assert.Equal("12", answers[10]);
			Assert.Equal("01/02/2024", answers[11]);
			// The matrix answer is stored as a row:choice line for each answered row.
			Assert.Equal("Food:2" + nl, answers[12]);
			Assert.Equal("Lovely cafe", answers[13]);
			// The optional drop-down left on its placeholder stores no answer text.
			Assert.Equal("", answers[14]);

			Get("Report.aspx?code=VISIT");
			Assert.Contains("Number of Responses: 1", html);
			// Answer text is HTML-encoded in the report.
			Assert.Contains("survey-report-label\">Tess &lt;3</div>", html);
			Assert.Matches("survey-report-label\">Good</div><div class=\"survey-report-bar-area\"><div class=\"survey-report-bar\" style=\"width: 100%;\"><div class=\"survey-report-percentage\">100%</div>", html);
			Assert.Matches("survey-report-label\">Poor</div><div class=\"survey-report-bar-area\"><div class=\"survey-report-bar\" style=\"width: 0%;\"><div class=\"survey-report-percentage\">0%", html);
			Assert.Contains("survey-report-label\">Food</div><div class=\"survey-report-bar-area\"><div class=\"survey-report-bar\" style=\"width: 100%;\"><div class=\"survey-report-percentage\">100%</div>", html);
		}
	}
}
