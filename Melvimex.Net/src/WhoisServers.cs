/*
 * Maps top-level domains to whois data, loaded from the Servers section of an ini file or else
 * fetched live. GetWhoisServer adds a leading dot to the name and returns the cached value when
 * there is one. On a miss it calls GetWhoisServerLive and caches any non-empty reply. Initialize
 * replaces the cache, and without it lookups start from an empty one.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace Melvimex.Net
{
    public class WhoisServers
    {
        private Dictionary<string, string> serverList;

        public void Initialize(string iniFile)
        {
            // The dictionary is created before the file check, so a failed call still leaves an
            // empty cache and drops earlier entries.
            this.serverList = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(iniFile) || !System.IO.File.Exists(iniFile))
            {
                throw new System.IO.FileNotFoundException("The ini file specified was invalid or does not exist",
                    new Exception("The file: " + iniFile + " was not found"));
            }
            Melvimex.IO.Ini ini = new Melvimex.IO.Ini(iniFile);
            foreach (string tld in ini.GetEntryNames("Servers"))
            {
                // Keys are stored exactly as the ini names them and compared case-sensitively, and
                // lookups always start with a dot, so only names written like .com ever match.
                serverList.Add(tld, ini.GetValue("Servers", tld).ToString());
            }
        }

        public string GetWhoisServer(string tld)
        {
            if (serverList == null)
            {
                serverList = new Dictionary<string, string>();
            }
            // A null tld throws NullReferenceException here.
            if (!tld.StartsWith("."))
            {
                tld = "." + tld;
            }
            if (serverList.ContainsKey(tld))
            {
                return serverList[tld];
            }
            else
            {
                string lookServer = GetWhoisServerLive(tld);
                if (!string.IsNullOrEmpty(lookServer))
                {
                    serverList.Add(tld, lookServer);
                    return lookServer;
                }
                return string.Empty;
            }
        }

        public string GetWhoisServerLive(string domain)
        {
            if (domain == null)
            {
                throw new ArgumentNullException();
            }

            string tld = null;
            int index = domain.LastIndexOf(".");
            // Only the last label is kept: example.com gives index 7 and tld com, while a bare com
            // has no dot and is used whole.
            if (index < 0 || index == domain.Length)
            {
                tld = domain;
            }
            else
            {
                tld = domain.Substring(index + 1);
            }

            string ret = "";
            System.Net.Sockets.Socket s = null;
            try
            {
                // Only the first resolved address is tried, on the whois port 43, by a socket of
                // that address's family (IPv4 or IPv6).
                System.Net.IPAddress address = System.Net.Dns.GetHostEntry(tld + ".whois-servers.net").AddressList[0];
                s = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                s.Connect(new System.Net.IPEndPoint(address, 43));
                s.Send(System.Text.Encoding.ASCII.GetBytes(domain + "\r\n"));

                byte[] recv_buf = new byte[1024];

                // Reads 1024-byte chunks until the server closes the connection and Receive
                // returns 0, appending each chunk as ASCII text.
                int this_receive = s.Receive(recv_buf);
                while (this_receive > 0)
                {
                    ret += System.Text.Encoding.ASCII.GetString(recv_buf, 0, this_receive);
                    this_receive = s.Receive(recv_buf);
                }
                s.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            }
            catch
            {
                // Any failure, including the DNS lookup or an empty address list, surfaces as a
                // new SocketException without the original error.
                throw new System.Net.Sockets.SocketException();
            }
            finally
            {
                // s is still null if the failure happened before the socket was created.
                if (s != null)
                {
                    s.Close();
                }
            }
            return ret;
        }
    }
}
