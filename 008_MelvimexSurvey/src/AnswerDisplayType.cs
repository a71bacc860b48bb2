namespace Melvimex.Survey
{
    /// <summary>
    /// Besides answer inputs, this includes layout markers such as PageBreak and the start and end
    /// messages.
    /// </summary>
    public enum AnswerDisplayType {GeneralMessage, DropDownList, RadioButtons, Checkboxes, Scale, MatrixScale, PageBreak, Text, TextArea, DatePicker, Numeric, FileUpload, Captcha, StartMessage, EndMessage}
}
