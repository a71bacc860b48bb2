<%@ Page Language="C#" %>
<%@ Register Assembly="Melvimex.Survey.WebControls" Namespace="Melvimex.Survey.WebControls" TagPrefix="mx" %>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        // Report.aspx?code=VISIT for everyone, or add &who=ann for one visitor's answers.
        report.SurveyCode = Request.QueryString["code"];
        report.AnswerLookupField = Request.QueryString["who"] == null ? null : "visitor";
        report.AnswerLookupValue = Request.QueryString["who"];
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Survey report</title></head>
<body>
    <form id="form1" runat="server">
        <mx:SurveyReportControl ID="report" runat="server" />
    </form>
</body>
</html>
