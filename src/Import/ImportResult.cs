/*
 * Summarises one import attempt from its validation results. Any error makes the result an error,
 * otherwise any warning makes it a warning, otherwise it is a success. The raw record lines are
 * kept only when the outcome is not a success.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace Huxley.Services.ImportExport.Import
{
    internal class ImportResult : VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport.IImportResult
    {
        public IEnumerable<IValidationResult> ValidationResults { get; private set; }

        public ImportResultType Type { get; set; }

        public IEnumerable<string> RecordLines { get; private set; }

        public ImportResult(IEnumerable<IValidationResult> validationResults, IEnumerable<IRecord> records)
        {
            ValidationResults = validationResults;

            if (validationResults.Count(x => x.Severity == Severity.Error) > 0)
            {
                Type = ImportResultType.Error;
            }
            else if (validationResults.Count(x => x.Severity == Severity.Warning) > 0)
            {
                Type = ImportResultType.Warning;
            }
            else
            {
                Type = ImportResultType.Success;
            }

            if (records != null && Type != ImportResultType.Success)
            {
                // Select is deferred, so the records are read only when RecordLines is enumerated.
                // On success, or with null records, RecordLines stays null.
                RecordLines = records.Select(r => r.Line);
            }
        }
    }
}
