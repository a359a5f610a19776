/*
 * Holds the import and export metadata of one property, such as its label, whether it is
 * mandatory, its key group, region and product, as plain settable values.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API;

namespace Huxley.Services.ImportExport
{
    internal class ImportExportPropertyInfo : IImportExportPropertyInfo
    {
        public string Label { get; set; }

        public bool IsMandatory { get; set; }

        public int KeyGroup { get; set; }

        public ImportExportAttributeName Attribute { get; set; }

        public ComplianceRegion Region { get; set; }

        public ProductCode Product { get; set; }

        public string PremierLabel { get; set;}

        public ImportExportPropertyInfo()
        {}

        public ImportExportPropertyInfo(ImportExportAttribute att)
        {
            // Copies every value from the attribute; the parameterless constructor leaves all of
            // them at their defaults.
            Label = att.Label;
            IsMandatory = att.IsMandatory;
            KeyGroup = att.KeyGroup;
            Attribute = att.Attribute;
            Region = att.Region;
            Product = att.Product;
            PremierLabel = att.PremierLabel;
        }
    }

}
