using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ReadWriteCsv
{
    /// <summary>
    /// A parsed row plus the raw line it was read from or written as.
    /// </summary>
    public class CsvRow : List<string>
    {
        public string LineText { get; set; }
    }

    public class CsvFileWriter : StreamWriter
    {
        public CsvFileWriter(Stream stream)
            : base(stream)
        {
        }

        public CsvFileWriter(string filename)
            : base(filename)
        {
        }

        public void WriteRow(CsvRow row)
        {
            StringBuilder builder = new StringBuilder();
            bool firstColumn = true;
            // Only '"' and ',' trigger quoting. The value a"b,c is written as "a""b,c".
            foreach (string value in row)
            {
                // Add separator if this isn't the first value
                if (!firstColumn)
                    builder.Append(',');

                // Implement special handling for values that contain comma or quote
                // Enclose in quotes and double up any double quotes
                if (value.IndexOfAny(new char[] { '"', ',' }) != -1)
                    builder.AppendFormat("\"{0}\"", value.Replace("\"", "\"\""));
                else
                    builder.Append(value);
                firstColumn = false;
            }
            row.LineText = builder.ToString();
            WriteLine(row.LineText);
        }
    }

    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(Stream stream)
            : base(stream)
        {
        }

        public CsvFileReader(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// 解析一行csv文件
        /// </summary>
        /// <param name="row"></param>
        /// <returns>该行是否解析出至少一个值</returns>
        public bool ReadRow(CsvRow row)
        {
            row.LineText = ReadLine();
            // A blank line returns false, just like end of stream.
            if (String.IsNullOrEmpty(row.LineText))
                return false;
            int pos = 0;
            int columns = 0;
            while (pos <= row.LineText.Length)
            {
                string value;
                // Special handling for quoted field
                if (pos < row.LineText.Length && row.LineText[pos] == '"')
                {
                    // Skip initial quote
                    pos++;

                    // Parse quoted value
                    int start = pos;
                    while (pos < row.LineText.Length)
                    {
                        // Test for quote character
                        if (row.LineText[pos] == '"')
                        {
                            // Found one
                            pos++;

                            // If two quotes together, keep one
                            // Otherwise, indicates end of value
                            if (pos >= row.LineText.Length || row.LineText[pos] != '"')
                            {
                                // Leaves pos on the closing quote; the comma scan below then skips
                                // it and anything up to the next comma.
                                pos--;
                                break;
                            }
                        }
                        pos++;
                    }
                    // An unclosed quote takes the rest of the line. Doubled quotes collapse, so
                    // "a""b",c gives a"b and then c.
                    value = row.LineText.Substring(start, pos - start);
                    value = value.Replace("\"\"", "\"");
                }
                else
                {
                    // Parse unquoted value
                    int start = pos;
                    while (pos < row.LineText.Length && row.LineText[pos] != ',')
                        pos++;
                    value = row.LineText.Substring(start, pos - start);
                }

                // Add field to list
                if (columns < row.Count)
                    row[columns] = value;
                else
                    row.Add(value);
                // Existing entries are overwritten in place and extras are trimmed below, so one
                // CsvRow can be reused across reads.
                columns++;

                // Eat up to and including next comma
                while (pos < row.LineText.Length && row.LineText[pos] != ',')
                    pos++;
                // A value not ended by a comma is the last; after a trailing comma one more, empty,
                // value follows, so "a,b," yields three fields. "a,,b" keeps the empty middle field.
                if (pos < row.LineText.Length)
                    pos++;
                else
                    break;
            }
            // Delete any unused items
            while (row.Count > columns)
                row.RemoveAt(columns);

            // Return true if any columns read
            return (row.Count > 0);
        }
    }
}
