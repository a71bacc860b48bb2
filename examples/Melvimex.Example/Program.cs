/*
 * Runs a tour of the Melvimex libraries and prints what each call gives back. Main calls one
 * method per library area in a fixed order, and each method prints a "==" header before its
 * results. The Globalisation and Survey areas first build a fresh database file from a shipped
 * schema through CreateDatabase, then insert sample rows and read them back through that library's
 * helpers; Prospecting does the same but leaves its connection string to configuration. The nested
 * Note and DateRange are small sample types: Note exercises BeginEdit, Undo and EndEdit, and
 * DateRange is the row type for the CSV round trip and the XML output. Only the deliberately bad
 * CSV read is caught, so any other exception ends the run at that point.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using Melvimex.DataBinding;
using Melvimex.ExtensionMethods;
using Melvimex.Geocoder;
using Melvimex.Globalisation;
using Melvimex.LinqToCsv;
using Melvimex.Net;
using Melvimex.PlanetDomainAPI;
using Melvimex.Prospecting;
using Melvimex.Survey;

namespace Melvimex.Example
{
	/// <summary>
	/// Calls the Melvimex libraries the way a caller would and prints what comes back.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The sections run in this order, each printing its own header. An exception in one skips
		/// all later ones, and 0 is returned only when every section has finished.
		/// </summary>
		public static int Main(string[] args)
		{
			ExtensionMethods();
			Core();
			Globalisation();
			Prospecting();
			Surveys();
			Geocoder();
			Net();
			Registrar();
			return 0;
		}

		private static void ExtensionMethods()
		{
			Console.WriteLine("== Melvimex.ExtensionMethods");
			Console.WriteLine("Proper case: " + "mcdonald  SMITH".ToProperCase());
			// Encrypt and Decrypt are given the same password and salt, so the printed pair shows
			// the cipher text beside the decrypted original.
			string secret = "a secret".Encrypt("pass", "salt value");
			Console.WriteLine("Encrypted: " + secret + " -> " + secret.Decrypt("pass", "salt value"));
			Console.WriteLine("Week of 2024-02-15: " + new DateTime(2024, 2, 15).WeekOfYear());
			// 1024 × 1024 × 1024 = 1,073,741,824 bytes; the d suffix on the first factor makes the
			// whole product a double.
			Console.WriteLine("1 GiB: " + WebRequestHelpers.FormatBytes(1024d * 1024 * 1024));
			Console.WriteLine("MIME of report.pdf: " + MimeTypeHelper.FindMimeType("report.pdf", MimeHelperType.List));
			// Matches compares Uri.Port with 443, with the property named by string. An https URI
			// with no explicit port reports its default port 443, so the line below is expected to
			// print True.
			var https = new WhereCondition<Uri, int>("Port", ComparisonOperatorTypes.Equals, 443);
			Console.WriteLine("https port matches: " + https.Matches(new Uri("https://example.org/")));
			// GetTempFileName creates an empty file, which is then filled. new Uri on an absolute
			// path gives a file URI, so WebRequest.Create returns a request for the local file and
			// no network is used.
			string source = Path.GetTempFileName();
			File.WriteAllText(source, "downloaded through file://");
			string saved = source + ".copy";
			// The cast gives the null a type, so the call binds to the DownloadFile overload whose
			// first parameter is ICredentials. The line below prints whatever text is found at the
			// saved path after the call.
			FileTransferResponse download = WebRequest.Create(new Uri(source)).DownloadFile((ICredentials)null, null, saved);
			Console.WriteLine("Download: " + download.CompletedLengthString + " -> " + File.ReadAllText(saved));
			Console.WriteLine("As XML: " + new DateRange { From = new DateTime(2024, 1, 1), To = new DateTime(2024, 12, 31) }.ToXml().Length + " characters");
		}

		private static void Core()
		{
			Console.WriteLine("== Melvimex");
			string csv = Path.GetTempFileName();
			// The two ranges are written out of date order, 2024 before 2023, so the sort below
			// visibly reorders them.
			new CsvContext().Write(new[] { new DateRange { From = new DateTime(2024, 1, 1), To = new DateTime(2024, 6, 30) }, new DateRange { From = new DateTime(2023, 1, 1), To = new DateTime(2023, 3, 31) } }, csv);
			Console.Write("CSV written:\n" + File.ReadAllText(csv));
			SortableBindingList<DateRange> ranges = SortableBindingList<DateRange>.FromList(new CsvContext().Read<DateRange>(csv).ToList());
			// Sorting by "From" ascending puts the range starting 2023-01-01 ahead of the one
			// starting 2024-01-01. The string must match a DateRange property name.
			ranges.Sort("From", ListSortDirection.Ascending);
			Console.WriteLine("Read back and sorted: " + string.Join(" | ", ranges.Select(r => r.From.ToShortDate("en-AU") + "-" + r.To.ToShortDate("en-AU"))));
			try
			{
				// The header matches DateRange's property names, but "not a date" cannot be read
				// as a date, so the read is meant to fail. ToList forces the whole file to be read
				// inside the try.
				File.WriteAllText(csv, "From,To\n2024-01-01,not a date\n");
				new CsvContext().Read<DateRange>(csv).ToList();
			}
			catch (AggregatedException ex)
			{
				// The message's line breaks are replaced with spaces so it prints on one line.
				Console.WriteLine("Bad file: " + ex.Message.Replace(Environment.NewLine, " "));
			}
			// Text is set before BeginEdit, changed inside the edit and then undone. The print
			// shows what Text holds after Undo and whether a redo is offered, and EndEdit closes
			// the edit that BeginEdit opened.
			Note note = new Note { Text = "first" };
			note.BeginEdit();
			note.Text = "second";
			note.Undo();
			Console.WriteLine("After undo: " + note.Text + ", can redo: " + note.CanRedo);
			note.EndEdit();
		}

		/// <summary>
		/// Makes a new database from a part's shipped schema, through the provider registered in
		/// App.config (the SQL Server Compact stand-in), and returns its connection string.
		/// </summary>
		private static string CreateDatabase(string schemaFile, string path)
		{
			// The folder is created first because File.Delete throws when the folder is missing,
			// though not when only the file is. Deleting the file gives every run an empty
			// database, so the inserts that follow never meet rows left by an earlier run.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.Delete(path);
			// The factory is looked up by its invariant name; GetFactory throws unless that name
			// is registered in the configuration.
			using (DbConnection connection = DbProviderFactories.GetFactory("System.Data.SqlServerCe.3.5").CreateConnection())
			{
				connection.ConnectionString = "Data Source=" + path;
				connection.Open();
				DbCommand command = connection.CreateCommand();
				// The whole schema file goes into one command, so the provider must accept several
				// statements in a single ExecuteNonQuery. The file is looked up beside the
				// executable.
				command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schemaFile));
				command.ExecuteNonQuery();
				return connection.ConnectionString;
			}
		}

		private static void Globalisation()
		{
			Console.WriteLine("== Melvimex.Globalisation");
			// The static connection string is set before any GlobalisationHelper call, and the
			// LinqHelper below gets the same string, so both work on the database just made.
			GlobalisationHelper.ConnectionString = CreateDatabase("GlobalisationDB.sql", "/tmp/melvimex-example/Globalisation.sdf");
			LinqHelper<Melvimex.Globalisation.DatabaseDataContext> helper = new LinqHelper<Melvimex.Globalisation.DatabaseDataContext> { ConnectionString = GlobalisationHelper.ConnectionString };
			helper.Insert(new CountryInfo { CountryCode = "AU", CountryName = "Australia", AddressFields = "Street,Suburb,State", DiallingCode = 61 });
			helper.Insert(new CountryInfo { CountryCode = "NZ", CountryName = "New Zealand", AddressFields = "Street,City", DiallingCode = 64 });
			// The region returned by Insert is kept for its RegionID, which links it to the
			// district inserted next.
			RegionInfo vic = helper.Insert(new RegionInfo { CountryCode = "AU", RegionName = "Victoria", RegionCode = "VIC" });
			GlobalisationHelper.InsertDistrict(new DistrictInfo { RegionID = vic.RegionID, PostalCode = "3000" });
			Console.WriteLine("Countries: " + string.Join(", ", GlobalisationHelper.GetCountryList().Select(c => c.CountryName + " (+" + c.DiallingCode + ")")));
			// The lookup passes "vic" in lower case, while "VIC" is stored. It therefore finds the
			// region only where the comparison ignores case; otherwise reading RegionName off the
			// result fails.
			Console.WriteLine("Region 'vic' in AU: " + GlobalisationHelper.GetRegion("AU", "vic").RegionName);
			Console.WriteLine("Postcode 3000 in AU: " + string.Join(", ", GlobalisationHelper.GetDistrictsByPostCode("AU", "3000").Select(d => d.RegionInfo.RegionName)));
		}

		private static void Prospecting()
		{
			Console.WriteLine("== Melvimex.Prospecting");
			// ProspectHelper's connection string comes from App.config's applicationSettings.
			CreateDatabase("ProspectingDB.sql", "/tmp/melvimex-example/Prospecting.sdf");
			Company company = new Company { TradingName = "Acme Fitness", CountryCode = "AU", PostalCode = "3000", OwnedBy = 1, CreatedBy = 1, CreatedDate = DateTime.Now, ProspectStatus = ProspectStatus.Prospect, MonthlyRecurring = 99m };
			company.PrimaryContact = new CompanyContact { FirstName = "Jane", LastName = "Citizen", ContactType = ContactType.DecisionMaker };
			company.SetPhoneNumber(new PhoneNumber { CountryCode = "61", AreaCode = "03", Number = "96541234" });
			ProspectHelper.InsertCompany(company);
			// company.ID is read only after InsertCompany has run on the company, and CompanyName
			// copies TradingName, so the opportunity refers to the company just inserted.
			ProspectHelper.InsertOpportunity(new SalesOpportunity { ID = Guid.NewGuid(), AgencyID = 1, CompanyID = company.ID, CompanyName = company.TradingName, Title = "New website", ConsultantID = 1, ConsultantName = "Kim", Status = SalesOpportunityStatus.Open, ProjectedValue = 5000m, CreatedDate = DateTime.Now, CreatedBy = 1 });
			company.InsertLogItem("Called Jane", "kim");
			ListResponse<Company> found = ProspectHelper.SearchPeople(0, 10, 1, null, ContactType.DecisionMaker, "jane");
			// Single throws unless exactly one company came back. With the database made fresh
			// above, only the one inserted company is expected.
			Company loaded = found.Items.Single();
			Console.WriteLine("People search 'jane': " + found.TotalRecords + " -> " + loaded.TradingName + ", " + loaded.PrimaryContact.FirstLastName + ", " + loaded.DisplayPhoneNumber + ", yearly recurring " + loaded.TotalYearlyRecurring);
			Console.WriteLine("Log: " + loaded.CompanyData.Logs.Single().Action + "; opportunities: " + string.Join(", ", loaded.SalesOpportunities.Select(o => o.Title + " (" + o.StatusText + ")")));
		}

		private static void Surveys()
		{
			Console.WriteLine("== Melvimex.Survey");
			SurveyHelpers.ConnectionString = CreateDatabase("SurveyDB.sql", "/tmp/melvimex-example/Survey.sdf");
			// No SurveyCode is given here, unlike in CreateSurvey, yet one is printed below from
			// the survey that InsertSurvey returns.
			Melvimex.Survey.Survey survey = SurveyHelpers.Admin.InsertSurvey(new Melvimex.Survey.Survey { Website = "example.org", Title = "Visitor survey", CreatedBy = "admin", SurveyStatus = SurveyStatusType.Active }, 6).Data;
			Question visit = SurveyHelpers.Admin.InsertQuestion(new Question { SurveyID = survey.ID, DisplayIndex = 1, AnswerDisplayType = AnswerDisplayType.RadioButtons, QuestionText = "How was your visit?" }).Data;
			foreach (string choice in new[] { "Good", "Poor" })
				SurveyHelpers.Admin.InsertAnswer(new QuestionAnswer { QuestionID = visit.ID, AnswerValue = choice, DataType = AnswerDataType.None });
			// There are three respondents: two answer Good and one answers Poor. If Percentage is
			// a fraction, P0 multiplies it by 100 and rounds to a whole number, so 2/3 prints as
			// about 67% and 1/3 as about 33%.
			foreach (string[] answer in new[] { new[] { "a@example.org", "Good" }, new[] { "b@example.org", "Good" }, new[] { "c@example.org", "Poor" } })
			{
				Response response = SurveyHelpers.Runtime.SaveResponse(new Response { SurveyID = survey.ID, LookupField = "email", LookupValue = answer[0] }, new System.Collections.Generic.List<ResponseAnswer> { new ResponseAnswer { QuestionID = visit.ID, AnswerValue = answer[1] } });
				// Each response is marked complete straight after it is saved, one pair of calls
				// per respondent.
				SurveyHelpers.Runtime.MarkSurveyComplete(response);
			}
			Console.WriteLine("Survey code generated: " + survey.SurveyCode);
			SurveyReport report = SurveyHelpers.Reports.GetSurveyReport(survey.SurveyCode, null, null);
			foreach (SurveyReportQuestion q in report.Questions)
				Console.WriteLine("Report, " + report.Responses + " responses: " + q.Question + " " + string.Join(", ", q.Answers.Select(a => a.Answer + " " + a.Count + " (" + a.Percentage.ToString("P0") + ")")));
		}

		private static void Geocoder()
		{
			Console.WriteLine("== Melvimex.Geocoder");
			// The third address names no real place, so it is expected to come back with an error
			// message rather than coordinates.
			foreach (string[] address in new[] { new[] { "300 Collins Street", "Melbourne", "VIC", "3000" }, new[] { "1 Macquarie Street", "Sydney", "NSW", "2000" }, new[] { "1 Nowhere Road", "Atlantis", "XX", "0000" } })
			{
				GeocoderResult result = GeocoderHelper.GeocodeStreetAddress(address[0], address[1], address[2], address[3]);
				// A null ErrorMessage is taken as success and the coordinates are printed; any
				// message is printed in their place.
				Console.WriteLine(string.Join(" ", address) + ": " + (result.ErrorMessage == null ? result.Latitude + ", " + result.Longitude : "error: " + result.ErrorMessage));
			}
		}

		private static void Net()
		{
			Console.WriteLine("== Melvimex.Net");
			// whois-servers.txt names the whois stand-in on 127.0.0.1 for .com and .au.
			Whois.Initialize("whois-servers.txt", true);
			// The list holds one registered name and one that should not be registered, so both
			// shapes of the whois answer are printed.
			foreach (string domain in new[] { "example.com", "no-such-name-here.com" })
			{
				WhoisResponse whois = Whois.WhoisLookup(domain);
				Console.WriteLine("Whois " + domain + ": registered " + whois.IsRegistered + ", registrar " + whois.Registrar + ", expires " + whois.ExpiresDate + ", name servers " + whois.NameServer1 + " " + whois.NameServer2 + " (server " + whois.LookupUri + ")");
			}
			// The using block disposes the client after its single download.
			using (WebClientEx client = new WebClientEx(5000))
			{
				string page = client.DownloadString("http://where.yahooapis.com/geocode?q=Hobart%20TAS");
				Console.WriteLine("WebClientEx download: " + page.Length + " characters");
			}
		}

		private static void Registrar()
		{
			Console.WriteLine("== Melvimex.PlanetDomainAPI");
			// The registrar's test address reaches the stand-in through the hosts-file line.
			PlanetDomainHelper helper = new PlanetDomainHelper { DefaultTechID = "1001", DefaultAdminID = "1001", DefaultBillingID = "1001" };
			// Availability is checked for one name expected to be free and one expected to be
			// taken.
			Console.WriteLine("example-shop.com available: " + helper.IsDomainAvailable("example-shop.com").Available + "; example.com available: " + helper.IsDomainAvailable("example.com").Available);
			// After the registration attempt, the same name is checked again on the next line, so
			// the output shows its availability both before and after.
			DomainRegisterResponse registered = helper.RegisterGTLDDomain("example-shop.com", 1, "Citizen", "Jane", "1 Main Street", "Carlton", "3053", "VIC", "AU", "+61.396541234", "jane@example.org", "jane.citizen", "Pa55word", "", "", "", "", PlanetDomainUserType.Individual, "AUD", "Pet?", "Rex");
			Console.WriteLine("Register example-shop.com for a new owner: " + registered.Success + " " + registered.Status + "; available now: " + helper.IsDomainAvailable("example-shop.com").Available);
			// These are the same details with only the password changed, so the printed Success,
			// Operation and Status show how a refused registration reads.
			DomainRegisterResponse refused = helper.RegisterGTLDDomain("example-shop2.com", 1, "Citizen", "Jane", "1 Main Street", "Carlton", "3053", "VIC", "AU", "+61.396541234", "jane@example.org", "jane.citizen", "wrong", "", "", "", "", PlanetDomainUserType.Individual, "AUD", "Pet?", "Rex");
			Console.WriteLine("Register with a wrong password: " + refused.Success + " " + refused.Operation + " " + refused.Status);
		}

		public class Note : BindableObjectBase
		{
			private string text;
			/// <summary>
			/// Every set, even to an unchanged value, calls OnPropertyChanged with "Text"; that
			/// string must stay in step with the property name.
			/// </summary>
			public string Text { get { return text; } set { text = value; OnPropertyChanged("Text"); } }
		}

		/// <summary>
		/// The property names match the hand-written "From,To" header in Core and the name passed
		/// to Sort, so renaming either property affects both.
		/// </summary>
		public class DateRange
		{
			public DateTime From { get; set; }
			public DateTime To { get; set; }
		}
	}
}
