/*
 * Names survey events: creation, editing, archiving, deletion and saving a response.
 */
namespace Melvimex.Survey
{
    public enum SurveyActionType {Created, Edited, Archived, Deleted, ResponseSaved}
}
