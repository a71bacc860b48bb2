/*
 * Wraps the PlanetDomain reseller HTTP API. Each public method builds a request object, stamps it
 * with the reseller credentials held by the instance, flattens it to key/value pairs and posts
 * them through HttpHelper. It then parses the key=value reply into a typed response. GetResponse
 * turns the raw body into the dictionary that each response's ParseResponse reads, while
 * DumpErrors and ToLogString only feed the debug log. Request and response variables keep their
 * concrete types so that the hiding GetNameValues and ParseResponse versions run, and instances
 * hold only credentials and an endpoint, so calls need no particular order.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.ExtensionMethods;

namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// The PDAPI implementation, covering the common functions and the
    /// generic, .us and .au domain registrations
    /// </summary>
    public class PlanetDomainAPI
    {
        /// <summary>
        /// One logger is shared by every instance, and every message in this class is written at
        /// Debug level, so with Debug disabled nothing about requests or replies is logged.
        /// </summary>
        static Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These four values are set only in the constructors and are copied onto each request
        /// object before it is flattened and posted.
        /// </summary>
        private string adminUserName;
        private string adminPassword;
        private string resellerID;
        private string apiUrl;

        /// <summary>
        /// Uses the supplied reseller credentials and sends every call to the whitelabel servlet
        /// endpoint.
        /// </summary>
        public PlanetDomainAPI(string user,string pass,string id)
        {
            this.adminUserName = user;
            this.adminPassword = pass;
            this.resellerID = id;
            this.apiUrl = "https://whitelabel.planetdomain.com/servlet/TLDServlet";
        }

        /// <summary>
        /// this overloaded constructor will initialize the UserName, Password and ResellerID to the
        /// default test values
        /// </summary>
        public PlanetDomainAPI()
        {
            this.adminUserName = "YOUR_RESELLER_USERNAME";
            this.adminPassword = "YOUR_RESELLER_PASSWORD";
            this.resellerID = "YOUR_RESELLER_ID";
            // Unlike the three-argument constructor, this one sends every request to the test
            // servlet endpoint.
            this.apiUrl = "https://test-www.planetdomain.com/servlet/TLDServlet";
        }

        #region public common functions
        /// <summary>
        /// Implements the domain.lookup API method
        /// </summary>
        /// <param name="domain">the domain name to lookup</param>
        /// <returns>a DomainAvailabilityCheckResponse</returns>
        public DomainAvailabilityCheckResponse IsDomainAvailable(string domain)
        {
            log.Debug("---------------------------------------------------------");
            log.Debug("IsDomainAvailable - " + domain);
            DomainAvailabilityCheckRequest request = new DomainAvailabilityCheckRequest(domain);
            // The credentials are assigned after construction because the request's constructor
            // passes only the operation name to RequestBase, which would otherwise leave
            // admin.username, admin.password and reseller.id null in the pairs.
            request.AdminUserName = adminUserName;
            request.AdminPassword = adminPassword;
            request.ResellerID = resellerID;

            // GetNameValues builds a fresh dictionary on each call, so it runs twice with the same
            // pairs: once masked for the log and once for the actual post.
            log.Debug("Request Data: " + ToLogString(request.GetNameValues()));
            var response = new DomainAvailabilityCheckResponse();
            // ParseResponse is hidden with new rather than overridden, so calling it on the
            // concrete type matters. For example, a reply line domain.status=AVAILABLE sets
            // Available to true, while any other value or a missing key leaves it false.
            response.ParseResponse(GetResponse(request.GetNameValues()));
            
            log.Debug("Response data: " + response.ToPropertiesString());
            DumpErrors(response);
            log.Debug("---------------------------------------------------------");
            return response;
        }

        /// <summary>
        /// Implements the user.verify API method
        /// </summary>
        /// <param name="userName">the user name to be validated</param>
        /// <param name="password">the users password</param>
        /// <returns>a UserVerifyResponse</returns>
        public UserVerifyResponse VerifyUser(string userName, string password)
        {
            log.Debug("---------------------------------------------------------");
            log.Debug("VerifyUser - " + userName);
            // UserVerifyRequest adds user.username and user.password to the pairs; ToLogString
            // masks the password but logs the user name in clear.
            UserVerifyRequest request = new UserVerifyRequest(userName, password);
            request.AdminUserName = adminUserName;
            request.AdminPassword = adminPassword;
            request.ResellerID = resellerID;

            log.Debug("Request Data: " + ToLogString(request.GetNameValues()));
            var response = new UserVerifyResponse();
            response.ParseResponse(GetResponse(request.GetNameValues()));

            log.Debug("Response data: " + response.ToPropertiesString());
            DumpErrors(response);
            log.Debug("---------------------------------------------------------");
            return response;
        }

        /// <summary>
        /// Implements the user.add API method
        /// </summary>
        /// <returns>a RegisterUserResponse</returns>
        public RegisterUserResponse RegisterUser(string lastName, string firstName, string address1, string suburb, string postcode, string state, string countryCode, string phone, string email, string userName, string password, string address2, string companyName, string acn, string mobile, PlanetDomainUserType userType,string currencyCode,string securityQuestion,string securityAnswer)
        {
            log.Debug("---------------------------------------------------------");
            log.Debug("RegisterUser - " + userName);
            // The arguments must follow RegisterUserRequest's constructor order exactly. Almost
            // all of them are strings, so swapping two still compiles and sends the wrong field.
            RegisterUserRequest request = new RegisterUserRequest(lastName, firstName, address1, suburb, postcode, state, countryCode, phone, email, userName,password,address2, companyName,acn,mobile,userType,currencyCode,securityQuestion,securityAnswer);

            request.AdminUserName = adminUserName;
            request.AdminPassword = adminPassword;
            request.ResellerID = resellerID;

            log.Debug("Request Data: " + ToLogString(request.GetNameValues()));
            var response = new RegisterUserResponse();
            response.ParseResponse(GetResponse(request.GetNameValues()));

            log.Debug("Response data: " + response.ToPropertiesString());
            DumpErrors(response);
            log.Debug("---------------------------------------------------------");
            return response;
        }

        /// <summary>
        /// Implements the domain.register API method
        /// </summary>
        /// <returns></returns>
        public DomainRegisterResponse RegisterDomain(
            /* required parameters */ 
            string domainName,
            string ownerID,
            string techID,
            string adminID,
            string billingID,
            int registerPeriod,
            string ns1name,
            string ns1IP,
            string ns2name,
            string ns2IP)
        {
            log.Debug("---------------------------------------------------------");
            log.Debug("Register GTLD domain - " + domainName);

            // The object initializer sets the credentials as well, with the same effect as the
            // separate assignments in the other methods.
            DomainRegisterRequest request = new DomainRegisterRequest
            {
                /* required paramters */
                DomainName = domainName,
                OwnerID = ownerID,
                TechID = techID,
                AdminID = adminID,
                BillingID = billingID,
                RegisterPeriod = registerPeriod,
                NS1Name = ns1name,
                NS1IP = ns1IP,
                NS2Name = ns2name,
                NS2IP = ns2IP,
                
                /* auth info */
                AdminUserName = adminUserName,
                AdminPassword = adminPassword,
                ResellerID = resellerID
            };

            // Besides the credentials, this adds the domain, four contact IDs and the period, plus
            // the two name servers as ns.name.0/ns.ip.0 and ns.name.1/ns.ip.1.
            log.Debug("Request Data: " + ToLogString(request.GetNameValues()));
            var response = new DomainRegisterResponse();
            response.ParseResponse(GetResponse(request.GetNameValues()));

            log.Debug("Response data: " + response.ToPropertiesString());
            log.Debug("---------------------------------------------------------");
            return response;            
        }

        /// <summary>
        /// Register a US domain
        /// </summary>
        /// <returns></returns>
        public DomainRegisterResponse RegisterUSDomain(
            /* required parameters */ 
            string domainName, 
            string ownerID, 
            string techID, 
            string adminID, 
            string billingID, 
            int registerPeriod, 
            string ns1name, 
            string ns1IP, 
            string ns2name, 
            string ns2IP,
            /* usTLD specific stuff */
            PlanetDomainUsIntendedUse intendedUse,
            PlanetDomainUsNexusCategory nexusCat)
        {
            log.Debug("---------------------------------------------------------");
            log.Debug("Register .US domain - " + domainName);

            // The variable is declared as DomainRegisterRequestUS rather than the base type. Its
            // GetNameValues hides the base one, so only through this static type are
            // us.intended_use and us.category added, taken from Description() of the two enums.
            DomainRegisterRequestUS request = new DomainRegisterRequestUS();

            /* required paramters */
            request.DomainName = domainName;
            request.OwnerID = ownerID;
            request.TechID = techID;
            request.AdminID = adminID;
            request.BillingID = billingID;
            request.RegisterPeriod = registerPeriod;
            request.NS1Name = ns1name;
            request.NS1IP = ns1IP;
            request.NS2Name = ns2name;
            request.NS2IP = ns2IP;

            /* us-Specific */
            
            request.IntendedUse = intendedUse;
            request.NexusCategory = nexusCat;
            
            /* auth info */
            request.AdminUserName = adminUserName;
            request.AdminPassword = adminPassword;
            request.ResellerID = resellerID;

            log.Debug("Request Data: " + ToLogString(request.GetNameValues()));
            var response = new DomainRegisterResponse();
            response.ParseResponse(GetResponse(request.GetNameValues()));

            log.Debug("Response data: " + response.ToPropertiesString());
            DumpErrors(response);
            log.Debug("---------------------------------------------------------");
            return response;
        }

        /// <summary>
        /// Register an AU domain
        /// </summary>
        /// <returns></returns>
        public DomainRegisterResponse RegisterAUDomain(
            /* required params */
            string domainName, 
            string ownerID, 
            string techID, 
            string adminID, 
            string billingID, 
            int registerPeriod, 
            string ns1name, 
            string ns1IP, 
            string ns2name, 
            string ns2IP,
            /* optional parameters */
            PlanetDomainAuOrgType orgType,
            string registrantName,
            string registrantNumber,
            string registrantState,
            string registrantAddress,
            string trademarkName,
            string trademarkNumber,
            string parliamentAct,
            string comments
            )
        {
            log.Debug("---------------------------------------------------------");
            log.Debug("Register .AU domain - " + domainName);
            
            // The same static-type rule applies here. All nine au.* keys are added to the pairs
            // even when the optional arguments are null, and au.org.type comes from Description()
            // of the enum.
            DomainRegisterRequestAU request = new DomainRegisterRequestAU();
            
            /* required paramters */
            request.DomainName = domainName;
            request.OwnerID = ownerID;
            request.TechID = techID;
            request.AdminID = adminID;
            request.BillingID = billingID;
            request.RegisterPeriod = registerPeriod;
            request.NS1Name = ns1name;
            request.NS1IP = ns1IP;
            request.NS2Name = ns2name;
            request.NS2IP = ns2IP;

            /* auth info */
            request.AdminUserName = adminUserName;
            request.AdminPassword = adminPassword;
            request.ResellerID = resellerID;

            /* au specific */
            request.RegistrantName = registrantName;
            request.RegistrantNumber = registrantNumber;
            request.RegistrantState = registrantState;
            request.RegistrantAddress = registrantAddress;
            request.TrademarkName = trademarkName;
            request.TrademarkNumber = trademarkNumber;
            request.ParliamentAct = parliamentAct;
            request.Comments = comments;
            request.OrgType = orgType;

            log.Debug("Request Data: " + ToLogString(request.GetNameValues()));
            var response = new DomainRegisterResponse();
            response.ParseResponse(GetResponse(request.GetNameValues()));
            
            log.Debug("Response data: " + response.ToPropertiesString());
            DumpErrors(response);
            log.Debug("---------------------------------------------------------");
            return response;
        }
        #endregion

        #region private functions
        /// <summary>
        /// Posts the pairs and turns the reply body into a dictionary with one entry per line. For
        /// example, the body "success=TRUE\nuser.id=42\n" gives success→TRUE and user.id→42.
        /// </summary>
        private Dictionary<string, string> GetResponse(Dictionary<string, string> nameValues)
        {
            string s = HttpHelper.DoHttpPost(apiUrl, nameValues);
            log.Debug("Raw Response: " + s);
            // Lines end in CR LF or LF, whatever this machine uses. Empty lines are dropped, so a
            // trailing line break adds no entry.
            var lines = s.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            var ret = new Dictionary<string, string>();
            foreach (var line in lines)
            {
                log.Debug("Response Line: " + line);
                // The limit of 2 splits only at the first '=', so "comment=a=b" yields the value
                // "a=b". Each line must contain '=', otherwise kv has one element and kv[1]
                // throws; a repeated key makes Add throw.
                var kv = line.Split(new[] { '=' }, 2);

                ret.Add(kv[0], kv[1]);
            }

            return ret;
        }

        /// <summary>
        /// Logs each ResponseError collected by ResponseBase.ParseResponse from
        /// error.code.N/error.desc.N pairs; an empty list logs nothing.
        /// </summary>
        private void DumpErrors(ResponseBase response)
        {
            foreach (var error in response.Errors)
            {
                log.Debug("Error: " + error.Code + " - " + error.Description);
            }
        }

        /// <summary>
        /// Renders the pairs as key=value joined by ", ", replacing the value with **** when the
        /// key ends in ".password" or equals "user.answer". For example, admin.password=x and
        /// domain.name=a.com become "admin.password=****, domain.name=a.com", and all other values
        /// appear in clear.
        /// </summary>
        private static string ToLogString(Dictionary<string, string> nameValues)
        {
            return String.Join(", ", nameValues.Select(kv => kv.Key + "=" + (kv.Key.EndsWith(".password") || kv.Key == "user.answer" ? "****" : kv.Value)));
        }
        #endregion
    }
}
