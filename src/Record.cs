/*
 * Holds one decoded data line as its own copied list of field strings; the raw line is kept only
 * when the two-argument constructor is used, and Count reads the field count.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace Huxley.Services.ImportExport
{
    internal class Record : IRecord
    {
        #region Properties

        public IList<string> Fields { get; private set; }

        public string Line { get; private set; }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Starts with no fields, so Count is zero and Line is null.
        /// </summary>
        public Record()
            : this(new List<string>()) { }

        public Record(IEnumerable<string> strings)
        {
            Fields = new List<string>(strings);
        }

        public Record(IEnumerable<string> strings, string line)
        {
            Fields = new List<string>(strings);
            Line = line;
        }

        public int Count
        {
            get { return Fields.Count; }
        }

        #endregion // Constructors

    }
}
