/*
 * Holds process-wide pluggable providers for geo-IP lookup and logging, set through public static
 * properties and read by internal helpers. Without a geo-IP provider, the client address comes
 * from the current HTTP request, and the country and region are empty strings. Without a logger,
 * the log calls do nothing.
 */
using System.Web;

namespace Melvimex.Survey.WebControls
{
    public static class SurveySettings
    {
        #region Static Variables

        private static ISurveyGeoIP geoIP;
        private static ISurveyLogger log;

        #endregion

        #region Static Properties

        /// <summary>
        /// This static field is shared by every request in the application domain, so assigning it
        /// changes lookups for all users.
        /// </summary>
        public static ISurveyGeoIP GeoIPProvider
        {
            get { return geoIP; }
            set { geoIP = value; }
        }

        public static ISurveyLogger LogProvider
        {
            get { return log; }
            set { log = value; }
        }

        #endregion

        #region Internal Properties

        internal static string IPAddress
        {
            get { return geoIP == null ? GetIPAddress() : geoIP.GetUserIP(); }
        }

        internal static string GeoCountryCode
        {
            get { return geoIP == null ? "" : geoIP.GetGeoCountry(); }
        }

        internal static string GeoRegionName
        {
            get { return geoIP == null ? "" : geoIP.GetGeoRegion(); }
        }

        #endregion

        #region Logging Methods

        internal static void LogDebug(object o)
        {
            if (log != null) log.LogDebug(o);
        }

        internal static void LogError(object o)
        {
            if (log != null) log.LogError(o);
        }

        internal static void LogInfo(object o)
        {
            if (log != null) log.LogInfo(o);
        }

        #endregion

        private static string GetIPAddress()
        {
            // This needs a current HTTP request. REMOTE_ADDR is tried first, and UserHostAddress
            // is used only when that value is null or empty.
            var ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            if (!string.IsNullOrEmpty(ip)) return ip;

            return HttpContext.Current.Request.UserHostAddress;
        }
    }
}
