// Stand-in for the accounting application's API (VALNEVIK.Huxley.*), which no registry serves:
// only the members that src/ and the host stand-in use.
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    public interface IRecord
    {
        IList<string> Fields { get; }

        string Line { get; }
    }

    /// <summary>
    /// Maps a column of an import record onto a property path of an entity.
    /// </summary>
    public class PropertyMapping
    {
        public string Property { get; set; }

        public int ColumnNumber { get; set; }
    }

    public interface IImportExportContext
    {
    }

    public enum ImportResultType
    {
        Success,
        Warning,
        Error
    }

    public interface IImportResult
    {
        IEnumerable<IValidationResult> ValidationResults { get; }

        ImportResultType Type { get; }

        IEnumerable<string> RecordLines { get; }
    }

    public enum DuplicateCheckMode
    {
    }

    public enum IdentifyBy
    {
    }

    public enum ImportExportAttributeName
    {
    }

    public interface IImportExportPropertyInfo
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ImportExportAttribute : Attribute
    {
        public string Label { get; set; }

        public bool IsMandatory { get; set; }

        public int KeyGroup { get; set; }

        public ImportExportAttributeName Attribute { get; set; }

        public ComplianceRegion Region { get; set; }

        public ProductCode Product { get; set; }

        public string PremierLabel { get; set; }
    }
}
