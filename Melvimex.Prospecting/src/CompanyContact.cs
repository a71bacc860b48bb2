namespace Melvimex.Prospecting
{
	using System;
	using System.Net;

	/// <summary>
	/// Contact information
	/// </summary>
	[Serializable]
	public class CompanyContact
	{
		/// <summary>
		/// Contact ID
		/// </summary>
		private Guid id;

		/// <summary>
		/// Whether this is the primary contact or not
		/// </summary>
		private bool isPrimary;

		/// <summary>
		/// The type of contact
		/// </summary>
		private ContactType contactType;

		/// <summary>
		/// Contact first name
		/// </summary>
		private string firstName;

		/// <summary>
		/// Contact last name
		/// </summary>
		private string lastName;

		/// <summary>
		/// Contact department
		/// </summary>
		private string department;

		/// <summary>
		/// Contact job title
		/// </summary>
		private string jobTitle;

		/// <summary>
		/// Freecall number
		/// </summary>
		private string freecallNumber;

		/// <summary>
		/// Website URL
		/// </summary>
		private string websiteUrl;

		/// <summary>
		/// Gets or sets the phone number.
		/// </summary>
		/// <value>
		/// The phone number.
		/// </value>
		public PhoneNumber PhoneNumber { get; set; }

		/// <summary>
		/// Gets or sets the fax number.
		/// </summary>
		/// <value>
		/// The fax number.
		/// </value>
		public PhoneNumber FaxNumber { get; set; }

		/// <summary>
		/// Gets or sets the mobile number.
		/// </summary>
		/// <value>
		/// The mobile number.
		/// </value>
		public PhoneNumber MobileNumber { get; set; }

		/// <summary>
		/// Email address
		/// </summary>
		private string emailAddress;
		/// <summary>
		/// Notes
		/// </summary>
		private string notes;

		/// <summary>
		/// Creates a new instance of the <see cref="CompanyContact"/> class.
		/// </summary>
		public CompanyContact()
		{
			// Every new contact gets a fresh Guid, but serialization runs the setter afterwards,
			// so a stored contact keeps its saved Id.
			id = Guid.NewGuid();
		}

		/// <summary>
		/// Gets or sets the contact ID.
		/// </summary>
		/// <value>
		/// The contact ID.
		/// </value>
		public Guid Id
		{
			// Id is settable so a deserialized or copied contact can keep the identity it was
			// stored with; reassigning it breaks any reference held by that Guid.
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Gets or sets whether this is the primary contact or not.
		/// </summary>
		/// <value>
		/// Whether this is the primary contact or not.
		/// </value>
		public bool IsPrimary
		{
			// Nothing here stops more than one contact in a list from being flagged primary;
			// whatever holds the list has to keep that rule.
			get { return isPrimary; }
			set { isPrimary = value; }
		}

		/// <summary>
		/// Gets or sets the contact type.
		/// </summary>
		/// <value>
		/// The contact type.
		/// </value>
		public ContactType ContactType
		{
			get { return contactType; }
			set { contactType = value; }
		}

		/// <summary>
		/// Gets the contact's type text value.
		/// </summary>
		/// <value>
		/// The contact's type text value.
		/// </value>
		public string ContactTypeText
		{
			get { return ProspectHelper.GetContactTypeText(contactType); }
		}

		/// <summary>
		/// Gets or sets the first name.
		/// </summary>
		/// <value>
		/// The first name.
		/// </value>
		public string FirstName
		{
			get { return firstName; }
			set { firstName = value; }
		}

		/// <summary>
		/// Gets or sets the last name.
		/// </summary>
		/// <value>
		/// The last name.
		/// </value>
		public string LastName
		{
			get { return lastName; }
			set { lastName = value; }
		}

		/// <summary>
		/// Gets the first name then last name.
		/// </summary>
		/// <value>
		/// The first name then last name.
		/// </value>
		public string FirstLastName
		{
			get
			{
				// The last name decides the format: with a last name the result is "First Last",
				// even if the first name is null, which gives "Smith" with a leading space. With
				// only a first name it returns that first name, and with neither it returns null,
				// not an empty string.
				if (!string.IsNullOrEmpty(this.lastName)) return string.Format("{0} {1}", this.firstName, this.lastName);
				else if (!string.IsNullOrEmpty(this.firstName)) return this.firstName;
				else return null;
			}
		}

		/// <summary>
		/// Gets the last name then first name.
		/// </summary>
		/// <value>
		/// The last name then first name.
		/// </value>
		public string LastFirstName
		{
			get
			{
				// Same rule as FirstLastName: a last name of "Smith" with no first name gives
				// "Smith, " with a trailing comma and space, and the result is null when both
				// names are empty.
				if (!string.IsNullOrEmpty(this.lastName)) return string.Format("{0}, {1}", this.lastName, this.firstName);
				else if (!string.IsNullOrEmpty(this.firstName)) return this.firstName;
				else return null;
			}
		}

		/// <summary>
		/// Gets or sets the department.
		/// </summary>
		/// <value>
		/// The department.
		/// </value>
		public string Department
		{
			get { return department; }
			set { department = value; }
		}

		/// <summary>
		/// Gets or sets the job title.
		/// </summary>
		/// <value>
		/// The job title.
		/// </value>
		public string JobTitle
		{
			get { return jobTitle; }
			set { jobTitle = value; }
		}

		/// <summary>
		/// Gets or sets the freecall number.
		/// </summary>
		/// <value>
		/// The freecall number.
		/// </value>
		public string FreecallNumber
		{
			get { return freecallNumber; }
			set { freecallNumber = value; }
		}

		/// <summary>
		/// Gets or sets the website URL.
		/// </summary>
		/// <value>
		/// The website URL.
		/// </value>
		public string WebsiteUrl
		{
			get { return websiteUrl; }
			set { websiteUrl = value; }
		}

		/// <summary>
		/// Gets or sets the email address.
		/// </summary>
		/// <value>
		/// The email address.
		/// </value>
		public string EmailAddress
		{
			get { return emailAddress; }
			set { emailAddress = value; }
		}

		/// <summary>
		/// Gets or sets the notes.
		/// </summary>
		/// <value>
		/// The notes.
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
			// The output is HTML: the name is wrapped in strong tags and the lines are joined with
			// "<br />". Field values are HTML-encoded, so markup they contain shows as text. Null
			// phone numbers and fields format as empty text.
			return string.Format("<strong>{0}, {1}</strong>{2}Phone: {3}{2}Fax: {4}{2}Mobile: {5}{2}Email: {6}{2}Website: {7}",
				WebUtility.HtmlEncode(this.LastName), WebUtility.HtmlEncode(this.FirstName), "<br />",
				WebUtility.HtmlEncode(Convert.ToString(this.PhoneNumber)), WebUtility.HtmlEncode(Convert.ToString(this.FaxNumber)),
				WebUtility.HtmlEncode(Convert.ToString(this.MobileNumber)), WebUtility.HtmlEncode(this.EmailAddress), WebUtility.HtmlEncode(this.WebsiteUrl));
		}
	}
}
