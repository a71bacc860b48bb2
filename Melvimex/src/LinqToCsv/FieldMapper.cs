/*
 * Builds a table of the public instance fields and properties of T that become CSV columns,
 * holding each one's column name, order, null rule, number style, output format and a way to turn
 * text into its type. The constructor fills m_IndexToInfo in column order and m_NameToInfo by
 * column name. WriteNames and WriteObject both walk m_IndexToInfo, so the header names and each
 * row's values line up column by column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Melvimex.LinqToCsv
{
    /// <summary>
    /// Maps the public fields and properties of T to CSV columns, by name and by position, and
    /// writes objects as rows.
    /// </summary>
    internal class FieldMapper<T>
    {
        /// <summary>
        /// How one member of T is read and written.
        /// </summary>
        protected class TypeFieldInfo
        {
            public int index = CsvColumnAttribute.mc_DefaultFieldIndex;
            public string name;
            public bool canBeNull = true;
            public NumberStyles inputNumberStyle = NumberStyles.Any;
            /// <summary>
            /// "G" is the general format; WriteObject uses it for formattable values unless the
            /// attribute sets OutputFormat.
            /// </summary>
            public string outputFormat = "G";
            public bool hasColumnAttribute;
            public MemberInfo memberInfo;
            public Type fieldType;
            public TypeConverter typeConverter;
            /// <summary>
            /// The type's static Parse(string, NumberStyles, IFormatProvider), as int and decimal
            /// have; when none exists, typeConverter is used instead.
            /// </summary>
            public MethodInfo parseNumberMethod;
        }

        protected TypeFieldInfo[] m_IndexToInfo;
        /// <summary>
        /// Keys are column names after any attribute rename, compared case-sensitively; a later
        /// member with the same name replaces the entry here but stays in m_IndexToInfo.
        /// </summary>
        protected Dictionary<string, TypeFieldInfo> m_NameToInfo = new Dictionary<string, TypeFieldInfo>();
        protected CsvFileDescription m_fileDescription;
        protected string m_fileName;

        public FieldMapper(CsvFileDescription fileDescription, string fileName, bool writingFile)
        {
            m_fileDescription = fileDescription;
            m_fileName = fileName;

            List<TypeFieldInfo> infos = new List<TypeFieldInfo>();
            foreach (MemberInfo mi in typeof(T).GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo pi = mi as PropertyInfo;
                FieldInfo fi = mi as FieldInfo;
                // An indexed property has no single value per object. Writing needs a getter and
                // reading needs a setter, so the direction decides which properties are dropped;
                // fields always pass.
                if (pi != null && (pi.GetIndexParameters().Length > 0 || (writingFile ? !pi.CanRead : !pi.CanWrite)))
                    continue;
                // GetMembers also returns methods, constructors and events, which are not columns.
                if (pi == null && fi == null)
                    continue;

                TypeFieldInfo info = new TypeFieldInfo();
                info.memberInfo = mi;
                info.name = mi.Name;
                info.fieldType = pi != null ? pi.PropertyType : fi.FieldType;

                CsvColumnAttribute attr = (CsvColumnAttribute)Attribute.GetCustomAttribute(mi, typeof(CsvColumnAttribute));
                if (attr != null)
                {
                    info.hasColumnAttribute = true;
                    if (!string.IsNullOrEmpty(attr.Name)) info.name = attr.Name;
                    info.index = attr.FieldIndex;
                    info.canBeNull = attr.CanBeNull;
                    info.inputNumberStyle = attr.NumberStyle;
                    info.outputFormat = attr.OutputFormat;
                }
                // Only members with the attribute take part when it is enforced.
                if (m_fileDescription.EnforceCsvColumnAttribute && !info.hasColumnAttribute && writingFile)
                    continue;

                // For a Nullable type the underlying type is parsed, so int? finds int.Parse; a
                // string needs no conversion.
                Type parseType = Nullable.GetUnderlyingType(info.fieldType) ?? info.fieldType;
                if (parseType != typeof(string))
                {
                    info.parseNumberMethod = parseType.GetMethod("Parse", new Type[] { typeof(string), typeof(NumberStyles), typeof(IFormatProvider) });
                    // Types such as bool or DateTime have no Parse overload with this signature
                    // and fall back to a converter for the declared type.
                    if (info.parseNumberMethod == null)
                        info.typeConverter = TypeDescriptor.GetConverter(info.fieldType);
                }

                infos.Add(info);
                m_NameToInfo[info.name] = info;
            }

            // Members with a FieldIndex come first, in its order; the rest keep declaration order.
            m_IndexToInfo = infos.OrderBy(i => i.index).ToArray();
        }

        public void WriteNames(ref List<string> row)
        {
            row.Clear();
            foreach (TypeFieldInfo info in m_IndexToInfo)
            {
                row.Add(info.name);
            }
        }

        public void WriteObject(T obj, ref List<string> row)
        {
            row.Clear();
            foreach (TypeFieldInfo info in m_IndexToInfo)
            {
                // The constructor admitted only properties and fields, so one of these two casts
                // always holds.
                object value = info.memberInfo is PropertyInfo
                    ? ((PropertyInfo)info.memberInfo).GetValue(obj, null)
                    : ((FieldInfo)info.memberInfo).GetValue(obj);

                IFormattable formattable = value as IFormattable;
                // A null value is written by CsvStream.WriteRow as an empty field. For formattable
                // values, 1.5 with format "G" in a culture that uses a comma for decimals becomes
                // "1,5".
                row.Add(value == null ? null
                    : formattable != null ? formattable.ToString(info.outputFormat, m_fileDescription.FileCultureInfo)
                    : value.ToString());
            }
        }
    }
}
