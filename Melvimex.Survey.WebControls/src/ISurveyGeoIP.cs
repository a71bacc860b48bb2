/*
 * Declares a contract of three parameterless string lookups for country, region and client IP,
 * leaving the source of each value to implementers.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Melvimex.Survey.WebControls
{
    public interface ISurveyGeoIP
    {
        string GetGeoCountry();
        string GetGeoRegion();
        string GetUserIP();
    }
}
