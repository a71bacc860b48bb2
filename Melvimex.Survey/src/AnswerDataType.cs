/*
 * Names the kind of data an answer carries; None is the default value.
 */
namespace Melvimex.Survey
{
    public enum AnswerDataType { None, Image, File }
}
