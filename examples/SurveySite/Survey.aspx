<%@ Page Language="C#" %>
<%@ Register Assembly="Melvimex.Survey.WebControls" Namespace="Melvimex.Survey.WebControls" TagPrefix="mx" %>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        // The survey code and who answers come from the address, e.g. Survey.aspx?code=VISIT&who=ann
        survey.SurveyCode = Request.QueryString["code"];
        survey.LookupField = "visitor";
        survey.LookupValue = Request.QueryString["who"];
        survey.SurveyCompleteUrl = "Report.aspx?code=" + Server.UrlEncode(Request.QueryString["code"]);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Survey</title></head>
<body>
    <form id="form1" runat="server">
        <mx:SurveyControl ID="survey" runat="server" />
    </form>
</body>
</html>
