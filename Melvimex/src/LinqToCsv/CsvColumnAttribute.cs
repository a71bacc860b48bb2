using System;
using System.Globalization;

namespace Melvimex.LinqToCsv
{
    /// <summary>
    /// Attribute used to associate a field or property in class with the name of that field on a CSV file,
    /// and also indicates if it is mandatory.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field,
      AllowMultiple = false)]
    public class CsvColumnAttribute : Attribute
    {
        /// <summary>
        /// int.MaxValue stands for "no index given"; the reader compares a member's index with
        /// int.MaxValue to detect that.
        /// </summary>
        internal const int mc_DefaultFieldIndex = int.MaxValue;

        public string Name { get; set; }
        public bool CanBeNull { get; set; }
        public int FieldIndex { get; set; }
        public NumberStyles NumberStyle { get; set; }
        public string OutputFormat { get; set; }

        /// <summary>
        /// Defaults make a column optional with no fixed position, accept any number style, and
        /// format output with "G".
        /// </summary>
        public CsvColumnAttribute()
        {
            Name = "";
            FieldIndex = mc_DefaultFieldIndex;
            CanBeNull = true;
            NumberStyle = NumberStyles.Any;
            OutputFormat = "G";
        }

        /// <summary>
        /// Sets every value as given with no defaults, so pass mc_DefaultFieldIndex for "no index".
        /// </summary>
        public CsvColumnAttribute(string name, int fieldIndex, bool canBeNull, string outputFormat, NumberStyles numberStyle)
        {
            Name = name;
            FieldIndex = fieldIndex;
            CanBeNull = canBeNull;
            NumberStyle = numberStyle;
            OutputFormat = outputFormat;
        }
    }
}
