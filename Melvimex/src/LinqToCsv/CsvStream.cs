using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melvimex.LinqToCsv
{
    /// <summary>
    /// One field read from a CSV row, with the line it starts on (1 based). Value is null for an
    /// empty unquoted field.
    /// </summary>
    internal class DataRowItem
    {
        public DataRowItem(string value, int lineNbr)
        {
            Value = value;
            LineNbr = lineNbr;
        }

        public string Value { get; private set; }
        public int LineNbr { get; private set; }
    }

    /// <summary>
    /// Reads and writes CSV rows: fields in double quotes may hold the separator, line breaks and
    /// doubled quotes.
    /// </summary>
    internal class CsvStream
    {
        private readonly TextReader m_instream;
        private readonly TextWriter m_outStream;
        private readonly char m_SeparatorChar;
        private int m_lineNbr = 1;

        public CsvStream(TextReader inStream, TextWriter outStream, char separatorChar)
        {
            m_instream = inStream;
            m_outStream = outStream;
            m_SeparatorChar = separatorChar;
        }

        /// <summary>
        /// Writes a row; a field is quoted when asked, or when it holds the separator, a quote, a
        /// line break or leading or trailing spaces.
        /// </summary>
        public void WriteRow(List<string> row, bool quoteAllFields)
        {
            for (int i = 0; i < row.Count; i++)
            {
                if (i > 0) m_outStream.Write(m_SeparatorChar);

                string item = row[i] ?? "";
                if (quoteAllFields || item.IndexOfAny(new char[] { m_SeparatorChar, '"', '\r', '\n' }) >= 0 || item.Trim() != item)
                {
                    item = "\"" + item.Replace("\"", "\"\"") + "\"";
                }
                m_outStream.Write(item);
            }
            m_outStream.WriteLine();
        }

        /// <summary>
        /// Reads the next row into row, which is cleared first. Returns false at the end of the
        /// stream.
        /// </summary>
        public bool ReadRow(ref List<DataRowItem> row)
        {
            row.Clear();
            if (m_instream.Peek() == -1) return false;

            while (true)
            {
                int fieldLine = m_lineNbr;
                StringBuilder item = new StringBuilder();
                bool quoted = false;
                int c;

                // Leading spaces of a field are skipped.
                while (m_instream.Peek() == ' ') m_instream.Read();

                if (m_instream.Peek() == '"')
                {
                    quoted = true;
                    m_instream.Read();
                    while ((c = m_instream.Read()) != -1)
                    {
                        if (c == '"')
                        {
                            if (m_instream.Peek() != '"') break;
                            m_instream.Read();
                        }
                        else if (c == '\n')
                        {
                            m_lineNbr++;
                        }
                        item.Append((char)c);
                    }
                }

                // Up to the separator or the end of the line; text after a closing quote is kept.
                while ((c = m_instream.Peek()) != -1 && c != m_SeparatorChar && c != '\r' && c != '\n')
                {
                    item.Append((char)m_instream.Read());
                }

                string value = quoted ? item.ToString() : item.ToString().Trim();
                row.Add(new DataRowItem(!quoted && value.Length == 0 ? null : value, fieldLine));

                c = m_instream.Read();
                if (c == m_SeparatorChar) continue;
                if (c == '\r' && m_instream.Peek() == '\n') m_instream.Read();
                if (c != -1) m_lineNbr++;
                return true;
            }
        }
    }
}
