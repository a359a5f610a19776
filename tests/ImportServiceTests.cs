/*
 * Checks the validating service against a company file built by ItemService.NewCompanyFile, and
 * also checks ImportResult and ImportExportPropertyInfo. The look-up tests call ValidateRawRecord
 * alone and inspect the record fields afterwards, because the rules rewrite fields in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Huxley.Services.ImportExport.Import;
using Huxley.Services.ImportExport.Import.Validation;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.ValidationFramework;
using Xunit;

namespace Huxley.Services.ImportExport.Tests
{
    /// <summary>
    /// Look-up rules and the validating service over the host stand-in's company file, the import
    /// result and the property settings.
    /// </summary>
    public class ImportServiceTests
    {
        internal static PropertyMapping[] Map(params string[] properties)
        {
            // Columns follow argument order, so Map("Account", "TaxCode") gives Account column 0
            // and TaxCode column 1.
            return properties.Select((property, column) => new PropertyMapping { Property = property, ColumnNumber = column }).ToArray();
        }

        [Fact]
        public void LookUpRulesPutTheRecordsIdInTheField()
        {
            var service = new ItemService(ItemService.NewCompanyFile());
            var record = new Record(new[] { "1-2345", "GST", "AUD" });

            // No context is passed, and the three look-ups need only the company file.
            var results = service.ValidateRawRecord(ImportAction.Insert, new[] { record }, Map("Account", "TaxCode", "Currency"), null);

            Assert.Empty(results);
            // Each code is replaced by the Id of its record: account 1-2345 by 7, GST by 3 and AUD
            // by 5.
            Assert.Equal(new[] { "7", "3", "5" }, record.Fields);
        }

        [Theory]
        [InlineData("Account", "12345", "7")]
        [InlineData("Account", "1-234", "")]
        [InlineData("Account", "6-2345", "")]
        [InlineData("Account", "2-2345", "")]
        [InlineData("TaxCode", "VAT", "")]
        [InlineData("Currency", "USD", "")]
        public void LookUpRuleClearsWhatTheCompanyFileDoesNotHold(string property, string value, string expected)
        {
            var service = new ItemService(ItemService.NewCompanyFile());
            var record = new Record(new[] { value });

            var results = service.ValidateRawRecord(ImportAction.Insert, new[] { record }, Map(property), null);

            Assert.Equal(expected, record.Fields[0]);
            // A field is cleared exactly when ImportAccountNotFound is reported, for tax codes and
            // currencies as well as accounts.
            Assert.Equal(expected.Length == 0, results.Any(r => r.Code == ValidationCodes.ImportAccountNotFound));
        }

        [Fact]
        public void ServiceWritesRewrittenValuesBackAndValidatesTheObject()
        {
            var service = new ItemService(ItemService.NewCompanyFile());
            var record = new Record(new[] { "Widget", "x" });

            // Single holds because "x" in Price has no rule in ItemService; the only result is the
            // trim of "Widget".
            var results = service.ValidateRawRecord(ImportAction.Insert, new[] { record }, Map("Name", "Price"), null).Single();
            var objectResult = service.ValidateBusinessObject(ImportAction.Insert, new Item { Price = -1 }).Single();

            // The four-character policy limit shortens "Widget" to "Widg" in the record itself.
            Assert.Equal(new[] { "Widg", "x" }, record.Fields);
            Assert.Equal(ValidationCodes.TrimmedToMaxLength, results.Code);
            Assert.Equal(ValidationCodes.UnknownFormat, objectResult.Code);
            Assert.Equal(Severity.Error, objectResult.Severity);
            // The value comes from AcceptableMode, which the ItemService constructor sets.
            Assert.Equal((DuplicateCheckMode)2, service.GetAcceptableMode(default(IdentifyBy)));
        }

        [Fact]
        public void ImportResultTakesTheWorstSeverityAndKeepsLinesUnlessSuccess()
        {
            var records = new[] { new Record(new[] { "a" }, "a") };
            var warning = new ValidationResult { Code = ValidationCodes.UnknownFormat, Severity = Severity.Warning };
            var error = new ValidationResult { Code = ValidationCodes.CannotBeEmpty, Severity = Severity.Error };

            // A single error outweighs the warning, and the record lines are kept for reporting.
            var failed = new ImportResult(new[] { warning, error }, records);
            var warned = new ImportResult(new[] { warning }, records);
            var succeeded = new ImportResult(new List<IValidationResult>(), records);

            Assert.Equal(ImportResultType.Error, failed.Type);
            Assert.Equal(new[] { "a" }, failed.RecordLines);
            Assert.Equal(ImportResultType.Warning, warned.Type);
            Assert.Equal(ImportResultType.Success, succeeded.Type);
            // A record with no results counts as Success and keeps no lines.
            Assert.Null(succeeded.RecordLines);
        }

        [Fact]
        public void PropertyInfoTakesTheAttributesSettings()
        {
            var attribute = typeof(Item).GetProperty("Name").GetCustomAttribute<ImportExportAttribute>();

            var info = new ImportExportPropertyInfo(attribute);

            Assert.Equal("Item Name", info.Label);
            Assert.True(info.IsMandatory);
        }
    }
}
