/*
 * Tests the globalisation lookups and the generic LINQ helper against a new database built from a
 * SQL script and seeded with three countries (one of them disabled), three regions and three
 * street types. NewDatabase also points GlobalisationHelper's static connection string at the new
 * database. Because that string is shared, the tests lock the helper type while they seed and
 * query, so parallel tests cannot switch the database under each other. The last test locks only
 * for seeding, because after that it goes through LinqHelper's own connection string.
 */
using System;
using System.Configuration;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using Melvimex.ExtensionMethods;
using Melvimex.Globalisation;
using Xunit;

namespace Melvimex.Tests
{
	public class GlobalisationTests
	{
		/// <summary>
		/// A second mapping of the RegionInfo table with no update check, as LinqHelper's
		/// attach-as-modified update needs, and one column its updates leave out.
		/// </summary>
		[Table(Name = "dbo.RegionInfo")]
		[LinqUpdateIgnore("RegionCode")]
		public class RegionRow
		{
			[Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
			public int RegionID { get; set; }
			[Column(UpdateCheck = UpdateCheck.Never)]
			public string CountryCode { get; set; }
			[Column(UpdateCheck = UpdateCheck.Never)]
			public string RegionName { get; set; }
			/// <summary>
			/// The update test below sends CHANGED in this column and still reads back TAS, both
			/// from Update's return value and from a fresh select.
			/// </summary>
			[Column(UpdateCheck = UpdateCheck.Never)]
			public string RegionCode { get; set; }
		}

		private static string NewDatabase()
		{
			string connectionString = TestDatabase.Create("GlobalisationDB.sql");
			using (DatabaseDataContext dc = new DatabaseDataContext(connectionString))
			{
				// Countries are submitted first, because the regions added next name a country by
				// code and resolve to it through CountryInfo.
				dc.CountryInfos.InsertAllOnSubmit(new[]
				{
					new CountryInfo { CountryCode = "NZ", CountryName = "New Zealand", AddressFields = "Street,City", DiallingCode = 64 },
					new CountryInfo { CountryCode = "AU", CountryName = "Australia", AddressFields = "Street,Suburb,State", DiallingCode = 61 },
					new CountryInfo { CountryCode = "XX", CountryName = "Atlantis", AddressFields = "", IsDisabled = true },
				});
				dc.SubmitChanges();
				dc.RegionInfos.InsertAllOnSubmit(new[]
				{
					new RegionInfo { CountryCode = "AU", RegionName = "New South Wales", RegionCode = "NSW" },
					new RegionInfo { CountryCode = "AU", RegionName = "Victoria", RegionCode = "VIC" },
					new RegionInfo { CountryCode = "NZ", RegionName = "Otago" },
				});
				dc.StreetTypes.InsertAllOnSubmit(new[] { new StreetType { Type = "Street" }, new StreetType { Type = "Avenue" }, new StreetType { Type = "Lane" } });
				dc.SubmitChanges();
			}
			// This is set only after seeding, and it stays set after the method returns, which is
			// why callers hold the lock around the whole test.
			GlobalisationHelper.ConnectionString = connectionString;
			return connectionString;
		}

		[Fact]
		public void Countries()
		{
			lock (typeof(GlobalisationHelper))
			{
				NewDatabase();
				// The list comes back in name order and leaves out the disabled country.
				Assert.Equal(new[] { "Australia", "New Zealand" }, GlobalisationHelper.GetCountryList().Select(c => c.CountryName));
				Assert.Equal(64, GlobalisationHelper.GetCountryByCode("NZ").DiallingCode);
				// The lookup by code ignores case.
				Assert.Equal("New Zealand", GlobalisationHelper.GetCountryByCode("nz").CountryName);
				Assert.Null(GlobalisationHelper.GetCountryByCode("XX"));
				Assert.Null(GlobalisationHelper.GetCountryByCode("ZZ"));
			}
		}

		[Fact]
		public void RegionsDistrictsAndStreetTypes()
		{
			lock (typeof(GlobalisationHelper))
			{
				NewDatabase();
				// The second argument matches either the region name or the region code, ignoring
				// case, but only within the given country; a null country finds nothing.
				Assert.Equal("VIC", GlobalisationHelper.GetRegion("au", "victoria").RegionCode);
				Assert.Equal("New South Wales", GlobalisationHelper.GetRegion("AU", "nsw").RegionName);
				Assert.Equal("AU", GlobalisationHelper.GetRegion("AU", "NSW").CountryInfo.CountryCode);
				Assert.Null(GlobalisationHelper.GetRegion("NZ", "nsw"));
				Assert.Null(GlobalisationHelper.GetRegion(null, "nsw"));

				RegionInfo vic = GlobalisationHelper.GetRegion("AU", "VIC");
				DistrictInfo inserted = GlobalisationHelper.InsertDistrict(new DistrictInfo { RegionID = vic.RegionID, PostalCode = "3000" });
				Assert.True(inserted.DistrictID > 0);
				RegionInfo otago = GlobalisationHelper.GetRegion("NZ", "Otago");
				// Otago gets the same postal code, 3000, in New Zealand, so the search for AU and
				// 3000 must filter by country and return only Victoria's district.
				GlobalisationHelper.InsertDistrict(new DistrictInfo { RegionID = otago.RegionID, PostalCode = "3000" });

				var districts = GlobalisationHelper.GetDistrictsByPostCode("AU", "3000");
				Assert.Single(districts);
				Assert.Equal("Victoria", districts[0].RegionInfo.RegionName);
				Assert.Empty(GlobalisationHelper.GetDistrictsByPostCode("AU", "9999"));
				// Street types come back sorted by type, not in the order they were inserted.
				Assert.Equal(new[] { "Avenue", "Lane", "Street" }, GlobalisationHelper.GetStreetTypes().Select(s => s.Type));
			}
		}

		[Fact]
		public void UpdateCountryAndRegion()
		{
			lock (typeof(GlobalisationHelper))
			{
				NewDatabase();
				CountryInfo nz = GlobalisationHelper.GetCountryByCode("NZ");
				nz.CountryName = "Aotearoa New Zealand";
				nz.CurrencyCode = "NZD";
				Assert.Equal("NZD", GlobalisationHelper.UpdateCountry(nz).CurrencyCode);
				Assert.Equal("Aotearoa New Zealand", GlobalisationHelper.GetCountryByCode("NZ").CountryName);
				// Updating a country code that is not stored returns null; no row is inserted.
				Assert.Null(GlobalisationHelper.UpdateCountry(new CountryInfo { CountryCode = "ZZ", CountryName = "None", AddressFields = "" }));

				RegionInfo otago = GlobalisationHelper.GetRegion("NZ", "Otago");
				RegionInfo changed = new RegionInfo { RegionID = otago.RegionID, CountryCode = "NZ", RegionName = "Otago", RegionCode = "OTA" };
				GlobalisationHelper.UpdateRegion(changed);
				Assert.Equal("OTA", GlobalisationHelper.GetRegion("NZ", "ota").RegionCode);
				Assert.Null(GlobalisationHelper.UpdateRegion(new RegionInfo { RegionID = 999, RegionName = "x" }));
			}
		}

		[Fact]
		public void LinqHelperOnTheDataContext()
		{
			string connectionString;
			// Only seeding needs the lock, because LinqHelper is given its connection string
			// directly.
			lock (typeof(GlobalisationHelper)) connectionString = NewDatabase();
			LinqHelper<DatabaseDataContext> helper = new LinqHelper<DatabaseDataContext> { ConnectionString = connectionString };

			Assert.Equal("Australia", helper.Select<CountryInfo>("AU").CountryName);
			Assert.Null(helper.Select<CountryInfo>("ZZ"));
			Assert.Equal(3, helper.Select<StreetType>().Count);
			// Worked example: page index 1 with a size of 2 over three countries gives TotalPages
			// = ceil(3 / 2) = 2, and the page holds the one remaining row. So pages count from
			// zero, and unlike GetCountryList this count includes the disabled country.
			PagedList<CountryInfo> page = helper.Select<CountryInfo>(1, 2);
			Assert.Equal(3, page.TotalRecords);
			Assert.Equal(2, page.TotalPages);
			Assert.Single(page.Results);
			Assert.Equal("CountryCode", helper.GetPrimaryKeyName<CountryInfo>());
			Assert.Equal(typeof(int), helper.GetPrimaryKeyType<RegionInfo>());

			// Insert returns the entity with its database-generated RegionID filled in.
			RegionInfo tas = helper.Insert(new RegionInfo { CountryCode = "AU", RegionName = "Tasmania", RegionCode = "TAS" });
			Assert.True(tas.RegionID > 0);

			RegionRow updated = helper.Update(new RegionRow { RegionID = tas.RegionID, CountryCode = "AU", RegionName = "Tasmania (state)", RegionCode = "CHANGED" });
			Assert.Equal("TAS", updated.RegionCode);
			// An integer key is passed to Select in its string form.
			Assert.Equal("Tasmania (state)", helper.Select<RegionInfo>(tas.RegionID.ToString()).RegionName);
			Assert.Equal("TAS", helper.Select<RegionInfo>(tas.RegionID.ToString()).RegionCode);

			// Delete needs only the primary key set.
			helper.Delete(new RegionRow { RegionID = tas.RegionID });
			Assert.Null(helper.Select<RegionInfo>(tas.RegionID.ToString()));
			// After Tasmania is removed, the three seeded regions are left.
			Assert.Equal(3, helper.Select<RegionInfo>().Count);

			// With no connection string given, the data context's own default is used.
			ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(GlobalisationHelper).Assembly
				.GetType("Melvimex.Globalisation.Properties.Settings").GetProperty("Default").GetValue(null, null);
			// The generated settings class is reached through reflection; the value set here stays
			// on its shared Default instance for later reads in the process.
			settings["GlobalisationDBConnectionString"] = connectionString;
			Assert.Equal(3, new LinqHelper<DatabaseDataContext>().Select<StreetType>().Count);
		}
	}
}
