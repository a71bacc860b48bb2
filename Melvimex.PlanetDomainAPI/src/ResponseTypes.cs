using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// Base class for all all PDAPI responses, provides base implementations
    /// of functions to do the concrete classes
    /// </summary>
    [Serializable]
    public class ResponseBase
    {
        private string operation;
        private bool success;
        private string comment;
        private List<ResponseError> errors;

        public ResponseBase()
        {
            // Errors is never null after construction, so DumpErrors can loop over it without a
            // check.
            this.errors = new List<ResponseError>();
        }

        /// <summary>
        /// "operation" and "success" must be present in the reply, or the indexer throws
        /// KeyNotFoundException. "comment" is optional and stays null if missing.
        /// </summary>
        public void ParseResponse(Dictionary<string, string> nameValues)
        {
            this.operation = nameValues["operation"];
            // Only the exact text "TRUE" counts as success. "true" or "True" gives false.
            this.success = nameValues["success"] == "TRUE";
            this.comment = nameValues.Keys.Contains("comment") ? nameValues["comment"] : null;

            foreach (var key in nameValues.Keys)
            {
                // Each error.code.N is paired with error.desc.N. For example, error.code.1 reads
                // its description from error.desc.1.
                if (key.StartsWith("error.code."))
                {
                    // A code that is not an integer, or a code with no matching description, is
                    // skipped silently. Errors then holds only the complete pairs.
                    try
                    {
                        int code = Int32.Parse(nameValues[key]);
                        string description = nameValues[key.Replace(".code.", ".desc.")];

                        errors.Add(new ResponseError(code, description));
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        #region Properties
        public string Operation
        {
            get { return operation; }
            set { operation = value; }
        }

        public bool Success
        {
            get { return success; }
            set { success = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        public List<ResponseError> Errors
        {
            get { return errors; }
            set { errors = value; }
        }
        #endregion
    }

    /// <summary>
    /// Response to a domain.register call
    /// </summary>
    public class DomainRegisterResponse : ResponseBase
    {
        // domain.name
        // registration.status == OK|ERROR - <reason>
        private string domainName;
        private string status;

        public DomainRegisterResponse() : base()
        {          
        }

        /// <summary>
        /// Parses the response and populates the member variables with the values. Overrides the base class
        /// implementation
        /// </summary>
        /// <param name="nameValues"></param>
        public new void ParseResponse(Dictionary<string, string> nameValues)
        {
            base.ParseResponse(nameValues);
            // When the keys are missing, the placeholders "error" and "ERROR" are used, so
            // DomainName and Status are never null after parsing.
            this.DomainName = nameValues.Keys.Contains("domain.name") ? nameValues["domain.name"] : "error";
            this.Status = nameValues.Keys.Contains("registration.status") ? nameValues["registration.status"] : "ERROR";
        }

        #region Properties
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        #endregion
    }

    /// <summary>
    /// Response to a domain.lookup status
    /// </summary>
    [Serializable]
    public class DomainAvailabilityCheckResponse : ResponseBase
    {
        private string domainName;
        private bool available;

        public DomainAvailabilityCheckResponse() : base()
        {            
        }

        /// <summary>
        /// Parses the response and populates the member variables with the values. Overrides the base class
        /// implementation
        /// </summary>
        /// <param name="nameValues"></param>
        public new void ParseResponse(Dictionary<string, string> nameValues)
        {
            base.ParseResponse(nameValues);
            this.domainName = nameValues.Keys.Contains("domain.name") ? nameValues["domain.name"] : "error";
            // The domain counts as available only when domain.status is exactly "AVAILABLE". A
            // missing key or any other value gives false.
            this.available = nameValues.Keys.Contains("domain.status") ? nameValues["domain.status"] == "AVAILABLE" : false;
        }

        #region Properties
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        public bool Available
        {
            get { return available; }
            set { available = value; }
        }
        #endregion
    }

    /// <summary>
    /// Response from a user.add call
    /// </summary>
    public class RegisterUserResponse : ResponseBase
    {
        public string UserID { get; set; }

        public RegisterUserResponse() : base()
        {            
        }

        /// <summary>
        /// Parses the response and populates the member variables with the values. Overrides the base class
        /// implementation
        /// </summary>
        /// <param name="nameValues"></param>
        public new void ParseResponse(Dictionary<string, string> nameValues)
        {
            base.ParseResponse(nameValues);
            // UserID stays null when user.id is missing. PlanetDomainHelper then returns that
            // null, which is treated as a failed owner registration.
            this.UserID = nameValues.Keys.Contains("user.id") ? nameValues["user.id"] : null;
        }
    }

    /// <summary>
    /// Simple class for passing around error messages
    /// </summary>
    public class ResponseError
    {
        private int errorCode;
        private string errorDescription;

        public ResponseError() {}

        public ResponseError(int code, string desc) 
        {
            this.errorCode = code;
            this.errorDescription = desc;
        }

        #region Properties
        public int Code
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        public string Description
        {
            get { return errorDescription; }
            set { errorDescription = value; }
        }
        #endregion
    }

    /// <summary>
    /// Response to user.verify status
    /// </summary>
    public class UserVerifyResponse : ResponseBase
    {
        public string UserID { get; set; }
        public string UserName { get; set; }

        public UserVerifyResponse() : base()
        {
        }

        /// <summary>
        /// Parses the response and populates the member variables with the values. Overrides the base class
        /// implementation
        /// </summary>
        /// <param name="nameValues"></param>
        public new void ParseResponse(Dictionary<string, string> nameValues)
        {
            base.ParseResponse(nameValues);
            // Both values stay null when their keys are missing.
            this.UserID = nameValues.Keys.Contains("user.id") ? nameValues["user.id"] : null;
            this.UserName = nameValues.Keys.Contains("user.username") ? nameValues["user.username"] : null;
        }
    }
}
