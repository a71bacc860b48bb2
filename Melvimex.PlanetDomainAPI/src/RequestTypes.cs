using System;
using System.Collections.Generic;
using Melvimex.ExtensionMethods;

namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// Base class for all PDAPI request types, provides the common functions
    /// </summary>
    [Serializable]
    public class RequestBase
    {
        /// <summary>
        /// Every request carries the operation name, the reseller credentials and the reply format.
        /// </summary>
        private string operation;
        private string adminUserName;
        private string adminPassword;
        private string resellerID;
        private RequestFormat requestFormat;

        /// <summary>
        /// Credentials are left null here, and PlanetDomainAPI sets them through the properties
        /// before sending. The format defaults to KEY_VALUE, which GetResponse depends on because
        /// it parses key=value lines.
        /// </summary>
        public RequestBase(string op)
        {
            this.operation = op;
            this.requestFormat = RequestFormat.KEY_VALUE;
        }
        
        public RequestBase(string op, string user, string pass, string id, RequestFormat format)
        {
            this.operation = op;
            this.adminUserName = user;
            this.adminPassword = pass;
            this.resellerID = id;
            this.requestFormat = format;
        }

        /// <summary>
        /// Returns a Dictionary of string key/value pair of the values used to make the
        /// request
        /// </summary>
        /// <returns></returns>
        public Dictionary<string,string> GetNameValues()
        {
            var nameValues = new Dictionary<string, string>();
            nameValues.Add("operation", operation);
            nameValues.Add("admin.username", adminUserName);
            nameValues.Add("admin.password", adminPassword);
            nameValues.Add("reseller.id", resellerID);
            // The enum is sent by its member name, for example "KEY_VALUE".
            nameValues.Add("request.format", requestFormat.ToString());
            return nameValues;
        }

        #region Properties
        public string Operation
        {
            get { return operation; }
            set { operation = value; }
        }

        public string AdminUserName
        {
            get { return adminUserName; }
            set { adminUserName = value; }
        }

        public string AdminPassword
        {
            get { return adminPassword; }
            set { adminPassword = value; }
        }

        public string ResellerID
        {
            get { return resellerID; }
            set { resellerID = value; }
        }
        #endregion
    }

    /// <summary>
    /// Used to register generic TLDs
    /// </summary>
    public class DomainRegisterRequest : RequestBase
    {
        /* Required parameters */
        public string DomainName { get; set; }
        public string OwnerID { get; set; }
        public string TechID { get; set; }
        public string AdminID { get; set; }
        public string BillingID { get; set; }
        public int RegisterPeriod { get; set; }
        public string NS1Name { get; set; }
        public string NS1IP { get; set; }
        public string NS2Name { get; set; }
        public string NS2IP { get; set; }

        /// <summary>
        /// The operation is fixed to domain.register. Subclasses for the US and AU domains reuse
        /// it.
        /// </summary>
        public DomainRegisterRequest() : base("domain.register")
        {
        }

        /// <summary>
        /// returns a Dictionary of string key/value pair of the values used to make the
        /// request. Overrides the base implementation to add the TLD specific values to the
        /// base classes existing data
        /// </summary>
        /// <returns></returns>
        public new Dictionary<string, string> GetNameValues()
        {
            var nameValues = base.GetNameValues();
            nameValues.Add("domain.name", DomainName);
            nameValues.Add("owner.id", OwnerID);
            nameValues.Add("tech.id", TechID);
            nameValues.Add("admin.id", AdminID);
            nameValues.Add("billing.id", BillingID);
            // The period is sent as a plain integer string, for example 2 becomes "2".
            nameValues.Add("register.period", RegisterPeriod.ToString());
            // The name servers are indexed from zero, so NS1 goes under ns.*.0 and NS2 under
            // ns.*.1.
            nameValues.Add("ns.name.0", NS1Name);
            nameValues.Add("ns.ip.0", NS1IP);
            nameValues.Add("ns.name.1", NS2Name);
            nameValues.Add("ns.ip.1", NS2IP);
            return nameValues;
        }
    }

    /// <summary>
    /// used to lookup a domain to see if its available
    /// </summary>
    [Serializable]
    public class DomainAvailabilityCheckRequest : RequestBase
    {
        private string domainName;

        /// <summary>
        /// With this constructor the domain name stays null until DomainName is set.
        /// </summary>
        public DomainAvailabilityCheckRequest() : base("domain.lookup")
        {

        }

        public DomainAvailabilityCheckRequest(string domain) : base("domain.lookup")
        {
            this.domainName = domain;
        }

        /// <summary>
        /// Returns a Dictionary of string key/value pair of the values used to make the
        /// request. Overrides the base implementation to add the domain.name value to the
        /// base classes existing data
        /// </summary>
        /// <returns></returns>
        public new Dictionary<string, string> GetNameValues()
        {
            var nameValues = base.GetNameValues();
            nameValues.Add("domain.name", domainName);
            return nameValues;
        }

        #region Properties
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }
        #endregion
    }

    /// <summary>
    /// used to verify a planet domain account
    /// </summary>
    public class UserVerifyRequest : RequestBase
    {

        public string UserName { get; set; }
        public string Password { get; set; }

        public UserVerifyRequest(string username, string password) : base("user.verify")
        {
            this.UserName = username;
            this.Password = password;
        }

        /// <summary>
        /// returns a Dictionary of string key/value pair of the values used to make the
        /// request. Overrides the base implementation to add the TLD specific values to the
        /// base classes existing data
        /// </summary>
        /// <returns></returns>
        public new Dictionary<string, string> GetNameValues()
        {
            var nameValues = base.GetNameValues();
            nameValues.Add("user.username", this.UserName);
            // The password goes into the request body in plain text. Only ToLogString masks it.
            nameValues.Add("user.password", this.Password);     
            return nameValues;
        }
    }

    /// <summary>
    /// Registers a new domain account with planet domain
    /// </summary>
    [Serializable]
    public class RegisterUserRequest : RequestBase
    {
        /// <summary>
        /// Required parameters for user.add
        /// </summary>
        public string LastName { get; set; }        // user.lastname
        public string FirstName { get; set; }       // user.firstname
        public string Address1 { get; set; }        // user.address1
        public string Suburb { get; set; }          // user.suburb
        public string Postcode { get; set; }        // user.postcode
        public string State { get; set; }           // user.state
        public string CountryCode { get; set; }     // user.country
        public string Phone { get; set; }           // user.phone
        public string Email { get; set; }           // user.email
        public string UserName { get; set; }        // user.username
        public string Password { get; set; }        // user.password

        /// <summary>
        /// optional parameters for user.add
        /// </summary>
        public string Address2 { get; set; }        // user.address2
        public string CompanyName { get; set; }     // user.company      
        public string Acn { get; set; }             // user.acn
        public string Mobile { get; set; }          // user.mobile
        public PlanetDomainUserType UserType { get; set; } // user.type
        public string CurrencyCode { get; set; }    // user.currency
        public string SecurityQuestion { get; set; }// user.prompt
        public string SecurityAnswer { get; set; }  // user.answer        
                
        public RegisterUserRequest(string lastName,
            string firstName,
            string address1,
            string suburb,
            string postcode,
            string state,
            string countryCode,
            string phone,
            string email,
            string userName,
            string password,
            string address2,
            string companyName,
            string acn,
            string mobile,
            PlanetDomainUserType userType,
            string currencyCode,
            string securityQuestion,
            string securityAnswer
            ) : base("user.add")
        {
            this.LastName = lastName;
            this.FirstName = firstName;
            this.Address1 = address1;
            this.Suburb = suburb;
            this.Postcode = postcode;
            this.State = state;
            this.CountryCode = countryCode;
            this.Phone = phone;
            this.Email = email;
            this.UserName = userName;
            this.Password = password;
            this.Address2 = address2;
            this.CompanyName = companyName;
            this.Acn = acn;
            this.Mobile = mobile;
            this.UserType = userType;
            this.CurrencyCode = currencyCode;
            this.SecurityQuestion = securityQuestion;
            this.SecurityAnswer = securityAnswer;
        }

        /// <summary>
        /// returns a Dictionary of string key/value pair of the values used to make the
        /// request. Overrides the base implementation to add the TLD specific values to the
        /// base classes existing data
        /// </summary>
        /// <returns></returns>
        public new Dictionary<string, string> GetNameValues()
        {
            var nameValues = base.GetNameValues();
            nameValues.Add("user.lastname", LastName);
            nameValues.Add("user.firstname", FirstName);
            nameValues.Add("user.company", CompanyName);
            nameValues.Add("user.acn", Acn);
            nameValues.Add("user.address1", Address1);
            nameValues.Add("user.address2", Address2);
            nameValues.Add("user.suburb", Suburb);
            nameValues.Add("user.postcode", Postcode);
            nameValues.Add("user.state", State);
            nameValues.Add("user.country", CountryCode);
            nameValues.Add("user.phone", Phone);
            nameValues.Add("user.mobile", Mobile);
            nameValues.Add("user.email", Email);
            nameValues.Add("user.username", UserName);
            nameValues.Add("user.password", Password);
            // The user type is sent as the enum's Description text.
            nameValues.Add("user.type", UserType.Description());
            nameValues.Add("user.currency", CurrencyCode);
            nameValues.Add("user.prompt", SecurityQuestion);
            nameValues.Add("user.answer", SecurityAnswer);
            return nameValues;
        }
    }

    /// <summary>
    /// Registers a new AU domain name
    /// </summary>
    public class DomainRegisterRequestAU : DomainRegisterRequest
    {
        /// <summary>
        /// optional parameters
        /// </summary>
        public PlanetDomainAuOrgType OrgType { get; set; }
        public string RegistrantName { get; set; }
        public string RegistrantNumber { get; set; }
        public string RegistrantState { get; set; }
        public string RegistrantAddress { get; set; }
        public string TrademarkName { get; set; }
        public string TrademarkNumber { get; set; }
        public string ParliamentAct { get; set; }
        public string Comments { get; set; }       

        public DomainRegisterRequestAU() : base()
        {

        }

        /// <summary>
        /// returns a Dictionary of string key/value pair of the values used to make the
        /// request. Overrides the base implementation to add the AU specific values to the
        /// base classes existing data
        /// </summary>
        /// <returns></returns>
        public new Dictionary<string, string> GetNameValues()
        {
            var nameValues = base.GetNameValues();
            nameValues.Add("au.org.type", this.OrgType.Description());
            nameValues.Add("au.registrant.name", this.RegistrantName);
            nameValues.Add("au.registrant.number", this.RegistrantNumber);
            nameValues.Add("au.registrant.state", this.RegistrantState);
            nameValues.Add("au.registrant.address", this.RegistrantAddress);
            nameValues.Add("au.trademark.name", this.TrademarkName);
            nameValues.Add("au.trademark.number", this.TrademarkNumber);
            nameValues.Add("au.parliament.act", this.ParliamentAct);
            nameValues.Add("au.comments", this.Comments);
            return nameValues;
        }
    }
}
