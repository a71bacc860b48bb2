/*
 * Defines an internal contract for an action run on a survey together with one of its responses.
 */
namespace Melvimex.Survey.Actions
{
    interface ISurveyAction
    {
        void PerformAction(Survey survey, Response response);
    }
}
