using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.LinqToCsv
{
    /// <summary>
    /// Base of all exceptions from this library.
    /// </summary>
    public class LINQtoCSVException : Exception
    {
        public LINQtoCSVException(string message)
            : base(message)
        {
        }

        public LINQtoCSVException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected static string FileNameMessage(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? "" : " Reading file \"" + fileName + "\".";
        }
    }

    /// <summary>
    /// Raised when a caller's stream is missing or cannot be read again from its start.
    /// </summary>
    public class BadStreamException : LINQtoCSVException
    {
        public BadStreamException()
            : base("Stream provided to Read is either null, or does not support Seek.")
        {
        }
    }

    /// <summary>
    /// Raised when a field's text does not convert to the type of its member.
    /// </summary>
    public class WrongDataFormatException : LINQtoCSVException
    {
        public WrongDataFormatException(string typeName, string fieldName, string fieldValue, int lineNbr, string fileName, Exception innerExc)
            : base(string.Format(
                "Value \"{0}\" in line {1} has the wrong format for field or property \"{2}\" in type \"{3}\"."
                    + FileNameMessage(fileName), fieldValue, lineNbr, fieldName, typeName), innerExc)
        {
            this.Data["TypeName"] = typeName;
            this.Data["LineNbr"] = lineNbr;
            this.Data["FileName"] = fileName;
            this.Data["FieldName"] = fieldName;
            this.Data["FieldValue"] = fieldValue;
        }
    }

    /// <summary>
    /// Holds the errors found while reading a file, so that they are reported together. The list
    /// is in Data["InnerExceptionsList"].
    /// </summary>
    public class AggregatedException : LINQtoCSVException
    {
        private readonly List<Exception> m_InnerExceptionsList = new List<Exception>();
        private readonly int m_MaximumNbrExceptions;

        public AggregatedException(string typeName, string fileName, int maximumNbrExceptions)
            : base("There were 1 or more exceptions while reading data using type \"" + typeName + "\"." + FileNameMessage(fileName))
        {
            m_MaximumNbrExceptions = maximumNbrExceptions;
            this.Data["TypeName"] = typeName;
            this.Data["FileName"] = fileName;
            this.Data["InnerExceptionsList"] = m_InnerExceptionsList;
        }

        public override string Message
        {
            get { return base.Message + string.Concat(m_InnerExceptionsList.Select(e => Environment.NewLine + e.Message)); }
        }

        /// <summary>
        /// Stores the exception; throws this one when the maximum number is reached.
        /// </summary>
        public void AddException(Exception e)
        {
            m_InnerExceptionsList.Add(e);
            if (m_MaximumNbrExceptions != -1 && m_InnerExceptionsList.Count >= m_MaximumNbrExceptions)
            {
                throw this;
            }
        }

        public void ThrowIfExceptionsStored()
        {
            if (m_InnerExceptionsList.Count > 0)
            {
                throw this;
            }
        }
    }
}
