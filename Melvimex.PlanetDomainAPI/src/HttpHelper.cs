using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using Melvimex.ExtensionMethods;

namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// Provides wrapper functions to do http gets and posts
    /// </summary>
    internal static class HttpHelper
    {
        /// <summary>
        /// Makes a HTTP POST request to the specified url and posts the supplied named-values data to it 
        /// and finally returns the response
        /// </summary>
        /// <param name="url">the URL (including the http:// or https://) to post the request to</param>
        /// <param name="namedValues">keys and values</param>
        /// <returns></returns>
        internal static string DoHttpPost(string url, Dictionary<string,string> namedValues)
        {
            // The URL must be absolute, including the scheme.
            WebRequest req = WebRequest.Create(url);
            // This callback is set on the process-wide ServicePointManager, so it affects every
            // HTTPS connection in the process. It accepts a certificate only when there are no SSL
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
            
            req.Method = "POST";

            /* build the request string */
            StringBuilder sb = new StringBuilder();
            foreach (string key in namedValues.Keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                // Only values are URL-encoded. Keys are written as they are, so they must stay
                // free of '&', '=' and spaces.
                sb.Append(String.Format("{0}={1}", key, namedValues[key].UrlEncode()));
            }

            string postData = sb.ToString();

            byte[] postArray = Encoding.UTF8.GetBytes(postData);
            req.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be the UTF-8 byte count, not the string length, because non-ASCII
            // values take more than one byte.
            req.ContentLength = postArray.Length;

            // The body has to be written and the stream closed before GetResponse is called.
            using (Stream s = req.GetRequestStream())
            {
                s.Write(postArray,0,postArray.Length);
            }

            using (WebResponse resp = req.GetResponse())
            using (StreamReader readStream = new StreamReader(resp.GetResponseStream()))
            {
                // The HTTP status is written to the console, not to the log.
                Console.WriteLine(((HttpWebResponse)resp).StatusDescription);

                return readStream.ReadToEnd();
            }
        }

        private static bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }
    }
}
