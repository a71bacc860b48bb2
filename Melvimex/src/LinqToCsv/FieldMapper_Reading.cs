using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq.Expressions;
using System.Linq;

namespace Melvimex.LinqToCsv
{
    /// <summary>
    /// Used to read and manage the mapping of CSV columns to fields in a .Net class
    /// (or to write the mapping, depending on the instance's internal setting)
    /// </summary>
    internal class FieldMapper_Reading<T> : FieldMapper<T>
      where T : new()
    {
        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="writingFile">If true, we use this instance of the FieldMapper to write the file</param>
        public FieldMapper_Reading(CsvFileDescription fileDescription, string fileName, bool writingFile)
            : base(fileDescription, fileName, writingFile)
        {
        }

        /// <summary>
        /// Reads the row from the CSV file which indicates the names of the fields in the .Net class.
        /// Assumes the row has already been read from the file.
        /// </summary>
        public void ReadNames(List<DataRowItem> row)
        {
            // Header column i is bound to the member it names in slot i of m_IndexToInfo; an
            // unknown name aborts at once instead of being aggregated.
            for (int fieldIndex = 0; fieldIndex < row.Count; fieldIndex++)
            {
                if (!m_NameToInfo.ContainsKey(row[fieldIndex].Value))
                {
                    // Name in file is not in .Net class
                    throw new NameNotInTypeException(
                        typeof(T).ToString(), row[fieldIndex].Value, m_fileName);
                }

                // Also do a mapping in the other direction.
                m_IndexToInfo[fieldIndex] = m_NameToInfo[row[fieldIndex].Value];

                // If the file description enforces the CsvColumn attribute, check that
                // each field in the CSV file maps to a member that has that attribute
                if (m_fileDescription.EnforceCsvColumnAttribute && !m_IndexToInfo[fieldIndex].hasColumnAttribute)
                    // No CsvColumnAttribute on this field in the type
                    throw new MissingCsvColumnAttributeException(typeof(T).ToString(),
                        row[fieldIndex].Value, m_fileName);

            }
        }

        /// <summary>
        /// (Pre: ReadNames must have been successfully called)
        /// Given a row full of data and (optionally) names of fields, return a filled in object of the 
        /// desired type.
        /// Any errors encountered are added to the AggregatedException ae
        /// </summary>
        /// <param name="ae">If an error occurs when converting any fields, the error is pushed
        /// onto this list</param>
        public T ReadObject(List<DataRowItem> row, AggregatedException ae)
        {
            // More data fields than mapped slots aborts the whole row; Count greater than Length
            // guarantees row[0] exists.
            if (row.Count > m_IndexToInfo.Length)
            {
                throw new TooManyDataFieldsException(typeof(T).ToString(), row[0].LineNbr, m_fileName);
            }
            // Create the object with which we will populate, or at least map the 'input'
            // objects
            T ret = new T();

            TypeFieldInfo info;
            string stringFieldValue;
            for (int i = 0; i < row.Count; i++)
            {
                info = m_IndexToInfo[i];

                // Check that each field has a CsvColumn attribute.
                if (m_fileDescription.EnforceCsvColumnAttribute && !info.hasColumnAttribute)
                {
                    // Field doesn't have an attribute
                    throw new TooManyNonCsvColumnDataFieldsException(typeof(T).ToString(), 
                      row[i].LineNbr, m_fileName);
                }

                // mc_DefaultFieldIndex means no FieldIndex was set.
                if (! m_fileDescription.FirstLineHasColumnNames && info.index == CsvColumnAttribute.mc_DefaultFieldIndex)
                {
                    // We have no way of determining which fields the present data fields correspond to.
                    // Field doesn't have an index, and we don't have column names either.
                    throw new MissingFieldIndexException(typeof(T).ToString(), 
                      row[i].LineNbr, m_fileName);
                }
                stringFieldValue = row[i].Value;

                // A null value means the field was absent; the member keeps whatever new T() gave
                // it.
                if (stringFieldValue == null)
                {
                    if (!info.canBeNull)
                    {
                        ae.AddException(new MissingRequiredFieldException(typeof(T).ToString(),
                          info.name, row[i].LineNbr, m_fileName));
                    }
                    // Will be returning object with this field set to null; valid scenario.
                }
                else
                {
                    try
                    {
                        object valForField = null;

                        // Order matters: a TypeConverter wins, then the numeric parse method
                        // called with the member's number style and the file culture, else the raw
                        // string.
                        if (info.typeConverter != null)
                        {
                            valForField = info.typeConverter.ConvertFromString(null, m_fileDescription.FileCultureInfo, stringFieldValue);
                        }
                        else if (info.parseNumberMethod != null)
                        {
                            valForField = info.parseNumberMethod.Invoke(info.fieldType,
                              new Object[] { stringFieldValue, info.inputNumberStyle, m_fileDescription.FileCultureInfo });
                        }
                        else
                        {
                            // string
                            valForField = stringFieldValue;
                        }

                        if (info.memberInfo is PropertyInfo)
                        {
                            ((PropertyInfo)info.memberInfo).SetValue(ret, valForField, null);
                        }
                        else
                        {
                            ((FieldInfo)info.memberInfo).SetValue(ret, valForField);
                        }
                    }
                    catch (Exception ex)
                    {

                        // Unwrap exceptions resulting from calling methods by reflection
                        if (ex is TargetInvocationException)
                        {
                            // Parse failures raised inside a reflected call arrive wrapped, so
                            // unwrap first to recognise FormatException.
                            ex = ex.InnerException;
                        }

                        // Only format errors are rewrapped with field, value and line; other
                        // errors are collected unchanged, and the row goes on so every bad field
                        // is reported.
                        if (ex is FormatException)
                        {
                            ex = new WrongDataFormatException(typeof(T).ToString(), 
                                info.name, stringFieldValue, row[i].LineNbr, m_fileName, ex);
                        }

                        ae.AddException(ex);

                    } // of catch

                } // else of ' If stringFieldValue == null Then '
            }

            // Check any members in the type for which there was no data in the CSV file.
            for (int i = row.Count; i < m_IndexToInfo.Length; i++)
            {
                // Members past the last data field got no value; only required ones that are not
                // skipped by attribute enforcement are reported.
                info = m_IndexToInfo[i];

                // Check that each field has a CsvColumn attribute.
                if (m_fileDescription.EnforceCsvColumnAttribute && !info.hasColumnAttribute)
                {
                    // Field doesn't have an attribute -  leave it default initialized.
                    continue;
                }

                if (!info.canBeNull)
                {
                    // The line number comes from the row's last item.
                    ae.AddException(new MissingRequiredFieldException(typeof(T).ToString(), info.name,
                      row[row.Count - 1].LineNbr, m_fileName));
                }
            }

            // Returned even when errors were added; the caller must check ae.
            return ret;
        }


    }
}
