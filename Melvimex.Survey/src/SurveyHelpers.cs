/*
 * Wraps a LINQ to SQL data context for survey storage in three static groups. Admin creates,
 * reads, updates and deletes surveys, questions, answers and actions. Runtime finds active surveys
 * and saves a respondent's response and its answers. Reports builds a report from a survey,
 * optionally narrowed to one respondent. Every method opens its own context through GetDbContext,
 * so no tracked entities are shared between calls and each write is committed by its own
 * SubmitChanges; the one shared state is the connection string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using System.Data.Linq;
using Melvimex.ExtensionMethods;

namespace Melvimex.Survey
{
    public static class SurveyHelpers
    {
        /// <summary>
        /// Stays null until the setter is called; GetDbContext treats null and empty alike.
        /// </summary>
        private static string connectionString;

        /// <summary>
        /// Set this if this assembly is referenced from an environment other 
        /// than a web application
        /// </summary>
        public static string ConnectionString
        {
            set { connectionString = value; }
        }

        /// <summary>
        /// Builds a new context on every call, using the parameterless constructor when no
        /// connection string has been set and the stored string otherwise.
        /// </summary>
        private static DatabaseDataContext GetDbContext()
        {
            return string.IsNullOrEmpty(connectionString) ? new DatabaseDataContext() : new DatabaseDataContext(connectionString);
        }

        /// <summary>
        /// Only the Runtime methods write debug messages to this logger.
        /// </summary>
        private static Logger log = LogManager.GetCurrentClassLogger();

        public static class Admin
        {
            /// <summary>
            /// Returns one page of surveys plus the total match count. A survey matches if its
            /// Website equals a non-empty website, or if keywords are given and every keyword
            /// occurs in its Description, or every one occurs in its SurveyCode, or every one
            /// occurs in its Title. With an empty website and no keywords nothing matches, so the
            /// page is empty. Example: skip 10, take 5 and 23 matches give TotalRecords 23 and
            /// matches 11 to 15.
            /// </summary>
            public static ListResponseInfo<Survey> SelectSurveys(int skip, int take, string website, params string[] keywords)
            {
                var output = new ListResponseInfo<Survey>();
                var db = GetDbContext();
                var query = from q in db.Surveys select q;
                // ToList loads every survey row before filtering, so the predicate runs in memory
                // with ordinal, case-sensitive string Contains rather than in SQL.
                var result = query.ToList().Where(d => 
                        ((!string.IsNullOrEmpty(website) && d.Website == website) || 
                            (keywords != null && keywords.Length > 0 && 
                                ((d.Description != null && keywords.All(s => d.Description.Contains(s))) || 
                                    keywords.All(s => d.SurveyCode.Contains(s)) || 
                                    keywords.All(s => d.Title.Contains(s))))));
                // Counted before Skip and Take, so TotalRecords is the full match count, not the
                // page size.
                output.TotalRecords = result.Count();
                output.Items = result.Skip(skip).Take(take).ToList();
                return output;
            }

            /// <summary>
            /// Looks up by code alone, ignoring website and status; if the code exists on several
            /// websites, the first row returned wins.
            /// </summary>
            public static ResponseInfo<Survey> SelectSingleSurvey(string surveyCode)
            {
                var db = GetDbContext();
                var result = db.Surveys.Where(s => s.SurveyCode == surveyCode).FirstOrDefault();
                if (result == null) return new ResponseInfo<Survey>(String.Format("The survey '{0}' was not found in the database", surveyCode));
                return new ResponseInfo<Survey>(result);
            }

            /// <summary>
            /// Inserts a survey, generating a code of codeLength characters when none is given. A
            /// supplied code is rejected only if the same code already exists for the same Website,
            /// so one code may appear on different websites. DateCreated is always overwritten with
            /// local time before the insert.
            /// </summary>
            public static ResponseInfo<Survey> InsertSurvey(Survey survey, int codeLength)
            {
                var db = GetDbContext();
                if (string.IsNullOrEmpty(survey.SurveyCode)) survey.SurveyCode = CreateSurveyCode(codeLength, db);
                else
                {
                    if (db.Surveys.Where(s => s.SurveyCode == survey.SurveyCode && s.Website == survey.Website).FirstOrDefault() != null)
                        return new ResponseInfo<Survey>(String.Format("A survey with the code '{0}' already exists, please enter a different survey code and try again.", survey.SurveyCode));
                }
                survey.DateCreated = DateTime.Now;
                db.Surveys.InsertOnSubmit(survey);
                db.SubmitChanges();
                return new ResponseInfo<Survey>(survey);
            }

            /// <summary>
            /// Draws a random alphanumeric code and calls itself again until no survey on any
            /// website has that code; each attempt costs one query.
            /// </summary>
            private static string CreateSurveyCode(int length, DatabaseDataContext db)
            {
                var code = Melvimex.Utils.PasswordHelper.GenerateAlphaNumericCode(length);
                var survey = db.Surveys.Where(s => s.SurveyCode == code).FirstOrDefault();
                if (survey == null) return code;
                return CreateSurveyCode(length, db);
            }

            /// <summary>
            /// Finds the stored survey by code and website, then copies the incoming values onto it
            /// while excluding the key, the child collections and SurveyStatus. Because the lookup
            /// requires equal SurveyCode and Website, this method cannot change either of them.
            /// </summary>
            public static ResponseInfo<Survey> UpdateSurvey(Survey survey)
            {
                var db = GetDbContext();
                var result = db.Surveys.Where(s => s.SurveyCode == survey.SurveyCode && s.Website == survey.Website).FirstOrDefault();
                if (result == null) return new ResponseInfo<Survey>(String.Format("The survey '{0}' could not be found in the database", survey.SurveyCode));
                result.CopyPropertiesFrom(survey, "ID", "Questions", "Responses", "SurveyActions", "Pages", "SurveyStatus");
                db.SubmitChanges();
                return new ResponseInfo<Survey>(result);
            }

            /// <summary>
            /// The returned ResponseInfo holds the deleted entity as it was loaded.
            /// </summary>
            public static ResponseInfo<Survey> DeleteSurvey(Survey survey)
            {
                var db = GetDbContext();
                var result = db.Surveys.Where(s => s.SurveyCode == survey.SurveyCode && s.Website == survey.Website).FirstOrDefault();
                if (result == null) return new ResponseInfo<Survey>(String.Format("The survey '{0}' could not be found in the database", survey.SurveyCode));
                db.Surveys.DeleteOnSubmit(result);
                db.SubmitChanges();
                return new ResponseInfo<Survey>(result);
            }

            /// <summary>
            /// Inserts the question as given, with no lookup or duplicate check, and returns the
            /// same instance that was passed in.
            /// </summary>
            public static ResponseInfo<Question> InsertQuestion(Question question)
            {
                var db = GetDbContext();
                db.Questions.InsertOnSubmit(question);
                db.SubmitChanges();
                return new ResponseInfo<Question>(question);
            }

            public static ResponseInfo<Question> UpdateQuestion(Question question)
            {
                var db = GetDbContext();
                // Matching on SurveyID as well as ID means a question is found only under the
                // survey the caller names.
                var result = db.Questions.Where(q => q.ID == question.ID && q.SurveyID == question.SurveyID).FirstOrDefault();
                if (result == null) return new ResponseInfo<Question>("The question could not be found in the database");
                result.CopyPropertiesFrom(question , "ID", "SurveyID", "QuestionAnswers", "QuestionDisplayRules", "ResponseAnswers", "Survey");
                db.SubmitChanges();
                return new ResponseInfo<Question>(result);
            }

            public static ResponseInfo<Question> DeleteQuestion(Question question)
            {
                var db = GetDbContext();
                var result = db.Questions.Where(q => q.ID == question.ID && q.SurveyID == question.SurveyID).FirstOrDefault();
                if(result == null) return new ResponseInfo<Question>("The question could not be found in the database");
                db.Questions.DeleteOnSubmit(result);
                db.SubmitChanges();
                return new ResponseInfo<Question>(result);
            }

            /// <summary>
            /// Inserts as given, with no check that the parent question exists beyond what the
            /// database enforces.
            /// </summary>
            public static ResponseInfo<QuestionAnswer> InsertAnswer(QuestionAnswer answer)
            {
                var db = GetDbContext();
                db.QuestionAnswers.InsertOnSubmit(answer);
                db.SubmitChanges();
                return new ResponseInfo<QuestionAnswer>(answer);
            }

            public static ResponseInfo<QuestionAnswer> UpdateAnswer(QuestionAnswer answer)
            {
                var db = GetDbContext();
                // The QuestionID match ties the answer to the caller's question, so a correct ID
                // under a different question gives the not-found message.
                var result = db.QuestionAnswers.Where(a => a.ID == answer.ID && a.QuestionID == answer.QuestionID).FirstOrDefault();
                if (result == null) return new ResponseInfo<QuestionAnswer>("The answer was not found in the database");
                result.CopyPropertiesFrom(answer, "ID", "QuestionID", "Question");
                db.SubmitChanges();
                return new ResponseInfo<QuestionAnswer>(result);
            }

            public static ResponseInfo<QuestionAnswer> DeleteAnswer(QuestionAnswer answer)
            {
                var db = GetDbContext();
                var result = db.QuestionAnswers.Where(a => a.ID == answer.ID && a.QuestionID == answer.QuestionID).FirstOrDefault();
                if (result == null) return new ResponseInfo<QuestionAnswer>("The answer was not found in the database");
                db.QuestionAnswers.DeleteOnSubmit(result);
                db.SubmitChanges();
                return new ResponseInfo<QuestionAnswer>(result);
            }

            /// <summary>
            /// Inserts the action as given and returns the same instance.
            /// </summary>
            public static ResponseInfo<SurveyAction> InsertAction(SurveyAction action)
            {
                var db = GetDbContext();
                db.SurveyActions.InsertOnSubmit(action);
                db.SubmitChanges();
                return new ResponseInfo<SurveyAction>(action);
            }

            public static ResponseInfo<SurveyAction> Updateaction(SurveyAction action)
            {
                var db = GetDbContext();
                // As with questions and answers, both the ID and the parent SurveyID must match.
                var result = db.SurveyActions.Where(a => a.ID == action.ID && a.SurveyID == action.SurveyID).FirstOrDefault();
                if (result == null) return new ResponseInfo<SurveyAction>("The action was not found in the database");
                result.CopyPropertiesFrom(action, "ID", "SurveyID", "Survey");
                db.SubmitChanges();
                return new ResponseInfo<SurveyAction>(result);
            }

            public static ResponseInfo<SurveyAction> Deleteaction(SurveyAction action)
            {
                var db = GetDbContext();
                var result = db.SurveyActions.Where(a => a.ID == action.ID && a.SurveyID == action.SurveyID).FirstOrDefault();
                if (result == null) return new ResponseInfo<SurveyAction>("The action was not found in the database");
                db.SurveyActions.DeleteOnSubmit(result);
                db.SubmitChanges();
                return new ResponseInfo<SurveyAction>(result);
            }
        }

        public static class Runtime
        {
            /// <summary>
            /// Returns null both when no active survey has the code and when this respondent has no
            /// stored response.
            /// </summary>
            public static Response GetResponse(string surveyCode, string lookupField, string lookupValue)
            {
                var survey = GetSurvey(surveyCode);
                if (survey == null) return null;
                var db = GetDbContext();
                return db.Responses.Where(r => r.SurveyID == survey.ID && r.LookupField == lookupField && r.LookupValue == lookupValue).FirstOrDefault();
            }

            /// <summary>
            /// Any SurveyStatusType other than Active gives null.
            /// </summary>
            public static Survey GetSurvey(string surveyCode)
            {             
                var db = GetDbContext();
                return db.Surveys.Where(s => s.SurveyCode == surveyCode && s.SurveyStatusType == (int)SurveyStatusType.Active).FirstOrDefault();
            }

            /// <summary>
            /// Upserts the response identified by SurveyID, LookupField and LookupValue, then
            /// upserts each answer. A new response is submitted first so its generated ID is known
            /// before the answers are stamped with it. An existing response only has DateEdited
            /// updated, and the incoming object's other values are not copied to it. The method
            /// returns the response re-read from a new context.
            /// </summary>
            public static Response SaveResponse(Response response, List<ResponseAnswer> answers)
            {
                var db = GetDbContext();
                var dbResponse = db.Responses.Where(r => r.SurveyID == response.SurveyID && r.LookupField == response.LookupField && r.LookupValue == response.LookupValue).FirstOrDefault();
                if (dbResponse == null)
                {
                    log.Debug("Inserting a new response..");
                    response.DateStarted = DateTime.Now;
                    response.DateEdited = DateTime.Now;
                    db.Responses.InsertOnSubmit(response);
                    db.SubmitChanges();
                    // After the insert, the passed object is the tracked entity and carries the ID
                    // the answers need.
                    dbResponse = response;
                }
                else
                {
                    log.Debug("Updating an existing response..");
                    dbResponse.DateEdited = DateTime.Now;
                    db.SubmitChanges();
                }

                log.Debug("Response ID: " + dbResponse.ID);

                // A null list throws here, while an empty list simply returns the re-read
                // response.
                foreach (var a in answers)
                {
                    a.ResponseID = dbResponse.ID;
                    // Each answer is saved in its own context and transaction, so a failure
                    // partway leaves the earlier answers stored.
                    SaveResponseAnswer(a);
                }

                log.Debug("Save response complete, returning re-queried data..");
                // A second context is used so the returned entity is loaded from the database
                // rather than from the first context's identity cache.
                var db2 = GetDbContext();
                return db2.Responses.Where(r => r.SurveyID == response.SurveyID && r.LookupField == response.LookupField && r.LookupValue == response.LookupValue).FirstOrDefault();
            }
            /// <summary>
            /// Uses the same three-part key as SaveResponse and does nothing if no such response
            /// exists. Calling it again overwrites the earlier completion time.
            /// </summary>
            public static void MarkSurveyComplete(Response response)
            {
                var db = SurveyHelpers.GetDbContext();
                var dbResponse = db.Responses.Where(r => r.SurveyID == response.SurveyID && r.LookupField == response.LookupField && r.LookupValue == response.LookupValue).FirstOrDefault();
                if (dbResponse == null) return;
                dbResponse.DateCompleted = DateTime.Now;
                db.SubmitChanges();
            }
            /// <summary>
            /// Upserts one answer keyed by QuestionID and ResponseID, so through this path a
            /// response keeps one answer per question. On update, only the value and data fields
            /// are copied; the ID links stay as stored.
            /// </summary>
            public static void SaveResponseAnswer(ResponseAnswer answer)
            {
                var db = GetDbContext();
                var dbAnswer = db.ResponseAnswers.Where(a => a.QuestionID == answer.QuestionID && a.ResponseID == answer.ResponseID).FirstOrDefault();
                if (dbAnswer != null)
                {
                    log.Debug("Updating an existing answer..");
                    dbAnswer.AnswerValue = answer.AnswerValue;
                    dbAnswer.DataType = answer.DataType;
                    dbAnswer.OtherValue = answer.OtherValue;
                    dbAnswer.ResponseDataType = answer.ResponseDataType;
                    dbAnswer.ResponseDataVersion = answer.ResponseDataVersion;
                    dbAnswer.ResponseDataXml = answer.ResponseDataXml;
                }
                else
                {
                    log.Debug("Inserting a new answer..");
                    db.ResponseAnswers.InsertOnSubmit(answer);
                }

                db.SubmitChanges();
            }
        }

        public static class Reports
        {
            /// <summary>
            /// Loads a survey by code, whatever its status, and returns its report, or null if the
            /// code is not found. When both lookup arguments are set, responses from other
            /// respondents and their answers are removed from the loaded collections before the
            /// report is built. NumberOfResponses then counts only the responses left, and that
            /// branch calls no SubmitChanges.
            /// </summary>
            public static SurveyReport GetSurveyReport(string surveyCode, string answerLookupField, string answerLookupValue)
            {
                var db = GetDbContext();
                var survey = db.Surveys.Where(s => s.SurveyCode == surveyCode).FirstOrDefault();
                if (survey == null) return null;

                if (!string.IsNullOrEmpty(answerLookupField) && 
                    !string.IsNullOrEmpty(answerLookupValue))
                {
                    // ToList takes a snapshot so the collection can be changed while looping.
                    // Example: three responses with one match leave two to remove, and
                    // NumberOfResponses becomes 1.
                    var responsesToRemove = survey.Responses.Where(r => r.LookupValue != answerLookupValue || r.LookupField != answerLookupField).ToList();
                    foreach (var response in responsesToRemove)
                    {
                        survey.Responses.Remove(response);
                        foreach (var q in survey.Questions)
                        {
                            // For each question, the answer linked to the removed response is
                            // dropped so the report's answer totals agree with the remaining
                            // responses.
                            var answer = q.ResponseAnswers.Where(a => a.ResponseID == response.ID).FirstOrDefault();
                            if (answer != null) q.ResponseAnswers.Remove(answer);
                        }
                    }
                    survey.NumberOfResponses = survey.Responses.Count();
                }
                else
                {
                    survey.NumberOfResponses = survey.Responses.Count();
                    // Saves the full response count on the survey; this is the only write in
                    // Reports.
                    db.SubmitChanges();
                }

                return SurveyReport.FromSurvey(survey);
            }
        }
    }
}
