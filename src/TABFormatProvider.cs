/*
 * Converts between tab-separated text lines and lists of field strings, registered under the type
 * name "TAB". Any exception raised while splitting or joining is wrapped in a
 * HuxleyApplicationException with the Unknown code.
 */
using System.Collections.Generic;
using System.Text;
using VALNEVIK.Huxley.API;

namespace Huxley.Services.ImportExport
{ 
    public class TABFormatProvider : IDataFormatProvider
    {
        public static string TypeString
        {
            get { return "TAB"; }
        }

        public string Type
        {
            get { return TypeString; }
        }

        /// <returns>Range of strings</returns>
        public IList<string> DecodeLine(string line)
        {
            // Null and empty lines both decode to an empty list. Otherwise every tab splits the
            // line, so "a\tb\t" gives "a", "b" and "".
            if (string.IsNullOrEmpty(line))
                return new List<string>();
            try
            {
                return new List<string>(line.Split('\t'));
            }
            catch (System.Exception e)
            {
                throw new HuxleyApplicationException(ExceptionCodes.Unknown, e);
            }
        }

        public string EncodeLine(IList<string> list)
        {
            var line = new StringBuilder();
            try
            {
                foreach (var s in list)
                {
                    // prefix each field with a tab
                    line.AppendFormat("\t{0}", s);
                }
                // For ["a","b"], the builder holds "\ta\tb", becomes "\ta\tb\r\n", and the leading
                // tab is cut to give "a\tb\r\n".
                if (line.Length != 0)
                {
                    // append '\r\n' at the end of the line
                    line.Append("\r\n");

                    // remove the leading tab from the line
                    return line.ToString(1, line.Length - 1);
                }
                else
                {
                    // An empty list still produces a line break, so the output contains an empty
                    // line.
                    return "\r\n";
                }
            }
            catch (System.Exception e)
            {
                throw new HuxleyApplicationException(ExceptionCodes.Unknown, e);
            }
        }
    }
}
