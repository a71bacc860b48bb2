/*
 * Declares a contract taking any object at error, debug or info level, leaving formatting and
 * storage of each entry to implementers.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Melvimex.Survey.WebControls
{
    public interface ISurveyLogger
    {
        void LogError(object o);
        void LogDebug(object o);
        void LogInfo(object o);
    }
}
