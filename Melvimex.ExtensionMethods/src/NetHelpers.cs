namespace Melvimex.ExtensionMethods
{
    using System;
    using System.Net;

    /// <summary>
    /// Holds helper methods for interacting with network functions.
    /// </summary>
    public static class NetHelpers
    {
        /// <summary>
        /// The signature matches Dns.GetHostEntry(string) so the lookup can be started through
        /// BeginInvoke.
        /// </summary>
        private delegate IPHostEntry GetHostEntryHandler(string ip);

        public static string GetReverseDNS(this IPAddress ip, int timeout)
        {
            // A null address throws here, outside the try block of the string overload.
            return GetReverseDNS(ip.ToString(), timeout);
        }

        /// <summary>
        /// Gets the reverse DNS name of the IP address provided. Times out if it takes longer than the timeout value provided to return. If it times out, the IP address is returned.
        /// </summary>
        /// <param name="ip">The IP address.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>The reverse DNS name or the IP address is returned.</returns>
        public static string GetReverseDNS(string ip, int timeout)
        {
            try
            {
                // Create a delegate and an asynchronous operation with the passed timeout
                GetHostEntryHandler func = new GetHostEntryHandler(Dns.GetHostEntry);
                // The lookup runs asynchronously so the caller waits at most timeout milliseconds;
                // a value of -1 waits indefinitely. On timeout the address string itself is
                // returned.
                IAsyncResult result = func.BeginInvoke(ip, null, null);

                // Wait for results
                if (result.AsyncWaitHandle.WaitOne(timeout, false))
                {
                    // EndInvoke rethrows any lookup failure, which the catch turns into returning
                    // the address string.
                    return func.EndInvoke(result).HostName;
                }

                // If timeout reached or an exception occurred return IP string value
                return ip;
            }
            catch (Exception)
            {
                return ip;
            }
        }
    }
}
