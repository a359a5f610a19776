/*
 * Converts between one line of comma-separated text and a list of cell strings. DecodeLine splits
 * a line and strips the double quotes around quoted values, and EncodeLine joins values back,
 * quoting any that contain a comma and ending the line with CRLF. Both wrap any failure in a
 * HuxleyApplicationException with the generic fault code.
 */
namespace Huxley.Services.ImportExport
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using VALNEVIK.Huxley.API;

    public class CSVFormatProvider : IDataFormatProvider
    {
        /// <summary>
        /// Static, so the format name can be read without an instance; Type returns the same value.
        /// </summary>
        public static string TypeString
        {
            get { return "CSV"; }
        }

        public string Type
        {
            get { return CSVFormatProvider.TypeString; }
        }

        public IList<string> DecodeLine(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return new List<string>();
            }

            try
            {
                List<string> values = new List<string>();
                int startIndex = 0;
                int commaIndex = 0;

                // each record to end with comma represents null cell
                line += ",";
                // Because of the appended comma, every value, the last included, ends in a comma.
                // For example, a,"b,c",d becomes a,"b,c",d, and yields a, b,c and d, while a,
                // yields a and an empty string.
                while (startIndex < line.Length)
                {
                    if (line[startIndex] == '"')
                    {
                        startIndex++;

                        // find the next "," to separate the value and trim double quotation mark
                        commaIndex = line.IndexOf("\",", startIndex, StringComparison.CurrentCulture);
                        // A quoted value runs up to the next quote-comma pair. If there is none,
                        // IndexOf returns -1, Substring throws, and the catch rethrows the error
                        // as a HuxleyApplicationException.
                        values.Add(line.Substring(startIndex, commaIndex - startIndex));
                        startIndex = commaIndex + 2;
                    }
                    else
                    {
                        commaIndex = line.IndexOf(",", startIndex, StringComparison.CurrentCulture);
                        values.Add(line.Substring(startIndex, commaIndex - startIndex));
                        startIndex = commaIndex + 1;
                    }
                }

                return values;
            }
            catch (Exception e)
            {
                throw new HuxleyApplicationException(ExceptionCodes.GenericFaultMessage, e);
            }
        }

        public string EncodeLine(IList<string> list)
        {
            var line = new StringBuilder();

            try
            {
                foreach (string value in list)
                {
                    if (value.Contains(","))
                    {
                        line.AppendFormat(",\"{0}\"", value);
                    }
                    else
                    {
                        line.AppendFormat(",{0}", value);
                    }
                }

                if (line.Length != 0)
                {
                    line.Append("\r\n");
                    // Each value was prefixed with a comma, so the first character is dropped:
                    // ["a","b,c"] gives a,"b,c" followed by CRLF. An empty list yields only CRLF.
                    return line.ToString(1, line.Length - 1);
                }

                return "\r\n";
            }
            catch (Exception e)
            {
                throw new HuxleyApplicationException(ExceptionCodes.GenericFaultMessage, e);
            }
        }
    }
}
