/*
 * Checks street-address geocoding against a local geocoder server that each test starts from a
 * places file beside the test assembly and disposes at the end of its using block. The second test
 * calls once more after disposal, so a lookup with nothing listening must come back as an error
 * result, not an exception.
 */
using System;
using System.IO;
using Melvimex.Geocoder;
using Xunit;

namespace Melvimex.Tests
{
	/// <summary>
	/// GeocoderHelper asks its fixed service address; the hosts-file line that tests/run writes
	/// points that name at 127.0.0.1, where the stand-in under stubs/ answers on port 80.
	/// </summary>
	public class GeocoderTests
	{
		private static GeocoderService.Server StartService()
		{
			return new GeocoderService.Server(80, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.txt"));
		}

		[Fact]
		public void GeocodeAnAddress()
		{
			using (StartService())
			{
				GeocoderResult perth = GeocoderHelper.GeocodeStreetAddress("100 St Georges Terrace", "Perth", "WA", "6000");
				Assert.Null(perth.ErrorMessage);
				Assert.Equal(-31.954993m, perth.Latitude);
				Assert.Equal(115.857829m, perth.Longitude);
				Assert.Equal("100 St Georges Terrace", perth.Street);
				Assert.Equal("Perth", perth.City);
				Assert.Equal("WA", perth.StateCode);
				Assert.Equal("6000", perth.ZipCode);
			}
		}

		[Fact]
		public void UnknownAddressAndUnreachableServiceGiveAnError()
		{
			using (StartService())
			{
				GeocoderResult unknown = GeocoderHelper.GeocodeStreetAddress("1 Nowhere Road", "Atlantis", "XX", "0000");
				Assert.NotNull(unknown.ErrorMessage);
				// An unknown address leaves the numbers at zero and the text fields null, so
				// callers must check ErrorMessage before they trust the coordinates.
				Assert.Equal(0m, unknown.Latitude);
				Assert.Null(unknown.City);
			}

			// The server was disposed when the using block ended, so this call reaches nothing;
			// the result still carries an error message and no address fields.
			GeocoderResult unreachable = GeocoderHelper.GeocodeStreetAddress("1 Macquarie Street", "Sydney", "NSW", "2000");
			Assert.NotNull(unreachable.ErrorMessage);
			Assert.Null(unreachable.Street);
		}
	}
}
