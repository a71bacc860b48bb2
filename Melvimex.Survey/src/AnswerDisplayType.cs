namespace Melvimex.Survey
{
    /// <summary>
    /// Besides answer inputs, this includes layout markers such as PageBreak and the start and end
    /// messages. The value is stored, so new kinds are added at the end.
    /// </summary>
    public enum AnswerDisplayType {GeneralMessage, DropDownList, RadioButtons, Checkboxes, Scale, MatrixScale, PageBreak, Text, TextArea, DatePicker, Numeric, FileUpload, Captcha, StartMessage, EndMessage, Hidden, Markup, Instructions, ImageCaption, Image, MultimediaContent}
}
