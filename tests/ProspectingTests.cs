/*
 * Tests the prospecting helper's companies, contacts, sales opportunities and industry codes
 * against a database built from a SQL script. xUnit makes a new class instance for each test, so
 * the constructor points the connection setting at a new database every time. NewCompany and
 * NewOpportunity build records with the fields the searches filter on. The tests cover paged and
 * filtered searches, the details that Company stores as XML, and the helpers for enum text, pick
 * lists and money totals.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Melvimex.Prospecting;
using Xunit;

namespace Melvimex.Tests
{
	/// <summary>
	/// ProspectHelper reads its connection string from the part's settings. A program's config
	/// overrides it (the example's App.config does); the test host runs with no entry assembly, so
	/// Mono's settings provider does not read tests/App.config, and the tests set the same setting
	/// in the process instead. Each test makes its database anew.
	/// </summary>
	public class ProspectingTests
	{
		public ProspectingTests()
		{
			ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(ProspectHelper).Assembly
				.GetType("Melvimex.Prospecting.Properties.Settings").GetProperty("Default").GetValue(null, null);
			// The generated settings class is reached through reflection, and its shared Default
			// instance is changed so that ProspectHelper reads this test's database.
			settings["ProspectingDBConnectionString"] = TestDatabase.Create("ProspectingDB.sql");
		}

		/// <summary>
		/// ownedBy is the agency that the searches filter on and manager is the account manager
		/// filter; every company gets country AU, postal code 3000 and an active record status.
		/// </summary>
		private static Company NewCompany(string tradingName, long ownedBy, long? manager, ProspectStatus status, DateTime created)
		{
			return new Company { TradingName = tradingName, CountryCode = "AU", PostalCode = "3000", OwnedBy = ownedBy, AccountManagerID = manager, ProspectStatus = status, RecordStatus = RecordStatus.Active, CreatedDate = created, CreatedBy = 1 };
		}

		private static SalesOpportunity NewOpportunity(Company company, long agency, string title, SalesOpportunityStatus status)
		{
			// Each opportunity gets a new Guid, consultant 7 and a projected value of 5000, so the
			// tests differ only in company, agency, title and status.
			return new SalesOpportunity { ID = Guid.NewGuid(), AgencyID = agency, CompanyID = company.ID, CompanyName = company.TradingName, Title = title, ConsultantID = 7, ConsultantName = "Kim", Status = status, ProjectedValue = 5000m, CreatedDate = DateTime.Now, CreatedBy = 1 };
		}

		[Fact]
		public void AnzSicCodes()
		{
			// There are four codes: a top-level category, two bottom-level codes and a middle code
			// ("011") that is neither a root nor a bottom level.
			ProspectHelper.InsertAnzSicCode(new AnzSicCode { Code = "A", Category = "Agriculture", Description = "Agriculture, Forestry and Fishing" });
			AnzSicCode dairy = ProspectHelper.InsertAnzSicCode(new AnzSicCode { Code = "0160", IsBottomLevel = true, Description = "Dairy Cattle Farming" });
			ProspectHelper.InsertAnzSicCode(new AnzSicCode { Code = "0141", IsBottomLevel = true, Description = "Beef Cattle Farming" });
			ProspectHelper.InsertAnzSicCode(new AnzSicCode { Code = "011", Description = "Nursery and Floriculture" });

			Assert.True(dairy.ID > 0);
			// The row given a Category is the only root.
			Assert.Equal(new[] { "A" }, ProspectHelper.GetRootLevelCodes().Select(c => c.Code));
			// With no terms, SearchCodes lists only bottom-level codes, ordered by description, so
			// Beef comes before Dairy.
			Assert.Equal(new[] { "Beef Cattle Farming", "Dairy Cattle Farming" }, ProspectHelper.SearchCodes().Select(c => c.Description));
			// Every term must match: Dairy and Farming together leave only 0160. The lower-case
			// "dairy" finds nothing, so this match is case-sensitive.
			Assert.Equal(new[] { "0160" }, ProspectHelper.SearchCodes("Dairy", "Farming").Select(c => c.Code));
			Assert.Empty(ProspectHelper.SearchCodes("dairy"));
			Assert.Equal("0160", ProspectHelper.GetAnzSicCode(dairy.ID).Code);
			Assert.Equal(dairy.ID, ProspectHelper.GetAnzSicCode("0160").ID);
			Assert.Equal("A", ProspectHelper.GetAnzSicCategory("Agriculture").Code);
			Assert.Null(ProspectHelper.GetAnzSicCode("9999"));
		}

		[Fact]
		public void SearchCompaniesWithPaging()
		{
			DateTime day = new DateTime(2024, 1, 1);
			// Worked example: agency 1 gets five companies created a day apart. i % 2 gives the
			// managers 0, 1, 0, 1, 0, and i < 3 makes companies 0 to 2 prospects and 3 and 4
			// customers. A sixth company belongs to agency 2 and matches "acme" only by its
			// registered name.
			for (int i = 0; i < 5; i++)
				ProspectHelper.InsertCompany(NewCompany("Acme Fitness " + i, 1, i % 2, i < 3 ? ProspectStatus.Prospect : ProspectStatus.Customer, day.AddDays(i)));
			Company other = NewCompany("Other Agency Gym", 2, 0, ProspectStatus.Prospect, day);
			other.RegisteredName = "Acme Holdings";
			ProspectHelper.InsertCompany(other);

			// The result, 3 then 2, fits a descending order of 4 to 0 in which the first argument
			// skips one row and the second takes two; the total still counts all five.
			ListResponse<Company> page = ProspectHelper.SearchCompanies(1, 2, 1, null, ProspectStatus.Unknown);
			Assert.Equal(5, page.TotalRecords);
			Assert.Equal(new[] { "Acme Fitness 3", "Acme Fitness 2" }, page.Items.Select(c => c.TradingName));
			// The Prospect filter gives companies 0 to 2, and manager 1 gives companies 1 and 3.
			Assert.Equal(3, ProspectHelper.SearchCompanies(0, 10, 1, null, ProspectStatus.Prospect).TotalRecords);
			Assert.Equal(2, ProspectHelper.SearchCompanies(0, 10, 1, 1, ProspectStatus.Unknown).TotalRecords);
			// A null agency searches every agency. Each term must match, ignoring case, so
			// "FITNESS" and "4" leave one company.
			Assert.Equal(new[] { "Acme Fitness 4" }, ProspectHelper.SearchCompanies(0, 10, null, null, ProspectStatus.Unknown, "FITNESS", "4").Items.Select(c => c.TradingName));
			Assert.Equal(new[] { "Other Agency Gym" }, ProspectHelper.SearchCompanies(0, 10, 2, null, ProspectStatus.Unknown, "holdings").Items.Select(c => c.TradingName));
			// Six results: five by trading name and one by registered name.
			Assert.Equal(6, ProspectHelper.SearchCompanies(0, 10, null, null, ProspectStatus.Unknown, "acme").TotalRecords);
		}

		[Fact]
		public void SearchPeopleByPrimaryContact()
		{
			Company a = NewCompany("Alpha", 1, null, ProspectStatus.Prospect, DateTime.Now);
			a.PrimaryContact = new CompanyContact { FirstName = "Jane", LastName = "Citizen", ContactType = ContactType.DecisionMaker };
			Company b = NewCompany("Beta", 1, null, ProspectStatus.Prospect, DateTime.Now);
			b.PrimaryContact = new CompanyContact { FirstName = "John", LastName = "Smith", ContactType = ContactType.Worker };
			Company c = NewCompany("Gamma", 1, null, ProspectStatus.Prospect, DateTime.Now);
			c.Contacts = new List<CompanyContact> { new CompanyContact { FirstName = "Not", LastName = "Primary", ContactType = ContactType.DecisionMaker } };
			foreach (Company company in new[] { a, b, c }) ProspectHelper.InsertCompany(company);

			// Only the primary contact's type counts: Gamma's decision maker is not its primary
			// contact, so only Alpha matches.
			Assert.Equal(new[] { "Alpha" }, ProspectHelper.SearchPeople(0, 10, 1, null, ContactType.DecisionMaker).Items.Select(x => x.TradingName));
			Assert.Equal(new[] { "Beta" }, ProspectHelper.SearchPeople(0, 10, null, null, ContactType.Unknown, "smith").Items.Select(x => x.TradingName));
			// With no type filter, all three companies count, including Gamma, which has no
			// primary contact.
			Assert.Equal(3, ProspectHelper.SearchPeople(0, 10, null, null, ContactType.Unknown).TotalRecords);
			Assert.Empty(ProspectHelper.SearchPeople(0, 10, 2, null, ContactType.Unknown).Items);
		}

		[Fact]
		public void GetInsertAndUpdateCompanyAndLog()
		{
			// A fixed creation time lets the round trip be compared exactly.
			Company company = ProspectHelper.InsertCompany(NewCompany("Delta", 1, null, ProspectStatus.NoContact, new DateTime(2024, 2, 3, 10, 0, 0)));
			Assert.True(company.ID > 0);
			ProspectHelper.InsertOpportunity(NewOpportunity(company, 1, "Website", SalesOpportunityStatus.Open));

			Company loaded = ProspectHelper.GetCompany(company.ID);
			Assert.Equal("Delta", loaded.TradingName);
			Assert.Equal(new DateTime(2024, 2, 3, 10, 0, 0), loaded.CreatedDate);
			Assert.Null(ProspectHelper.GetCompany(999));

			loaded.TradingName = "Delta Pty Ltd";
			loaded.TotalSales = 1234.56m;
			loaded.ProspectStatus = ProspectStatus.Customer;
			Company updated = ProspectHelper.UpdateCompany(loaded);
			Assert.Equal("Delta Pty Ltd", updated.TradingName);
			// Updating an ID that is not stored returns null.
			Assert.Null(ProspectHelper.UpdateCompany(new Company { ID = 999 }));

			loaded = ProspectHelper.GetCompany(company.ID);
			Assert.Equal(1234.56m, loaded.TotalSales);
			// ProspectStatus is left out of the copy; its column is copied as ProspectStatusID.
			Assert.Equal(ProspectStatus.Customer, loaded.ProspectStatus);
			// The opportunity inserted earlier comes back with the company.
			Assert.Single(loaded.SalesOpportunities);

			loaded.InsertLogItem("Called", "kim");
			loaded.InsertLogItem("Emailed", "kim");
			Company logged = ProspectHelper.GetCompany(company.ID);
			// Both log entries were written by InsertLogItem without a separate save, and they
			// come back newest first.
			Assert.Equal(new[] { "Emailed", "Called" }, logged.CompanyData.Logs.Select(l => l.Action));
			Assert.Single(logged.SalesOpportunities);
			Assert.Equal("Website", logged.GetOpportunity(logged.SalesOpportunities[0].ID).Title);
		}

		[Fact]
		public void CompanyDetailsStoredAsXml()
		{
			Company company = NewCompany("Echo", 1, null, ProspectStatus.Prospect, DateTime.Now);
			// A new company already has a primary contact, and a primary location that takes the
			// company's postal code.
			Assert.NotNull(company.PrimaryContact);
			Assert.Equal("3000", company.PrimaryLocation.PostalCode);

			CompanyContact second = new CompanyContact { FirstName = "Sam", LastName = "Lee" };
			company.Contacts = new List<CompanyContact> { second };
			// Replacing Contacts with a list that has no primary contact clears PrimaryContact.
			Assert.Null(company.PrimaryContact);
			company.PrimaryContact = new CompanyContact { FirstName = "Ann", LastName = "Ng", EmailAddress = "ann@example.org" };
			// The second assignment replaces the first, so there is still one primary contact; on
			// reload it comes before the other contact.
			company.PrimaryContact = new CompanyContact { FirstName = "Ann", LastName = "Ng", EmailAddress = "ann@echo.example", WebsiteUrl = "<www.echo.example>" };
			company.PrimaryLocation = new CompanyLocation { StreetNumber = "1", StreetName = "Main", StreetType = "Street", Suburb = "Carlton", PostalCode = "3053", CountryCode = "AU" };
			company.SetPhoneNumber(new PhoneNumber { CountryCode = "61", AreaCode = "03", Number = "96541234" });
			company.SetFaxNumber(new PhoneNumber { CountryCode = "61", AreaCode = "03", Number = "96540000" });
			// The details are read, a message is added, and the whole object is assigned back
			// before InsertCompany.
			CompanyData data = company.CompanyData;
			data.Messages.Add(new CompanyMessage("kim", "Hello", "First contact", null));
			company.CompanyData = data;
			ProspectHelper.InsertCompany(company);

			Company loaded = ProspectHelper.GetCompany(company.ID);
			Assert.Equal(new[] { "Ann Ng", "Sam Lee" }, loaded.Contacts.Select(c => c.FirstLastName));
			Assert.Equal("ann@echo.example", loaded.PrimaryContact.EmailAddress);
			// ToString joins the fields with line-break tags and HTML-encodes the values, so the
			// website's angle brackets come out as entities.
			Assert.EndsWith("Email: ann@echo.example<br />Website: &lt;www.echo.example&gt;", loaded.PrimaryContact.ToString());
			Assert.Equal(second.Id, loaded.GetContact(second.Id).Id);
			Assert.Null(loaded.GetContact(Guid.NewGuid()));
			Assert.Equal("Carlton", loaded.PrimaryLocation.Suburb);
			Assert.Equal("Carlton", loaded.GetLocation(loaded.Locations[0].Id).Suburb);
			Assert.Equal("+61 03 96541234", loaded.DisplayPhoneNumber);
			// Worked example: 61, 03 and 96540000 give +61.396540000; the registration format
			// drops the area code's leading zero and puts a dot after the country code.
			Assert.Equal("+61.396540000", loaded.GetFaxNumber().FormatForDomainRegistration);
			Assert.Equal("First contact", loaded.CompanyData.Messages.Single().Message);

			// Setting null clears the phone number: GetPhoneNumber returns null and the display
			// text is empty.
			loaded.SetPhoneNumber(null);
			Assert.Null(loaded.GetPhoneNumber());
			Assert.Equal("", loaded.DisplayPhoneNumber);
			loaded.FaxXml = "<not xml";
			// Fax XML that cannot be parsed makes GetFaxNumber return null, not throw.
			Assert.Null(loaded.GetFaxNumber());
		}

		[Fact]
		public void SalesOpportunities()
		{
			Company acme = ProspectHelper.InsertCompany(NewCompany("Acme", 1, null, ProspectStatus.Prospect, DateTime.Now));
			Company zeta = ProspectHelper.InsertCompany(NewCompany("Zeta", 2, null, ProspectStatus.Prospect, DateTime.Now));
			SalesOpportunity site = NewOpportunity(acme, 1, "New website", SalesOpportunityStatus.Open);
			// Logs given at insert are stored with the opportunity and survive the later update.
			site.Logs = new List<CompanyLogItem> { new CompanyLogItem { Action = "Created", UserName = "kim", Timestamp = DateTime.Now } };
			ProspectHelper.InsertOpportunity(site);
			ProspectHelper.InsertOpportunity(NewOpportunity(acme, 1, "Hosting", SalesOpportunityStatus.Lost));
			SalesOpportunity other = ProspectHelper.InsertOpportunity(NewOpportunity(zeta, 2, "Website refresh", SalesOpportunityStatus.Open));

			Assert.Equal(2, ProspectHelper.SearchOpportunities(0, 10, 1, null, SalesOpportunityStatus.Unknown).TotalRecords);
			Assert.Equal(new[] { "Hosting" }, ProspectHelper.SearchOpportunities(0, 10, 1, null, SalesOpportunityStatus.Lost).Items.Select(o => o.Title));
			// A null agency with consultant 7 and "website" finds "New website" and "Website
			// refresh"; the term "acme" matches the company name and finds both of Acme's
			// opportunities.
			Assert.Equal(2, ProspectHelper.SearchOpportunities(0, 10, null, 7, SalesOpportunityStatus.Unknown, "website").TotalRecords);
			Assert.Equal(2, ProspectHelper.SearchOpportunities(0, 10, null, null, SalesOpportunityStatus.Unknown, "acme").TotalRecords);

			SalesOpportunity loaded = ProspectHelper.GetOpportunity(site.ID, 1);
			Assert.Equal("Acme", loaded.CompanyName);
			Assert.Equal("Created", loaded.Logs.Single().Action);
			// The second argument limits the result to one agency, so agency 2 cannot see Acme's
			// opportunity; null allows any agency.
			Assert.Null(ProspectHelper.GetOpportunity(site.ID, 2));
			Assert.NotNull(ProspectHelper.GetOpportunity(site.ID, null));

			loaded.Title = "New website and shop";
			loaded.Stage = SalesOpportunityStage.Proposal;
			loaded.ActualValue = 4200m;
			ProspectHelper.UpdateOpportunity(loaded);
			SalesOpportunity updated = ProspectHelper.GetOpportunity(site.ID, null);
			Assert.Equal("New website and shop", updated.Title);
			Assert.Equal("Proposal", updated.StageText);
			Assert.Equal(4200m, updated.ActualValue);
			Assert.Equal("Created", updated.Logs.Single().Action);
			// Updating an opportunity that was never inserted throws an exception of exactly the
			// base type, since Assert.Throws does not accept subclasses.
			Assert.Throws<Exception>(() => ProspectHelper.UpdateOpportunity(NewOpportunity(acme, 1, "Missing", SalesOpportunityStatus.Open)));

			// A delete with the wrong agency returns false and keeps the row; the right agency
			// deletes it.
			Assert.False(ProspectHelper.DeleteOpportunity(other.ID, 1));
			Assert.True(ProspectHelper.DeleteOpportunity(other.ID, 2));
			Assert.Null(ProspectHelper.GetOpportunity(other.ID, null));
			Assert.Equal(2, ProspectHelper.GetCompany(acme.ID).SalesOpportunities.Count);
		}

		[Fact]
		public void EnumTextsPickListsAndMoney()
		{
			// A value outside the enum gives "Unassigned".
			Assert.Equal("Unassigned", ProspectHelper.GetSalesOpportunityStatusText((SalesOpportunityStatus)999));
			Assert.Equal(new[] { "Unassigned", "Active", "Inactive", "Deleted", "Incomplete" }, ProspectHelper.GetRecordStatusList().Select(i => i.Text));

			Company company = new Company { MonthlyRecurring = 100m, QuarterlyRecurring = 250m, YearlyRecurring = 500m };
			// Worked example: 100 × 12 + 250 × 4 + 500 = 2700; amounts left unset count as zero.
			Assert.Equal(2700m, company.TotalYearlyRecurring);
			Assert.Equal(0m, new Company().TotalYearlyRecurring);
		}
	}
}
