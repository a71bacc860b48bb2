/*
 * Performs WHOIS lookups over TCP and parses the raw reply into a WhoisResponse. Whois holds a
 * static server list loaded from a text file by Initialize; if no list has loaded yet, WhoisLookup
 * loads the default file beside the assembly, picks the server for the domain's last label, sends
 * the query and reads until the server closes the connection. WhoisResponse either records an
 * error or scans the reply for not-found phrases and "key: value" lines. Lookup failures come back
 * as unsuccessful responses rather than as exceptions.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml.Serialization;

using Melvimex.IO;

namespace Melvimex.Net
{
    /// <summary>
    /// This handy class allows you to perform WHOIS lookups against several different types
    /// of domains.
    /// </summary>
    public static class Whois
    {
        /// <summary>
        /// The default list of servers, which ships next to this assembly.
        /// </summary>
        private const string defaultWhoisIni = "WhoisServers.txt";
        /// <summary>
        /// Shared by every lookup and replaced wholesale by each Initialize call.
        /// </summary>
        private static WhoisServers serverList;
        /// <summary>
        /// Set only after a list has loaded, so if loading throws, the next lookup tries the
        /// default file again.
        /// </summary>
        private static bool initialized;
        /// <summary>
        /// Milliseconds, applied to both sending and receiving on the socket; defaults to 60000,
        /// one minute.
        /// </summary>
        private static int serverTimeout;

        static Whois()
        {
            serverTimeout = 60000; //default to 1 minute timout
        }

        public static int ServerTimeout
        {
            get
            {
                return serverTimeout;
            }
            set
            {
                // Zero would mean an unbounded wait on the socket, so only positive values are
                // accepted.
                if (value < 1)
                {
                    throw new ArgumentException("The server timeout value cannot be less than 1 millisecond");
                }
                else
                {
                    serverTimeout = value;
                }
            }
        }

        /// <summary>
        /// Initializes this class with the default list of servers.
        /// </summary>
        public static void Initialize()
        {
            // Turns the assembly's CodeBase into a local directory and looks for WhoisServers.txt
            // there, using the path as is.
            Initialize(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Whois).Assembly.CodeBase).LocalPath), defaultWhoisIni), false);
        }

        /// <summary>
        /// Initialized this class with the serverList list you provided.
        /// </summary>
        /// <param name="iniFile">file path of an ini file</param>
        public static void Initialize(string iniFile, bool mapPath)
        {
            // With mapPath true the name goes through IOHelper.GetApplicationFilePath; otherwise
            // it is used as given. Call this before the first lookup to use a custom list, since
            // WhoisLookup loads the default only when nothing has loaded yet.
            var filePath = mapPath ? IOHelper.GetApplicationFilePath(iniFile) : iniFile;

            serverList = new WhoisServers();
            serverList.Initialize(filePath);
            initialized = true;
        }

        /// <summary>
        /// Returns complete whois info.  The domain param must be stripped of "www" & "http://".
        /// example: domain.com
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static WhoisResponse WhoisLookup(string domain)
        {
            // Placeholder reported in the error response when a failure happens before a server is
            // chosen.
            string uri = "[Unknown]";
            WhoisResponse result;

            try
            {
                if (!initialized)
                {
                    Initialize();
                }

                // The text after the last dot selects the server: example.co.uk gives uk. With no
                // dot, LastIndexOf returns -1 and the whole string is used; a null domain throws
                // and ends in the outer catch.
                int i = domain.LastIndexOf('.');
                string tld = domain.Substring(i + 1);

                //this specifies the uri to lookup
                uri = serverList.GetWhoisServer(tld);


                using (TcpClient whoisServer = new TcpClient())
                {
                    try
                    {
                        whoisServer.SendTimeout = whoisServer.ReceiveTimeout = serverTimeout;
                        // 43 is the standard WHOIS port. Connection failures return early with the
                        // socket message; any other exception falls to the outer catch.
                        whoisServer.Connect(uri, 43);
                    }
                    catch(SocketException sockEx) 
                    {
                        return new WhoisResponse(false, domain, sockEx.Message, uri);
                    }

                    // The query is terminated by CRLF as the WHOIS protocol expects; the ASCII
                    // encoding turns non-ASCII characters into '?'.
                    string domainQuery = domain + "\r\n";
                    byte[] domainQueryBytes = Encoding.ASCII.GetBytes(domainQuery.ToCharArray());
                    Stream whoisStream = whoisServer.GetStream();

                    whoisStream.Write(domainQueryBytes, 0, domainQueryBytes.Length);
                    StreamReader reader = new StreamReader(whoisServer.GetStream(), Encoding.ASCII);

                    StringBuilder responseBuilder = new StringBuilder();
                    string line = null;

                    // The server ends its reply by closing the connection, so reading runs until
                    // ReadLine returns null; lines are rejoined with the platform newline, which
                    // the parser later splits on.
                    while ((line = reader.ReadLine()) != null)
                    {
                        responseBuilder.Append(line);
                        responseBuilder.Append(Environment.NewLine);
                    }

                    //final cleanup of any open connections
                    whoisServer.Close();

                    //return the assembled response and initialize our class
                    result = new WhoisResponse(domain, responseBuilder.ToString(), uri);
                }
            }
            catch (Exception ex)
            {
                result = new WhoisResponse(false, domain, ex.Message, uri);
            }

            return result;
        }
    }

    [Serializable]
    public class WhoisResponse
    {
        private bool successful;
        private string errorMessage;
        private string domainName;
        private string createdDate;
        private string updatedDate;
        private string expiresDate;
        private string registrar;
        private string status;
        private string registrant;
        private string nameServer1;
        private string nameServer2;
        private bool isRegistered;
        private string lookupUri;
        private string whoisResponse;

        public WhoisResponse()
            : base()
        { }

        /// <summary>
        /// Error response: only domain, message and server are set, so parsed fields stay null and
        /// IsRegistered stays false.
        /// </summary>
        public WhoisResponse(bool successful, string domain, string error, string serverUri)
            : this()
        {
            this.successful = successful;
            domainName = domain;
            errorMessage = error;
            lookupUri = serverUri;
        }

        public WhoisResponse(string domain, string responseData, string serverUri)
        {
            domainName = domain;
            lookupUri = serverUri;
            whoisResponse = responseData;
            var lowerData = responseData.ToLower();
            // A domain counts as registered unless one of these lower-cased phrases appears
            // anywhere, so an empty reply also counts as registered.
            isRegistered = (lowerData.IndexOf("no match.") < 0 &&
                           lowerData.IndexOf("no match for ") < 0 &&
                           lowerData.IndexOf("not found") < 0 &&
                           lowerData.IndexOf("no data found") < 0 &&
                           lowerData.IndexOf("220 available") < 0);

            // Splits on Environment.NewLine, matching how WhoisLookup joined the lines; empty
            // entries are dropped.
            foreach (var line in responseData.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                var trimLine = line.Trim();
                // Needs a colon after at least one character, so lines with no colon or a leading
                // colon are skipped. Only the first colon splits: "  Name Server: ns1.example.com"
                // gives key "name server" and value "ns1.example.com", and any later colons stay
                // in the value.
                if (trimLine.IndexOf(':') > 0)
                {
                    var key = trimLine.Substring(0, trimLine.IndexOf(':')).Trim().ToLower();
                    var value = trimLine.Substring(trimLine.IndexOf(':') + 1).Trim();

                    // A key that repeats overwrites the earlier value, so the last occurrence
                    // wins.
                    switch (key)
                    {
                        case "created on":
                        case "domain_dateregistered":
                        case "creation date":
                            createdDate = value;
                            break;
                        case "last updated on":
                        case "domain_datelastmodified":
                        case "updated date":
                        case "last modified":
                            updatedDate = value;
                            break;
                        case "domain_datebilleduntil":
                        case "expiration date":
                            expiresDate = value;
                            break;
                        case "sponsoring registrar":
                        case "registrar_name":
                        case "registrar":
                        case "registrar name":
                            registrar = value;
                            break;
                        case "registrant name":
                        case "registrant_contact_name":
                        case "registrant":
                            registrant = value;
                            break;
                        case "domain status":
                        case "query_status":
                        case "status":
                            status = value;
                            break;
                        case "name server":
                            // The first name server fills slot 1 and each later one overwrites
                            // slot 2, so with three such lines slot 2 holds the third.
                            if (String.IsNullOrEmpty(nameServer1))
                            {
                                nameServer1 = value;
                            }
                            else
                            {
                                nameServer2 = value;
                            }
                            break;
                        case "ns_name_01":
                            nameServer1 = value;
                            break;
                        case "ns_name_02":
                            nameServer2 = value;
                            break;
                    }
                }
                // Set for each line left after the split, so a reply with no such lines leaves
                // Successful false.
                successful = true;
            }
        }

        public bool Successful { get { return successful; } set { successful = value; } }
        public string ErrorMessage { get { return errorMessage; } set { errorMessage = value; } }

        public string DomainName { get { return domainName; } set { domainName = value; } }
        public string CreatedDate { get { return createdDate; } set { createdDate = value; } }
        public string UpdatedDate { get { return updatedDate; } set { updatedDate = value; } }
        public string ExpiresDate { get { return expiresDate; } set { expiresDate = value; } }
        public string Registrar { get { return registrar; } set { registrar = value; } }
        public string Registrant { get { return registrant; } set { registrant = value; } }
        public string NameServer1 { get { return nameServer1; } set { nameServer1 = value; } }
        public string NameServer2 { get { return nameServer2; } set { nameServer2 = value; } }
        public bool IsRegistered { get { return isRegistered; } set { isRegistered = value; } }
        public string LookupUri { get { return lookupUri; } set { lookupUri = value; } }
        
        public string WhoisResponseData { get { return whoisResponse; } set { whoisResponse = value; } }

        /// <summary>
        /// Includes only selected fields; the dates, the name servers and the raw reply are left
        /// out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            //build all the properties of this class into a nice pretty string for display
            sb.Append(String.Format("WHOIS Result for: {0}{1}", domainName, Environment.NewLine));
            sb.Append(String.Format("Lookup Successful: {0}{1}", Successful, Environment.NewLine));
            sb.Append(String.Format("Error Message: {0}{1}", ErrorMessage, Environment.NewLine));
            sb.Append(String.Format("Is Registered: {0}{1}", IsRegistered, Environment.NewLine));
            sb.Append(String.Format("Registrar: {0}{1}", Registrar, Environment.NewLine));
            sb.Append(String.Format("Registrant: {0}{1}", Registrant, Environment.NewLine));
            sb.Append(String.Format("Status: {0}{1}", status, Environment.NewLine));
            sb.Append(String.Format("Whois Server Used: {0}{1}", LookupUri, Environment.NewLine));

            return sb.ToString();
        }
    }
}
