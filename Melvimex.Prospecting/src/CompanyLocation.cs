namespace Melvimex.Prospecting
{
	using System;

	/// <summary>
	/// Company Location
	/// </summary>
	[Serializable]
	public class CompanyLocation
	{
		/// <summary>
		/// Location ID
		/// </summary>
		private Guid id;

		/// <summary>
		/// Is this the main or head office location?
		/// </summary>
		private bool isPrimary;

		/// <summary>
		/// The location descriptive title
		/// </summary>
		private string title;

		/// <summary>
		/// The location type
		/// </summary>
		private LocationType locationType;

		/// <summary>
		/// The address type
		/// </summary>
		private AddressType addressType;

		/// <summary>
		/// Is this a PO BOX address?
		/// </summary>
		private bool isPoBox;

		/// <summary>
		/// For PO Box type addresses, the PO Box number
		/// </summary>
		private string poBoxNumber;

		/// <summary>
		/// For PO Box type addresses, the PO Box location (GPO.?)
		/// </summary>
		private string poBoxLocation;

		/// <summary>
		/// Street number
		/// </summary>
		private string streetNumber;

		/// <summary>
		/// Unit number or letter (for apartments, townhouses etc.)
		/// </summary>
		private string unitNumber;

		/// <summary>
		/// Street name
		/// </summary>
		private string streetName;

		/// <summary>
		/// Street type
		/// </summary>
		private string streetType;

		/// <summary>
		/// Suburb
		/// </summary>
		private string suburb;

		/// <summary>
		/// Sub-district
		/// </summary>
		private string subDistrict;

		/// <summary>
		/// District, region or borough
		/// </summary>
		private string district;

		/// <summary>
		/// State or province
		/// </summary>
		private string stateProvince;

		/// <summary>
		/// Postal code
		/// </summary>
		private string postalCode;

		/// <summary>
		/// Country code (ALPHA-2 as in ISO 3166)
		/// </summary>
		private string countryCode;

		/// <summary>
		/// Country name
		/// </summary>
		private string countryName;

		/// <summary>
		/// Latitude
		/// </summary>
		public decimal Latitude { get; set; }

		/// <summary>
		/// Longitude
		/// </summary>
		public decimal Longitude { get; set; }

		/// <summary>
		/// Any additional notes about the location
		/// </summary>
		private string notes;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompanyLocation"/> class.
		/// </summary>
		public CompanyLocation()
		{
			// New locations get a fresh Guid; deserialization then overwrites it with the saved Id
			// through the setter.
			id = Guid.NewGuid();
		}

		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		/// <value>
		/// The ID.
		/// </value>
		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// Gets or sets the is primary location flag.
		/// </summary>
		/// <value>
		/// The is primary location flag.
		/// </value>
		public bool IsPrimary
		{
			// Nothing here keeps only one location primary; the owning list has to enforce a
			// single head office if that is wanted.
			get { return isPrimary; }
			set { isPrimary = value; }
		}

		/// <summary>
		/// Gets or sets the location type.
		/// </summary>
		/// <value>
		/// The location type.
		/// </value>
		public LocationType LocationType
		{
			get { return locationType; }
			set { locationType = value; }
		}

		/// <summary>
		/// Gets the location type text.
		/// </summary>
		/// <value>
		/// The location type text.
		/// </value>
		public string LocationTypeText
		{
			get { return ProspectHelper.GetLocationTypeText(this.locationType); }
		}

		/// <summary>
		/// Gets or sets the type of the address.
		/// </summary>
		/// <value>
		/// The type of the address.
		/// </value>
		public AddressType AddressType
		{
			get { return addressType; }
			set { addressType = value; }
		}

		/// <summary>
		/// Gets the address type text.
		/// </summary>
		/// <value>
		/// The address type text.
		/// </value>
		public string AddressTypeText
		{
			get { return ProspectHelper.GetAddressTypeText(this.addressType); }
		}

		/// <summary>
		/// Gets or sets whether this is a PO Box type address or not.
		/// </summary>
		/// <value>
		/// Whether this is a PO Box type address or not.
		/// </value>
		public bool IsPoBox
		{
			get { return isPoBox; }
			set { isPoBox = value; }
		}

		/// <summary>
		/// Gets or sets the po box number.
		/// </summary>
		/// <value>
		/// The po box number.
		/// </value>
		public string PoBoxNumber
		{
			get { return poBoxNumber; }
			set { poBoxNumber = value; }
		}

		/// <summary>
		/// Gets or sets the po box location.
		/// </summary>
		/// <value>
		/// The po box location.
		/// </value>
		public string PoBoxLocation
		{
			get { return poBoxLocation; }
			set { poBoxLocation = value; }
		}

		/// <summary>
		/// Gets or sets the street number.
		/// </summary>
		/// <value>
		/// The street number.
		/// </value>
		public string StreetNumber
		{
			get { return streetNumber; }
			set { streetNumber = value; }
		}

		/// <summary>
		/// Gets or sets the unit number and/or letter.
		/// </summary>
		/// <value>
		/// The unit number and/or letter.
		/// </value>
		public string UnitNumber
		{
			get { return unitNumber; }
			set { unitNumber = value; }
		}

		/// <summary>
		/// Gets or sets the street name.
		/// </summary>
		/// <value>
		/// The street name.
		/// </value>
		public string StreetName
		{
			get { return streetName; }
			set { streetName = value; }
		}

		/// <summary>
		/// Gets or sets the street type.
		/// </summary>
		/// <value>
		/// The street type.
		/// </value>
		public string StreetType
		{
			get { return streetType; }
			set { streetType = value; }
		}

		/// <summary>
		/// Gets or sets the suburb.
		/// </summary>
		/// <value>
		/// The suburb.
		/// </value>
		public string Suburb
		{
			get { return suburb; }
			set { suburb = value; }
		}

		/// <summary>
		/// Gets or sets the sub district.
		/// </summary>
		/// <value>
		/// The sub district.
		/// </value>
		public string SubDistrict
		{
			get { return subDistrict; }
			set { subDistrict = value; }
		}

		/// <summary>
		/// Gets or sets the district.
		/// </summary>
		/// <value>
		/// The district.
		/// </value>
		public string District
		{
			get { return district; }
			set { district = value; }
		}

		/// <summary>
		/// Gets or sets the state province.
		/// </summary>
		/// <value>
		/// The state province.
		/// </value>
		public string StateProvince
		{
			get { return stateProvince; }
			set { stateProvince = value; }
		}

		/// <summary>
		/// Gets or sets the postal code.
		/// </summary>
		/// <value>
		/// The postal code.
		/// </value>
		public string PostalCode
		{
			get { return postalCode; }
			set { postalCode = value; }
		}

		/// <summary>
		/// Gets or sets the country code.
		/// </summary>
		/// <value>
		/// The country code.
		/// </value>
		public string CountryCode
		{
			get { return countryCode; }
			set { countryCode = value; }
		}

		/// <summary>
		/// Gets or sets the name of the country.
		/// </summary>
		/// <value>
		/// The name of the country.
		/// </value>
		public string CountryName
		{
			get { return countryName; }
			set { countryName = value; }
		}

		/// <summary>
		/// Gets or sets the notes about this location.
		/// </summary>
		/// <value>
		/// The notes about this location.
		/// </value>
		public string Notes
		{
			get { return notes; }
			set { notes = value; }
		}

		/// <summary>
		/// Converts this instance to its string representation.
		/// </summary>
		public override string ToString()
		{
			// PO Box addresses use the box fields in place of street fields, and the box number
			// and location are joined with no separator. Output is HTML with "<br />" breaks, and
			// null fields format as empty, so missing parts leave blank lines or stray spaces.
			if (this.isPoBox)
				return string.Format("{0}{1}<br />{2}<br />{3}<br />{4} {5}", this.poBoxNumber, this.poBoxLocation, this.suburb, this.stateProvince, this.countryName, this.postalCode);
			else
				return string.Format("{0} {1} {2}<br />{3}<br />{4}<br />{5} {6}", this.StreetNumber, this.StreetName, this.StreetType, this.Suburb, this.StateProvince, this.CountryName, this.PostalCode);
		}

		/// <summary>
		/// Gets the Google maps address string.
		/// </summary>
		/// <value>
		/// The Google maps address string.
		/// </value>
		public string GoogleMapsAddress
		{
			// Unlike the other formats this ignores IsPoBox and always uses the street fields,
			// with no HTML, for a plain one-line query. A PO Box location gives only the suburb,
			// state, country and postcode with leading spaces.
			get { return string.Format("{0} {1} {2}, {3}, {4}. {5} {6}", this.StreetNumber, this.StreetName, this.StreetType, this.Suburb, this.StateProvince, this.CountryName, this.postalCode); }
		}

		/// <summary>
		/// Gets the simple address.
		/// </summary>
		/// <value>
		/// The simple address.
		/// </value>
		public string SimpleAddress
		{
			get
			{
				// SimpleAddress is a shorter variant of ToString with the country left out; it
				// still holds an HTML line break and follows the same PO Box switch.
				if (this.isPoBox)
					return string.Format("{0}{1}<br />{2}, {3} {4}", this.poBoxNumber, this.poBoxLocation, this.suburb, this.stateProvince, this.postalCode);
				else
					return string.Format("{0} {1} {2},<br />{3}, {4} {5}", this.StreetNumber, this.StreetName, this.StreetType, this.Suburb, this.StateProvince, this.postalCode);
			}
		}

		/// <summary>
		/// Gets the street address line comprising of the street number, street name and type.
		/// </summary>
		/// <value>
		/// The street address line comprising of the street number, street name and type.
		/// </value>
		public string StreetAddress
		{
			// The unit number is not included, and empty parts leave extra spaces, for example a
			// null street type gives a trailing space.
			get { return string.Format("{0} {1} {2}", this.StreetNumber, this.StreetName, this.StreetType); }
		}
	}
}
