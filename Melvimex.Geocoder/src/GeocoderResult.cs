using System;

namespace Melvimex.Geocoder
{
  /// <summary>
  /// The coordinates found for an address, with the address as it was asked for; on a failure
  /// only ErrorMessage is set.
  /// </summary>
  [Serializable]
  public class GeocoderResult
  {
    public string Street { get; set; }
    public string City { get; set; }
    public string StateCode { get; set; }
    public string ZipCode { get; set; }
    public decimal Latitude { get; set; }
    public decimal Longitude { get; set; }
    public string ErrorMessage { get; set; }
  }
}
