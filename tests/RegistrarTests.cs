/*
 * Tests the domain registrar client and its one-call helper against a local HTTPS registrar
 * server, which the constructor starts from a certificate file and a registry file. xUnit makes
 * the class anew for each test and calls Dispose after it, so each test has its own server. The
 * registry already holds an owner account with user ID 1001, which the tests use for every contact
 * role. Registrations and new users made during a test show up in later availability and verify
 * calls within the same test.
 */
using System;
using System.IO;
using Melvimex.PlanetDomainAPI;
using Xunit;

namespace Melvimex.Tests
{
	using PlanetDomainAPI = Melvimex.PlanetDomainAPI.PlanetDomainAPI;

	/// <summary>
	/// The client posts to the registrar's fixed HTTPS addresses; the hosts-file line points them
	/// at the stand-in on 127.0.0.1:443, whose certificate stubs/Registrar/make-certificate signs
	/// with a certificate authority that Mono is made to trust (tests/run runs it).
	/// </summary>
	public class RegistrarTests : IDisposable
	{
		private readonly Registrar.Server server;

		public RegistrarTests()
		{
			string here = AppDomain.CurrentDomain.BaseDirectory;
			// The certificate path climbs four folders from the test output to the stubs folder;
			// the registry file sits beside the test assembly.
			server = new Registrar.Server(443, Path.Combine(here, "..", "..", "..", "..", "stubs", "Registrar", "certs", "registrar.pfx"), Path.Combine(here, "registry.txt"));
		}

		public void Dispose()
		{
			server.Dispose();
		}

		private static RegisterUserResponse AddUser(PlanetDomainAPI api, string userName)
		{
			// Only the user name varies, so a second call with the same name runs into the
			// duplicate-name check.
			return api.RegisterUser("Citizen", "Jane", "1 Main Street", "Carlton", "3053", "VIC", "AU", "+61.396541234", "jane@example.org", userName, "Pa55word", "", "Jane Pty Ltd", "123456789", "", PlanetDomainUserType.Company, "AUD", "Pet?", "Rex");
		}

		[Fact]
		public void CheckAFreeAndATakenDomain()
		{
			PlanetDomainAPI api = new PlanetDomainAPI();
			DomainAvailabilityCheckResponse free = api.IsDomainAvailable("melvimex-free.com");
			Assert.True(free.Success);
			Assert.Equal("domain.lookup", free.Operation);
			Assert.Equal("melvimex-free.com", free.DomainName);
			Assert.True(free.Available);
			// The three-argument constructor takes reseller credentials; the name that is already
			// registered is reported as unavailable.
			Assert.False(new PlanetDomainAPI("reseller", "secret", "42").IsDomainAvailable("example.com").Available);
		}

		[Fact]
		public void VerifyAndCreateCustomers()
		{
			PlanetDomainAPI api = new PlanetDomainAPI();
			UserVerifyResponse right = api.VerifyUser("existing.owner", "Secret123");
			Assert.True(right.Success);
			Assert.Equal("1001", right.UserID);
			Assert.Equal("existing.owner", right.UserName);

			UserVerifyResponse wrong = api.VerifyUser("existing.owner", "guess");
			Assert.False(wrong.Success);
			Assert.Null(wrong.UserID);
			// A wrong password gives Success false, no user ID, and code 301 as the first error.
			Assert.Equal(301, wrong.Errors[0].Code);

			RegisterUserResponse added = AddUser(api, "jane.citizen");
			Assert.True(added.Success);
			Assert.NotNull(added.UserID);
			// A newly added user can verify at once and gets back the same ID.
			Assert.Equal(added.UserID, api.VerifyUser("jane.citizen", "Pa55word").UserID);
			RegisterUserResponse again = AddUser(api, "jane.citizen");
			Assert.False(again.Success);
			Assert.Contains("already taken", again.Errors[0].Description);
		}

		[Fact]
		public void RegisterGenericUsAndAuDomains()
		{
			PlanetDomainAPI api = new PlanetDomainAPI();
			DomainRegisterResponse generic = api.RegisterDomain("melvimex-new.com", "1001", "1001", "1001", "1001", 2, "ns1.hosting.example", "192.0.2.1", "ns2.hosting.example", "192.0.2.2");
			Assert.True(generic.Success);
			Assert.Equal("OK", generic.Status);
			// After registration, the availability check reports the name as taken.
			Assert.False(api.IsDomainAvailable("melvimex-new.com").Available);

			DomainRegisterResponse us = api.RegisterUSDomain("melvimex-new.us", "1001", "1001", "1001", "1001", 1, "ns1.hosting.example", "192.0.2.1", "ns2.hosting.example", "192.0.2.2", PlanetDomainUsIntendedUse.P1, PlanetDomainUsNexusCategory.C11);
			Assert.True(us.Success);
			Assert.False(api.IsDomainAvailable("melvimex-new.us").Available);

			DomainRegisterResponse au = api.RegisterAUDomain("melvimex-new.com.au", "1001", "1001", "1001", "1001", 2, "ns1.hosting.example", "192.0.2.1", "ns2.hosting.example", "192.0.2.2", PlanetDomainAuOrgType.COMPANY, "Melvimex Pty Ltd", "123456789", "VIC", "1 Main Street", "", "", "", "");
			Assert.True(au.Success);
			Assert.False(api.IsDomainAvailable("melvimex-new.com.au").Available);

			DomainRegisterResponse taken = api.RegisterDomain("melvimex-new.com", "1001", "1001", "1001", "1001", 2, "ns1.hosting.example", "192.0.2.1", "ns2.hosting.example", "192.0.2.2");
			Assert.False(taken.Success);
			// A second registration of the same name fails with code 402; an unknown owner ID
			// fails with 403, and its Status begins with the error text checked below.
			Assert.Equal(402, taken.Errors[0].Code);
			DomainRegisterResponse unknownOwner = api.RegisterDomain("melvimex-other.com", "9999", "1001", "1001", "1001", 2, "ns1.hosting.example", "192.0.2.1", "ns2.hosting.example", "192.0.2.2");
			Assert.False(unknownOwner.Success);
			Assert.Equal(403, unknownOwner.Errors[0].Code);
			Assert.StartsWith("ERROR - Unknown owner", unknownOwner.Status);
		}

		[Fact]
		public void OneCallRegistrationThroughTheHelper()
		{
			// The helper supplies the tech, admin and billing contacts from these defaults, so
			// each one-call method takes only the owner's details.
			PlanetDomainHelper helper = new PlanetDomainHelper { DefaultTechID = "1001", DefaultAdminID = "1001", DefaultBillingID = "1001" };
			// The owner's user name and password match the existing account, so the registration
			// succeeds for that owner.
			DomainRegisterResponse existing = helper.RegisterGTLDDomain("helper-existing.com", 1, "Owner", "Existing", "1 Main St", "Carlton", "3053", "VIC", "AU", "+61.3", "e@example.org", "existing.owner", "Secret123", "", "", "", "", PlanetDomainUserType.Individual, "AUD", "Q", "A");
			Assert.True(existing.Success);

			// The user name is new, so the helper creates the account before registering; that
			// account can verify afterwards.
			DomainRegisterResponse created = helper.RegisterUSDomain("helper-new.us", 1, PlanetDomainUsIntendedUse.P3, PlanetDomainUsNexusCategory.C21, "Lee", "Sam", "1 Main St", "Carlton", "3053", "VIC", "AU", "+61.3", "sam@example.org", "sam.lee", "Pa55", "", "", "", "", PlanetDomainUserType.Individual, "AUD", "Q", "A");
			Assert.True(created.Success);
			Assert.NotNull(new PlanetDomainAPI().VerifyUser("sam.lee", "Pa55").UserID);
			Assert.False(helper.IsDomainAvailable("helper-new.us").Available);

			// The wrong password fails verification; the helper then tries to add the user, which
			// fails because the name is taken. The response reports the user.add operation, and
			// the domain stays available.
			DomainRegisterResponse noOwner = helper.RegisterAUDomain("helper-new.com.au", 1, PlanetDomainAuOrgType.COMPANY, "Owner Pty Ltd", "123456789", "Owner", "Existing", "1 Main St", "Carlton", "3053", "VIC", "AU", "+61.3", "e@example.org", "existing.owner", "wrong password", "", "", "", "", PlanetDomainUserType.Individual, "AUD", "Q", "A");
			Assert.False(noOwner.Success);
			Assert.Equal("user.add", noOwner.Operation);
			Assert.True(helper.IsDomainAvailable("helper-new.com.au").Available);
		}
	}
}
