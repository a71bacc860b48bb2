/*
 * Turns a street address into latitude and longitude by sending it as one query to a remote
 * geocode endpoint and deserializing the XML reply into GeoCoordinates. The coordinate strings in
 * its Result are parsed into decimals. Any exception is logged and returned as a result carrying
 * only the message.
 */
using System;
using System.Globalization;
using System.Net;
using System.Xml.Serialization;
using Melvimex.ExtensionMethods;
using NLog;

namespace Melvimex.Geocoder
{
  [Serializable]
  public static class GeocoderHelper
  {
    private static Logger log = LogManager.GetCurrentClassLogger();
    private const string apiKey = "YOUR_YAHOO_APP_ID";
    public static GeocoderResult GeocodeStreetAddress(string street, string city, string state, string zip)
    {
      return GeocodeStreetAddress(street, city, state, zip, apiKey);
    }

    public static GeocoderResult GeocodeStreetAddress(string street, string city, string state, string zip, string appID)
    {
      try
      {
        // A null part formats as empty, leaving an extra space rather than failing.
        var addressString = string.Format("{0} {1} {2} {3}", street, city, state, zip);
        var url = string.Format(@"http://where.yahooapis.com/geocode?q={0}&appid={1}", addressString.UrlEncode(), appID);
        var webRequest = (HttpWebRequest)WebRequest.Create(url);
        using (var queryResponse = webRequest.GetResponse())
        {
          var xmlSerializer = new XmlSerializer(typeof(GeoCoordinates));
          // A missing Result element leaves result null, so the property reads below throw into
          // the catch.
          var geoCoordinates = xmlSerializer.Deserialize(queryResponse.GetResponseStream()) as GeoCoordinates;
          // Invariant culture reads "40.7" with a dot decimal under any locale.
          return new GeocoderResult()
          {
            City = city,
            Latitude = Decimal.Parse(geoCoordinates.result.Latitude, CultureInfo.InvariantCulture),
            Longitude = Decimal.Parse(geoCoordinates.result.Longitude, CultureInfo.InvariantCulture),
            Street = street,
            ZipCode = zip,
            StateCode = state
          };
        }
      }
      catch (Exception e)
      {
        log.Error("Error geocoding address: " + e);
        // Callers detect failure by ErrorMessage being set.
        return new GeocoderResult()
        {
          ErrorMessage = e.Message
        };
      }
    }
  }

  [Serializable]
  [XmlRoot(ElementName = "ResultSet", Namespace = "")]
  public class GeoCoordinates
  {
    [XmlElement(ElementName = "Result")]
    public Result result { get; set; }
  }

  public class Result
  {
    /// <summary>
    /// Kept as strings, so a malformed number fails in GeocodeStreetAddress's catch.
    /// </summary>
    [XmlElement(ElementName = "longitude")]
    public string Longitude { get; set; }
    [XmlElement(ElementName = "latitude")]
    public string Latitude { get; set; }
  }
}
