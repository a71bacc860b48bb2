/*
 * Holds a phone number as three free-form strings. It renders them either as space-separated
 * display text that collapses to empty when too short, or as a dotted form with one leading zero
 * dropped from the area code.
 */
namespace Melvimex.Prospecting
{
	using System;

	[Serializable]
	public class PhoneNumber
	{
        #region Public Properties

        public string CountryCode
        {
            get;
            set;
        }

        public string AreaCode
        {
            get;
            set;
        }

        public string Number
        {
            get;
            set;
        }

        public string FormatForDisplay
        {
            get
            {
                // Parts 64, 9 and 1234 give "+64 9 1234"; empty parts leave stray spaces, hence
                // the Trim.
                var value = string.Format("+{0} {1} {2}", CountryCode, AreaCode, Number);

                // Anything under 8 characters becomes empty, so all-empty parts never show a lone
                // "+".
                if (value.Trim().Length < 8)
                {
                    value = string.Empty;
                }

                return value.Trim();
            }
        }

        public string FormatForDomainRegistration
        {
            get
            {
                // Parts 64, 09 and 5551234 give "+64.95551234".
                return string.Format("+{0}.{1}{2}", CountryCode, RemoveLeadingZero(AreaCode), Number);
            }
        }
        #endregion

        #region Private Methods

        private string RemoveLeadingZero(string str)
        {
            if(string.IsNullOrEmpty(str))
            {
                return null;
            }

            // Only one zero is removed, so 009 becomes 09, and a lone 0 becomes null, which Format
            // renders as nothing.
            if(str.StartsWith("0"))
            {
                if(str.Length == 1)
                {
                    return null;
                }

                return str.Substring(1, str.Length-1);
            }

            return str;
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return FormatForDisplay;
        }

        #endregion
    }
}
