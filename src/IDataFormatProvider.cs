using System.Collections.Generic;

namespace Huxley.Services.ImportExport
{
    /// <summary>
    /// A line-level codec. Decoding an encoded line should give back the same fields, apart from
    /// the line terminator.
    /// </summary>
    public interface IDataFormatProvider
    {
        /// <summary>
        /// The string that will indicate to the formatter what provider to use (eg CSV, TAB)
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Decompose a line into a list of strings suitable for binding to a data object
        /// Uses the list to create a record for streaming to the database
        /// </summary>
        /// <param name="line"></param>
        /// <returns>List of strings of an entry split by the separating tag</returns>
        IList<string> DecodeLine(string line);

        /// <summary>
        /// Uses the incoming list to create a line that is compatible with this format type
        /// </summary>
        /// <param name="list"></param>
        /// <returns>Encoded <see cref="string"/></returns>
        string EncodeLine(IList<string> list);
    }
}
