using System.Globalization;
using System.Text;

namespace Melvimex.LinqToCsv
{
    /// <summary>
    /// Describes the layout of a CSV file: separator, header row, culture, encoding and how errors
    /// and attributes are handled.
    /// </summary>
    public class CsvFileDescription
    {
        private string m_fileCultureName;
        private CultureInfo m_cultureInfo;

        public char SeparatorChar { get; set; }
        public bool QuoteAllFields { get; set; }
        public bool FirstLineHasColumnNames { get; set; }
        public bool EnforceCsvColumnAttribute { get; set; }
        public bool DetectEncodingFromByteOrderMarks { get; set; }
        public Encoding TextEncoding { get; set; }

        /// <summary>
        /// Errors stored while reading before the aggregated exception is thrown at once; -1 for
        /// no limit.
        /// </summary>
        public int MaximumNbrExceptions { get; set; }

        public string FileCultureName
        {
            get { return m_fileCultureName; }
            set
            {
                m_fileCultureName = value;
                m_cultureInfo = (CultureInfo)new CultureInfo(value).Clone();
            }
        }

        public CultureInfo FileCultureInfo
        {
            get { return m_cultureInfo; }
        }

        /// <summary>
        /// Overrides the culture's number of decimal digits in numbers written.
        /// </summary>
        public int NumberDecimalDigits
        {
            get { return m_cultureInfo.NumberFormat.NumberDecimalDigits; }
            set { m_cultureInfo.NumberFormat.NumberDecimalDigits = value; }
        }

        /// <summary>
        /// Comma separated, names on the first line, current culture, UTF-8, at most 100 errors.
        /// </summary>
        public CsvFileDescription()
        {
            SeparatorChar = ',';
            FirstLineHasColumnNames = true;
            DetectEncodingFromByteOrderMarks = true;
            TextEncoding = Encoding.UTF8;
            MaximumNbrExceptions = 100;
            FileCultureName = CultureInfo.CurrentCulture.Name;
        }
    }
}
