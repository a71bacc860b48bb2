using System;
using System.Collections.Generic;
using NLog;
using Melvimex.ExtensionMethods;

namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// This class is a helper class to the Planet Domain API
    /// it is used by Planet Domain Reseller accounts to speed up the creation
    /// of additional domains.
    /// 
    /// It allows reseller accounts to register multiple new domains with a 
    /// minimum number of settings required to be passed to it
    /// <seealso cref="PlanetDomainAPI"/>
    /// </summary>
    public class PlanetDomainHelper
    {
        /// <summary>
        /// One logger is shared by every instance of this class.
        /// </summary>
        static Logger log = LogManager.GetCurrentClassLogger();

        /* defaults */
        public string DefaultOwnerID { get; set; }
        public string DefaultAdminID { get; set; }
        public string DefaultTechID { get; set; }
        public string DefaultBillingID { get; set; }

        public string DefaultNS1Name { get; set; }
        public string DefaultNS1IP { get; set; }
        public string DefaultNS2Name { get; set; }
        public string DefaultNS2IP { get; set; }

        private PlanetDomainAPI api;

        /// <summary>
        /// a constructor that allows for initializing the planet domain
        /// authentication to non default values
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pass"></param>
        /// <param name="id"></param>
        public PlanetDomainHelper(string user, string pass, string id)
        {
            // The contact and name server defaults are set once here. The public properties can
            // replace them before any registration call.
            api = new PlanetDomainAPI(user, pass, id);
            SetDefaults();
        }

        /// <summary>
        /// a general-purpose constructor that initialize the planet domain
        /// authentication to default values
        /// </summary>
        public PlanetDomainHelper()
        {
            api = new PlanetDomainAPI();
            
            SetDefaults();
        }

        /// <summary>
        /// All four contact roles start with the same id. After this, each property can be changed
        /// on its own.
        /// </summary>
        private void SetDefaults()
        {
            DefaultAdminID = DefaultBillingID = DefaultOwnerID = DefaultTechID = "YOUR_DEFAULT_CONTACT_ID";

            DefaultNS1Name = "ns1.hosting.example";
            DefaultNS1IP = "203.0.113.236";
            DefaultNS2Name = "ns2.hosting.example";
            DefaultNS2IP = "203.0.113.231";
        }

        /// <summary>
        /// Used to lookup if the specified domain is available for registration
        /// </summary>
        /// <param name="domain">the FQDN of the domain<see cref="DomainAvailabilityCheckResponse"/></param>
        /// <returns>a DomainAvailabilityCheckResponse</returns>
        public DomainAvailabilityCheckResponse IsDomainAvailable(string domain)
        {
            return api.IsDomainAvailable(domain);
        }

        /// <summary>
        /// Used to register a GTLD domain. This interface takes registrant details
        /// as paramters, eg: firstname,lastname etc and registers the required account
        /// and then performs the domain.register method
        /// </summary>
        /// <seealso cref="DefaultOwnerID"/>
        /// <seealso cref="DefaultAdminID"/>
        /// <seealso cref="DefaultTechID"/>
        /// <seealso cref="DefaultBillingID"/>
        /// <seealso cref="DefaultNS1Name"/>
        /// <seealso cref="DefaultNS1IP"/>
        /// <seealso cref="DefaultNS2Name"/>
        /// <seealso cref="DefaultNS2IP"/>
        /// <param name="domainName">the FQDN of the domain to register</param>
        /// <param name="registerPeriod">the number of years to register the domain for</param>
        /// <param name="lastName">user.lastname - last name of the registrant</param>
        /// <param name="firstName">user.firstname - first name of the registrant</param>
        /// <param name="address1">user.address1 - registrant address line 1</param>
        /// <param name="suburb">user.suburb - registrant Suburb/City</param>
        /// <param name="postcode">user.postcode - registrant Postcode/Zipcode</param>
        /// <param name="state">user.state - registrant State/Region</param>
        /// <param name="countryCode">user.country - registrant country code, eg AU</param>
        /// <param name="phone">user.phone - registrant phone number</param>
        /// <param name="email">user.email - registrant email address</param>
        /// <param name="userName">user.username - the username of their admin account at Planet Domain</param>
        /// <param name="password">user.password - the password of their admin account at Planet Domain</param>
        /// <param name="address2">user.address2 - registrant address line 2</param>
        /// <param name="companyName">user.company - registrant company name</param>
        /// <param name="acn">user.acn - registrant acn number if applicable</param>
        /// <param name="mobile">user.mobile - registrant mobile number</param>
        /// <param name="userType">user.type - use the enum passed in, eg: ORGANIZATION or INDIVIDUAL</param>
        /// <param name="currencyCode">user.currency - eg: AUD</param>
        /// <param name="securityQuestion">user.prompt</param>
        /// <param name="securityAnswer">user.answer</param>
        /// <returns></returns>
        public DomainRegisterResponse RegisterGTLDDomain(string domainName, int registerPeriod, string lastName, string firstName, string address1, string suburb, string postcode, string state, string countryCode, string phone, string email, string userName, string password, string address2, string companyName, string acn, string mobile, PlanetDomainUserType userType, string currencyCode, string securityQuestion, string securityAnswer)
        {
            log.Info("======================================================");
            log.Info("Registering GTLD Domain: " + domainName);
            // lets register this domain owner first
            String ownerID = RegisterDomainOwner(lastName, firstName, address1, suburb, postcode, state, countryCode, phone, email, userName, password, address2, companyName, acn, mobile, userType, currencyCode, securityQuestion, securityAnswer);

            // A null owner id means user.add failed. No domain call is made in that case.
            if (ownerID == null)
            {
                log.Error("Invalid owner ID, aborting domain name registration for: " + domainName);
                log.Info("======================================================");
                
                // The service sends no reply for this case. The response is built locally and
                // marked with the user.add operation, so callers can tell which step failed.
                // Errors is an empty list, not null.
                return new DomainRegisterResponse 
                { 
                    Comment = "Domain owner registration failed",
                    Success = false,
                    DomainName = domainName,
                    Errors = new List<ResponseError>(),
                    Operation = "user.add",
                    Status = "ERROR could not register the domain owner" 
                };
            }

            /* register the domain */
            log.Info("Registering the domain: " + domainName);
            // The two name servers always come from the defaults. Callers cannot pass their own
            // through this method.
            var res = api.RegisterDomain(domainName, ownerID, DefaultTechID, DefaultAdminID, DefaultBillingID, registerPeriod, DefaultNS1Name, DefaultNS1IP, DefaultNS2Name, DefaultNS2IP);
            log.Info("Register domain response: " + res.ToPropertiesString());
            log.Info("======================================================");

            return res;
        }

        /// <summary>
        /// Used to register a US domain. This interface takes registrant details
        /// as paramters, eg: firstname,lastname etc and registers the required account
        /// and then performs the domain.register method
        /// </summary>
        /// <seealso cref="DefaultOwnerID"/>
        /// <seealso cref="DefaultAdminID"/>
        /// <seealso cref="DefaultTechID"/>
        /// <seealso cref="DefaultBillingID"/>
        /// <seealso cref="DefaultNS1Name"/>
        /// <seealso cref="DefaultNS1IP"/>
        /// <seealso cref="DefaultNS2Name"/>
        /// <seealso cref="DefaultNS2IP"/>
        /// <param name="domainName">the FQDN of the domain to register</param>
        /// <param name="registerPeriod">the number of years to register the domain for</param>
        /// <param name="lastName">user.lastname - last name of the registrant</param>
        /// <param name="firstName">user.firstname - first name of the registrant</param>
        /// <param name="address1">user.address1 - registrant address line 1</param>
        /// <param name="suburb">user.suburb - registrant Suburb/City</param>
        /// <param name="postcode">user.postcode - registrant Postcode/Zipcode</param>
        /// <param name="state">user.state - registrant State/Region</param>
        /// <param name="countryCode">user.country - registrant country code, eg AU</param>
        /// <param name="phone">user.phone - registrant phone number</param>
        /// <param name="email">user.email - registrant email address</param>
        /// <param name="userName">user.username - the username of their admin account at Planet Domain</param>
        /// <param name="password">user.password - the password of their admin account at Planet Domain</param>
        /// <param name="address2">user.address2 - registrant address line 2</param>
        /// <param name="companyName">user.company - registrant company name</param>
        /// <param name="acn">user.acn - registrant acn number if applicable</param>
        /// <param name="mobile">user.mobile - registrant mobile number</param>
        /// <param name="userType">user.type - use the enum passed in, eg: ORGANIZATION or INDIVIDUAL</param>
        /// <param name="currencyCode">user.currency - eg: AUD</param>
        /// <param name="securityQuestion">user.prompt</param>
        /// <param name="securityAnswer">user.answer</param>
        /// <returns></returns>
        public DomainRegisterResponse RegisterUSDomain(string domainName, int registerPeriod, PlanetDomainUsIntendedUse intendedUse, PlanetDomainUsNexusCategory nexusCat, string lastName, string firstName, string address1, string suburb, string postcode, string state, string countryCode, string phone, string email, string userName, string password, string address2, string companyName, string acn, string mobile, PlanetDomainUserType userType, string currencyCode, string securityQuestion, string securityAnswer)
        {
            log.Info("======================================================");
            log.Info("Registering .US Domain: " + domainName);
            // lets register this domain owner first
            String ownerID = RegisterDomainOwner(lastName, firstName, address1, suburb, postcode, state, countryCode, phone, email, userName, password, address2, companyName, acn, mobile, userType, currencyCode, securityQuestion, securityAnswer);

            // This returns the same locally built failure response as the GTLD path.
            if (ownerID == null)
            {
                log.Error("Invalid owner ID, aborting domain name registration for: " + domainName);
                log.Info("======================================================");

                return new DomainRegisterResponse
                {
                    Comment = "Domain owner registration failed",
                    Success = false,
                    DomainName = domainName,
                    Errors = new List<ResponseError>(),
                    Operation = "user.add",
                    Status = "ERROR could not register the domain owner"
                };
            }

            /* register the domain */
            log.Info("Registering the domain: " + domainName);
            // The US intended use and nexus category are passed through, and every other field
            // comes from the defaults.
            var res = api.RegisterUSDomain(domainName, ownerID, DefaultTechID, DefaultAdminID, DefaultBillingID, registerPeriod, DefaultNS1Name, DefaultNS1IP, DefaultNS2Name, DefaultNS2IP,intendedUse,nexusCat);
            log.Info("Register domain response: " + res.ToPropertiesString());
            log.Info("======================================================");

            return res;
        }

        /// <summary>
        /// Used to register a AU domain. This interface takes registrant details
        /// as paramters, eg: firstname,lastname etc and registers the required account
        /// and then performs the domain.register method
        /// </summary>
        /// <seealso cref="DefaultOwnerID"/>
        /// <seealso cref="DefaultAdminID"/>
        /// <seealso cref="DefaultTechID"/>
        /// <seealso cref="DefaultBillingID"/>
        /// <seealso cref="DefaultNS1Name"/>
        /// <seealso cref="DefaultNS1IP"/>
        /// <seealso cref="DefaultNS2Name"/>
        /// <seealso cref="DefaultNS2IP"/>
        /// <param name="domainName">the FQDN of the domain to register</param>
        /// <param name="registerPeriod">the number of years to register the domain for</param>
        /// <param name="lastName">user.lastname - last name of the registrant</param>
        /// <param name="firstName">user.firstname - first name of the registrant</param>
        /// <param name="address1">user.address1 - registrant address line 1</param>
        /// <param name="suburb">user.suburb - registrant Suburb/City</param>
        /// <param name="postcode">user.postcode - registrant Postcode/Zipcode</param>
        /// <param name="state">user.state - registrant State/Region</param>
        /// <param name="countryCode">user.country - registrant country code, eg AU</param>
        /// <param name="phone">user.phone - registrant phone number</param>
        /// <param name="email">user.email - registrant email address</param>
        /// <param name="userName">user.username - the username of their admin account at Planet Domain</param>
        /// <param name="password">user.password - the password of their admin account at Planet Domain</param>
        /// <param name="address2">user.address2 - registrant address line 2</param>
        /// <param name="companyName">user.company - registrant company name</param>
        /// <param name="acn">user.acn - registrant acn number if applicable</param>
        /// <param name="mobile">user.mobile - registrant mobile number</param>
        /// <param name="userType">user.type - use the enum passed in, eg: ORGANIZATION or INDIVIDUAL</param>
        /// <param name="currencyCode">user.currency - eg: AUD</param>
        /// <param name="securityQuestion">user.prompt</param>
        /// <param name="securityAnswer">user.answer</param>
        /// <returns></returns>
        public DomainRegisterResponse RegisterAUDomain(string domainName, 
            int registerPeriod, 
            PlanetDomainAuOrgType orgType,
            string regsitrantName,
            string registrantNumber, 
            string lastName, 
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
            string securityAnswer)
        {
            log.Info("======================================================");
            log.Info("Registering AU Domain: " + domainName);
            // lets register this domain owner first
            String ownerID = RegisterDomainOwner(lastName, firstName, address1, suburb, postcode, state, countryCode, phone, email, userName, password, address2, companyName, acn, mobile, userType, currencyCode, securityQuestion, securityAnswer);

            // This returns the same locally built failure response as the GTLD path.
            if (ownerID == null)
            {
                log.Error("Invalid owner ID, aborting domain name registration for: " + domainName);
                log.Info("======================================================");
                return new DomainRegisterResponse
                {
                    Comment = "Domain owner registration failed",
                    Success = false,
                    DomainName = domainName,
                    Errors = new List<ResponseError>(),
                    Operation = "user.add",
                    Status = "ERROR could not register the domain owner"
                };
            }

            /* register the domain */
            log.Info("Registering the domain: " + domainName);
            // The owner's state is sent as the registrant state. The address, trademark, act and
            // comments fields are sent as null values.
            var res = api.RegisterAUDomain(domainName, ownerID, DefaultTechID, DefaultAdminID, DefaultBillingID, registerPeriod, DefaultNS1Name, DefaultNS1IP, DefaultNS2Name, DefaultNS2IP,orgType,regsitrantName,registrantNumber,state,null,null,null,null,null);
            log.Info("Register domain response: " + res.ToPropertiesString());
            log.Info("======================================================");

            return res;
        }

        /// <summary>
        /// attempts to register a new domain owner they dont already have an account with Planet Domain
        /// </summary>
        /// <returns>the user.id a valid user.id</returns>
        private String RegisterDomainOwner(string lastName, string firstName, string address1, string suburb, string postcode, string state, string countryCode, string phone, string email, string userName, string password, string address2, string companyName, string acn, string mobile,PlanetDomainUserType userType,string currencyCode,string securityQuestion,string securityAnswer)
        {
            // The credentials are checked first, so an existing account is reused and never
            // created a second time.
            UserVerifyResponse usrRsp = api.VerifyUser(userName, password);

            // Success from user.verify only means the credentials were accepted. The id is taken
            // from user.id in that reply.
            if (usrRsp.Success)
            {
                // user already has a valid user account, no need to continue, 
                // just use the ID of this account as the domain owner ID
                return usrRsp.UserID;
            }

            // no valid user account, create one
            log.Info("Registering the domain owner in the Planet Domain system..");
            // Any verify failure leads here, including a wrong password for an existing user name.
            // In that case the service decides whether user.add is accepted.
            RegisterUserResponse uresp = api.RegisterUser(lastName, firstName, address1, suburb, postcode, state, countryCode, phone, email, userName, password, address2, companyName, acn, mobile,userType,currencyCode,securityQuestion,securityAnswer);
            // A failed user.add is logged here only as a general error. The service's error
            // details are logged by PlanetDomainAPI.RegisterUser.
            if (uresp.Success == false)
            {
                log.Error("Error registering the domain owner account");
                return null;
            }
            
            log.Info("Domain owner registered as user ID: " + uresp.UserID);
            return uresp.UserID;
        }
    }
}
