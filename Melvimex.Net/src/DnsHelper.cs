/*
 * Creates and queries records on a Windows DNS server through WMI in the root\MicrosoftDNS
 * namespace, with the server name and credentials held in static fields shared by every call. Each
 * operation builds a fresh ManagementScope and connects it, then either invokes a static WMI
 * method on a MicrosoftDNS class or runs a WQL query. The create methods turn any exception into a
 * DnsResponse carrying its message, ZoneExists turns one into false, and the query, list and
 * delete methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Melvimex.Net
{
    public static class DnsHelper
    {
        /// <summary>
        /// Server name sent as DnsServerName by every record-creation call; it stays in step with
        /// managementPath only when changed through the DnsServer setter.
        /// </summary>
        private static string dnsServer;
        /// <summary>
        /// Credentials are sent only when both user name and password are non-empty; otherwise the
        /// scope connects with the identity of the current process.
        /// </summary>
        private static string dnsUserName;
        private static string dnsPassword;
        /// <summary>
        /// WMI namespace path derived from the server name, e.g. server "dns01" gives
        /// \\dns01\root\MicrosoftDNS.
        /// </summary>
        private static string managementPath;

        static DnsHelper()
        {
            // dns server to query
            dnsServer = "localhost";
            dnsUserName = null;
            dnsPassword = null;
            managementPath = @"\\localhost\root\MicrosoftDNS";
        }

        public static string DnsServer
        {
            get
            {
                return dnsServer;
            }
            set
            {
                dnsServer = value;
                // Rebuilds the path so that scopes created later target the new server.
                managementPath = @"\\" + value + @"\root\MicrosoftDNS";
            }
        }

        /// <summary>
        /// Binds a WMI class name such as MicrosoftDNS_AType to a freshly connected scope, so
        /// callers can fetch its method parameters and invoke its static methods.
        /// </summary>
        private static ManagementClass Connect(string path)
        {
            ManagementScope scope = ConnectScope();
          
            ManagementPath p = new ManagementPath(path);
            return new ManagementClass(scope, p, null);
        }

        /// <summary>
        /// Connects eagerly, so an unreachable server or rejected credentials throw here rather
        /// than at the first query or method call.
        /// </summary>
        private static ManagementScope ConnectScope()
        {
            ManagementScope scope;

            if (!String.IsNullOrEmpty(dnsUserName) && !String.IsNullOrEmpty(dnsPassword))
            {

                ConnectionOptions options = new ConnectionOptions();
                options.Username = dnsUserName;
                options.Password = dnsPassword;

                scope = new ManagementScope(managementPath, options);

            }
            else
            {
                scope = new ManagementScope(managementPath);
            }


            if (!scope.IsConnected) {
                scope.Connect();
            }

            return scope;
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted WQL string literal. Backslashes are doubled
        /// before quotes are escaped; in the other order the backslash added in front of a quote
        /// would be doubled as well. Example: it's\x becomes it\'s\\x.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (value == null)
            {
                return null;
            }

            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Runs a raw WQL query against the configured namespace, so any values embedded in it must
        /// be escaped by the caller. The scope is built the same way ConnectScope builds it.
        /// </summary>
        public static ManagementObjectCollection QueryDNS(string query)
        {
            ManagementScope scope;

            if (!String.IsNullOrEmpty(dnsUserName) && !String.IsNullOrEmpty(dnsPassword))
            {

                ConnectionOptions options = new ConnectionOptions();
                options.Username = dnsUserName;
                options.Password = dnsPassword;
                scope = new ManagementScope(managementPath, options);

            }
            else
            {
                scope = new ManagementScope(managementPath);
            }


            if (!scope.IsConnected)
            {
                scope.Connect();
            }

            ManagementObjectSearcher s = new ManagementObjectSearcher(scope, new ObjectQuery(query));
            s.Scope = scope;
            return s.Get();
        }

        /// <summary>
        /// Reports whether any zone row has the given ContainerName. Every exception, including a
        /// failed connection, yields false, so an unreachable server looks the same as a missing
        /// zone.
        /// </summary>
        public static bool ZoneExists(string domain)
        {
            try
            {
                ManagementObjectCollection queryObj = QueryDNS("Select * From MicrosoftDNS_ZONE where ContainerName='" + EscapeWql(domain) + "'");
                foreach (ManagementObject mo in queryObj)
                {
                    return true;
                }
                return false;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Invokes the static CreateZone method with the zone name; the result wraps the WMI output
        /// parameters, or the exception message if connecting or invoking fails.
        /// </summary>
        public static DnsResponse CreateZone(string domain)
        {
            try
            {
                ManagementClass s = Connect("MicrosoftDNS_Zone");
                ManagementBaseObject inParams = s.GetMethodParameters("CreateZone");
                inParams["ZoneName"] = domain;
                inParams["ZoneType"] = 0; //0 means primary zone, see http://msdn2.microsoft.com/en-us/library/ms682009(VS.85).aspx
                inParams["DsIntegrated"] = "FALSE";

                ManagementBaseObject outparams = s.InvokeMethod("CreateZone", inParams, null);
                return new DnsResponse(outparams);
            }
            catch (Exception ex)
            {
                return new DnsResponse(ex.Message);
            }
        }

        /// <summary>
        /// Uses the zone name as the owner name, so the A record sits at the zone apex.
        /// </summary>
        public static DnsResponse CreateARecord(string domain, string ipAddress)
        {
            return CreateARecord(domain, domain, ipAddress);
        }

        /// <summary>
        /// Creates an A record in zone domain, passing subDomain unchanged as the owner name,
        /// unlike the CNAME method, which builds the owner name itself.
        /// </summary>
        public static DnsResponse CreateARecord(string domain, string subDomain, string ipAddress)
        {
            try
            {
                ManagementClass s = Connect("MicrosoftDNS_AType");
                ManagementBaseObject inParams = s.GetMethodParameters("CreateInstanceFromPropertyData");
                inParams["DnsServerName"] = dnsServer;
                inParams["ContainerName"] = domain;
                inParams["OwnerName"] = subDomain;
                inParams["IPAddress"] = ipAddress;
                // TTL is in seconds, so every record created by this class carries a one-hour
                // lifetime.
                inParams["TTL"] = "3600";

                ManagementBaseObject outparams = s.InvokeMethod("CreateInstanceFromPropertyData", inParams, null);
                return new DnsResponse(outparams);
            }
            catch (Exception ex)
            {
                return new DnsResponse(ex.Message);
            }
        }

        /// <summary>
        /// The zone name serves as the target, so the alias points at the zone apex.
        /// </summary>
        public static DnsResponse CreateCNAMERecord(string cName, string domain)
        {
            return CreateCNAMERecord(cName, domain, domain);
        }

        public static DnsResponse CreateCNAMERecord(string cName, string domain, string target)
        {
            
            try
            {
                ManagementClass s = Connect("MicrosoftDNS_CNAMEType");
                ManagementBaseObject inParams = s.GetMethodParameters("CreateInstanceFromPropertyData");
                inParams["DnsServerName"] = dnsServer;
                inParams["ContainerName"] = domain;
                inParams["PrimaryName"] = target;
                inParams["OwnerName"] = cName + "." + domain;
                inParams["TTL"] = "3600";

                ManagementBaseObject outparams = s.InvokeMethod("CreateInstanceFromPropertyData", inParams, null);
                return new DnsResponse(outparams);
            }
            catch (Exception ex)
            {
                return new DnsResponse(ex.Message);
            }
        }

        public static DnsResponse CreateMXRecord(string domain, string mx)
        {

            try
            {
                ManagementClass s = Connect("MicrosoftDNS_MXType");
                ManagementBaseObject inParams = s.GetMethodParameters("CreateInstanceFromPropertyData");
                inParams["DnsServerName"] = dnsServer;
                inParams["ContainerName"] = domain;
                inParams["OwnerName"] = domain;
                inParams["MailExchange"] = mx;
                // Fixed preference 0, so every MX record added this way has the same priority.
                inParams["Preference"] = "0";
                inParams["TTL"] = "3600";

                ManagementBaseObject outparams = s.InvokeMethod("CreateInstanceFromPropertyData", inParams, null);
                return new DnsResponse(outparams);
            }
            catch (Exception ex)
            {
                return new DnsResponse(ex.Message);
            }
        }

        /// <summary>
        /// Adds a TXT record at the zone apex whose text is txt.
        /// </summary>
        public static DnsResponse CreateTxtRecord(string domain, string txt)
        {
            try
            {
                ManagementClass s = Connect(@"MicrosoftDNS_TXTType");
                ManagementBaseObject inParams = s.GetMethodParameters("CreateInstanceFromPropertyData");
                inParams["DnsServerName"] = dnsServer;
                inParams["ContainerName"] = domain;
                inParams["OwnerName"] = domain;
                inParams["DescriptiveText"] = txt;
                inParams["TTL"] = "3600";

                ManagementBaseObject outparams = s.InvokeMethod("CreateInstanceFromPropertyData", inParams, null);
                return new DnsResponse(outparams);
            }
            catch (Exception ex)
            {
                return new DnsResponse(ex.Message);
            }
        }
        /// <summary>
        /// Creates an SRV record whose owner name is srvHost as given and whose target is srvData;
        /// only name, target and TTL are set here, with no priority, weight or port.
        /// </summary>
        public static DnsResponse CreateSrvRecord(string domain, string srvHost, string srvData)
        {
            try
            {
                ManagementClass s = Connect(@"MicrosoftDNS_SRVType");
                ManagementBaseObject inParams = s.GetMethodParameters("CreateInstanceFromPropertyData");
                inParams["DnsServerName"] = dnsServer;
                inParams["ContainerName"] = domain;

                inParams["OwnerName"] = srvHost;
                inParams["SRVDomainName"] = srvData;
                inParams["TTL"] = "3600";

                ManagementBaseObject outparams = s.InvokeMethod("CreateInstanceFromPropertyData", inParams, null);
                return new DnsResponse(outparams);
            }
            catch (Exception ex)
            {
                return new DnsResponse(ex.Message);
            }
        }
        
        /// <summary>
        /// Returns the owner names of the CNAME rows whose DomainName matches; connection and query
        /// failures propagate as exceptions rather than as a DnsResponse.
        /// </summary>
        public static List<string> ListCNames(string domainName)
        {
            ManagementScope scope = ConnectScope();

            string Wquery = String.Format("SELECT * FROM MicrosoftDNS_CNAMEType WHERE DomainName='{0}'", EscapeWql(domainName));
            ManagementObjectSearcher s = new ManagementObjectSearcher(scope, new ObjectQuery(Wquery));
            ManagementObjectCollection col = s.Get();

            List<string> cNames = new List<string>();

            foreach (ManagementObject o in col)
            {
                cNames.Add(o["OwnerName"].ToString());
            }

            return cNames;
        }

        /// <summary>
        /// Deletes every CNAME row returned for domainName and returns the owner names it handled.
        /// </summary>
        public static List<string> DeleteCNames(string domainName)
        {
            ManagementScope scope = ConnectScope();

            string Wquery = String.Format("SELECT * FROM MicrosoftDNS_CNAMEType WHERE DomainName='{0}'", EscapeWql(domainName));
            ManagementObjectSearcher s = new ManagementObjectSearcher(scope, new ObjectQuery(Wquery));
            ManagementObjectCollection col = s.Get();

            List<string> cNames = new List<string>();

            foreach (ManagementObject o in col)
            {

                // The name is recorded before Delete; if a deletion throws, the exception
                // propagates and the records removed before it stay deleted.
                cNames.Add(o["OwnerName"].ToString());

                o.Delete();
            }

            return cNames;
        }

      

    }

    /// <summary>
    /// Outcome of a create call: either the WMI output parameters or an exception message.
    /// </summary>
    public struct DnsResponse
    {
        public bool HadErrors;
        public string Message;
        public ManagementBaseObject OutParams;

        public DnsResponse(bool hadErrors)
        {
            HadErrors = hadErrors;
            Message = String.Empty;
            OutParams = null;
        }

        public DnsResponse(string error)
        {
            HadErrors = true;
            Message = error;
            OutParams = null;
        }

        /// <summary>
        /// HadErrors false here only means no exception was thrown; any return value the WMI method
        /// reports stays inside OutParams and is not examined.
        /// </summary>
        public DnsResponse(ManagementBaseObject outParams)
        {
            HadErrors = false;
            Message = String.Empty;
            OutParams = outParams;
        }

        public override string ToString()
        {
            return "Had Errors: " + HadErrors + Environment.NewLine + "Message: " + Message;
        }
    }
}
