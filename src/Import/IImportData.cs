using System;
using Huxley.Services.ImportExport.Import.Validation;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace Huxley.Services.ImportExport.Import
{
    /// <summary>
    /// A forward-only source of import records. Disposing it releases the underlying data.
    /// </summary>
    internal interface IImportData : IImportExportContext, IDisposable
    {
        bool HasHeader { get; }

        /// <summary>
        /// Only meaningful when HasHeader is true.
        /// </summary>
        IRecord GetHeader();

        /// <summary>
        /// Gets the next record from the data stream
        /// </summary>
        /// <returns>A <see cref="IRecord"/> with the result</returns>
        IRecord GetNextRecord();

        /// <summary>
        /// GetNextRecord should be called only while this is false.
        /// </summary>
        bool EndOfData { get; }

        bool IsHuxleyFormat { get; }
    }
}
