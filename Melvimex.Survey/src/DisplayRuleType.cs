/*
 * Lists three kinds of display rule; MustDisplayIf is the zero default.
 */
namespace Melvimex.Survey
{
    public enum DisplayRuleType {MustDisplayIf, DoNotDisplayIf, OnlyDisplayIf}
}
