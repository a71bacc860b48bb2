/*
 * Lists survey statuses; a default-initialized status is Editing.
 */
namespace Melvimex.Survey
{
    public enum SurveyStatusType { Editing, Active, Archived, Deleted }
}
