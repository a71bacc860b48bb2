-- Schema of the survey database (SQL Server).
CREATE TABLE [dbo].[Surveys] (
    [ID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SurveyCode] NVARCHAR(50) NOT NULL,
    [Website] NVARCHAR(255) NOT NULL,
    [Title] NVARCHAR(255) NOT NULL,
    [Description] NTEXT NULL,
    [DateCreated] DATETIME NOT NULL,
    [CreatedBy] NVARCHAR(255) NOT NULL,
    [NumberOfViews] BIGINT NOT NULL,
    [NumberOfResponses] BIGINT NOT NULL,
    [SurveyStatusType] INT NOT NULL,
    [UseAnswerScoring] BIT NOT NULL,
    [DateArchived] ROWVERSION,
    [ArchivedBy] DATETIME NULL,
    [Notes] NTEXT NULL
);
CREATE TABLE [dbo].[Questions] (
    [ID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SurveyID] BIGINT NOT NULL REFERENCES [dbo].[Surveys] ([ID]) ON DELETE CASCADE,
    [DisplayIndex] INT NOT NULL,
    [QuestionType] INT NOT NULL,
    [Question] NTEXT NOT NULL,
    [IsRequired] BIT NOT NULL,
    [AllowOtherResponse] BIT NOT NULL,
    [ValidationExpression] NVARCHAR(500) NULL,
    [ValidationMessage] NVARCHAR(100) NULL,
    [MaxScore] INT NOT NULL,
    [QuestionDataType] NVARCHAR(50) NULL,
    [QuestionDataVersion] FLOAT NULL,
    [QuestionDataXml] NTEXT NULL,
    [Notes] NTEXT NULL
);
CREATE TABLE [dbo].[QuestionAnswers] (
    [ID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [QuestionID] BIGINT NOT NULL REFERENCES [dbo].[Questions] ([ID]) ON DELETE CASCADE,
    [DisplayIndex] INT NOT NULL,
    [AnswerValue] NVARCHAR(255) NOT NULL,
    [AnswerScore] INT NOT NULL,
    [AnswerDataType] INT NULL,
    [AnswerDataVersion] FLOAT NULL,
    [AnswerDataXml] NTEXT NULL
);
CREATE TABLE [dbo].[QuestionDisplayRules] (
    [ID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [QuestionID] BIGINT NOT NULL REFERENCES [dbo].[Questions] ([ID]) ON DELETE CASCADE,
    [ProcessingIndex] INT NOT NULL,
    [DisplayRuleType] INT NOT NULL,
    [DisplayRuleQuestionID] BIGINT NOT NULL,
    [DisplayRuleCondition] NVARCHAR(255) NOT NULL,
    [StopProcessing] BIT NOT NULL
);
CREATE TABLE [dbo].[SurveyActions] (
    [ID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SurveyID] BIGINT NOT NULL REFERENCES [dbo].[Surveys] ([ID]) ON DELETE CASCADE,
    [SurveyActionType] INT NOT NULL,
    [ActionDataType] NVARCHAR(50) NOT NULL,
    [ActionVersion] FLOAT NOT NULL,
    [ActionData] NTEXT NOT NULL
);
CREATE TABLE [dbo].[Responses] (
    [ID] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SurveyID] BIGINT NOT NULL REFERENCES [dbo].[Surveys] ([ID]) ON DELETE CASCADE,
    [LookupField] NVARCHAR(100) NOT NULL,
    [LookupValue] NVARCHAR(255) NOT NULL,
    [IPAddress] NVARCHAR(50) NULL,
    [GeoCountry] NVARCHAR(50) NULL,
    [GeoRegion] NVARCHAR(100) NULL,
    [DateStarted] DATETIME NOT NULL,
    [DateEdited] DATETIME NOT NULL,
    [DateCompleted] DATETIME NULL
);
CREATE TABLE [dbo].[ResponseAnswers] (
    [ResponseID] BIGINT NOT NULL REFERENCES [dbo].[Responses] ([ID]) ON DELETE CASCADE,
    [QuestionID] BIGINT NOT NULL REFERENCES [dbo].[Questions] ([ID]) ON DELETE CASCADE,
    [AnswerValue] NTEXT NULL,
    [OtherValue] NVARCHAR(255) NULL,
    [DataType] INT NULL,
    [ResponseDataType] NVARCHAR(50) NULL,
    [ResponseDataVersion] FLOAT NULL,
    [ResponseDataXml] NTEXT NULL,
    PRIMARY KEY ([ResponseID], [QuestionID])
);
