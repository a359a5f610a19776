/*
 * Reads items from a CSV or TAB file and validates each record in two passes against an in-memory
 * company file. Main picks the line format from the first argument and fills the company file with
 * accounts, a tax code, a currency and a name-length policy. For every record it runs raw-field
 * rules, copies the fields onto a new Item, runs the object rules, and then prints the combined
 * ImportResult. MapHeader ties header labels to Item properties once, before any record is read.
 * The program ends by printing a count of records for each result type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Huxley.Services.ImportExport.Import;
using Huxley.Services.ImportExport.Import.Validation;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.StandIn;

namespace Huxley.Services.ImportExport.Example
{
    /// <summary>
    /// The caller's part of an import: reads items from a CSV or TAB file, validates each record
    /// against a company file of the host stand-in and prints its result.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var providers = new IDataFormatProvider[] { new CSVFormatProvider(), new TABFormatProvider() };
            // A provider is used only with exactly two arguments and a first argument equal to a
            // provider's Type; anything else prints the usage line and exits with 1.
            var provider = args.Length == 2 ? providers.FirstOrDefault(p => p.Type == args[0]) : null;
            if (provider == null)
            {
                Console.WriteLine("usage: Example CSV|TAB <file>");
                return 1;
            }

            var companyFile = new CompanyFile();
            // Accounts are keyed by type and number, so these are Income 1000 and 2000; 41 and 42
            // are the Ids that account look-ups return.
            companyFile.Accounts[new AccountKey(AccountType.Income, 1000)] = new Account(41);
            companyFile.Accounts[new AccountKey(AccountType.Income, 2000)] = new Account(42);
            companyFile.TaxCodes["GST"] = new TaxCode(3);
            companyFile.Currencies["AUD"] = new Currency(1);
            // The rule is keyed by rule name and type name "Item", and "12" is its one parameter.
            // A name longer than twelve characters is trimmed and warned about, as the tests show
            // for a limit of four.
            companyFile.Policy.SetRule("Name_StringMaxLength", typeof(Item).Name, true, "12");

            var service = new ItemImportService(companyFile);
            var formatter = new LineImportFormatter<Item>();
            var counts = new Dictionary<ImportResultType, int>();
            // The third argument says the file has a header line. Disposing ImportData at the end
            // of the block closes the file.
            using (var data = new ImportData(File.OpenRead(args[1]), provider, true))
            {
                // The header is read once, before the loop, so every record uses the same
                // column-to-property mappings.
                var mappings = MapHeader(data.GetHeader());
                while (!data.EndOfData)
                {
                    var records = formatter.GetNextRecord(data);
                    // Raw validation runs before SetEntity because it can rewrite fields in the
                    // records, for example by replacing a tax code with its Id. Those rewritten
                    // values are the ones copied onto the Item.
                    var results = service.ValidateRawRecord(ImportAction.Insert, records, mappings, null).ToList();
                    var item = formatter.SetEntity(new Item(), records, mappings);
                    // Object rules such as NegativePrice only see the populated Item, so their
                    // results are appended after the raw-field results.
                    results.AddRange(service.ValidateBusinessObject(ImportAction.Insert, item));
                    var result = new ImportResult(results, records);
                    // GetValueOrDefault gives 0 for a type not yet counted, so the first record of
                    // a type stores 1.
                    counts[result.Type] = counts.GetValueOrDefault(result.Type) + 1;

                    Console.WriteLine(result.Type);
                    foreach (var r in result.ValidationResults)
                    {
                        // A result may carry no parameters; a null array prints as an empty list.
                        Console.WriteLine("  {0}: {1} ({2}) {3}", r.PropertyName, r.Code, r.Severity, string.Join(", ", r.Parameters ?? new object[0]));
                    }
                    // Reads every public Item property through reflection, so a property added to
                    // Item shows up here without further changes.
                    Console.WriteLine("  item: " + string.Join(", ", typeof(Item).GetProperties().Select(p => p.Name + "=" + p.GetValue(item))));
                    // RecordLines is null for a successful record, so the empty array skips the
                    // loop.
                    foreach (var line in result.RecordLines ?? new string[0])
                    {
                        Console.WriteLine("  line: " + line);
                    }
                }
            }

            Console.WriteLine("Success {0}, Warning {1}, Error {2}", counts.GetValueOrDefault(ImportResultType.Success),
                counts.GetValueOrDefault(ImportResultType.Warning), counts.GetValueOrDefault(ImportResultType.Error));
            return 0;
        }

        /// <summary>
        /// Maps each header column onto the property whose label it names.
        /// </summary>
        private static List<PropertyMapping> MapHeader(IRecord header)
        {
            // A property whose label is absent from the header gets no mapping. Its rules then
            // have no column to read, and SetEntity leaves the property at its default.
            var mappings = new List<PropertyMapping>();
            foreach (var property in typeof(Item).GetProperties())
            {
                var info = new ImportExportPropertyInfo(property.GetCustomAttribute<ImportExportAttribute>());
                // IndexOf needs an exact, case-sensitive match. For a header "Item Name,Price",
                // Name maps to column 0 and Price to column 1.
                int column = header.Fields.IndexOf(info.Label);
                if (column >= 0)
                {
                    mappings.Add(new PropertyMapping { Property = property.Name, ColumnNumber = column });
                }
            }

            return mappings;
        }
    }

    /// <summary>
    /// Each label is the header text that MapHeader looks for. The three int properties receive the
    /// Ids that the look-up rules write into their fields.
    /// </summary>
    internal class Item : IAggregateRoot
    {
        [ImportExport(Label = "Item Name", IsMandatory = true)]
        public string Name { get; set; }

        [ImportExport(Label = "Price")]
        public decimal Price { get; set; }

        [ImportExport(Label = "Inactive")]
        public bool IsInactive { get; set; }

        [ImportExport(Label = "Income Account")]
        public int IncomeAccount { get; set; }

        [ImportExport(Label = "Tax Code")]
        public int TaxCode { get; set; }

        [ImportExport(Label = "Currency")]
        public int Currency { get; set; }
    }

    internal class ItemImportService : ValidatingImportService<Item>
    {
        public ItemImportService(ICompanyFile companyFile)
            : base(companyFile)
        {
        }

        protected override void AddImportRules()
        {
            // IsEmpty and StringMaxLength both apply to Name. The first reports an error, while
            // the second only warns after trimming.
            ImportValidationManager.AddImportRule(CommonImportRules.IsEmpty, Severity.Error, "Name");
            ImportValidationManager.AddImportRule(CommonImportRules.StringMaxLength, Severity.Warning, "Name");
            ImportValidationManager.AddImportRule(CommonImportRules.IsCurrency, Severity.Warning, "Price");
            ImportValidationManager.AddImportRule(CommonImportRules.IsBoolean, Severity.Warning, "IsInactive");
            ImportValidationManager.AddImportRule(CommonImportRules.IsValidAccount, Severity.Error, "IncomeAccount");
            ImportValidationManager.AddImportRule(CommonImportRules.IsValidTaxCode, Severity.Error, "TaxCode");
            ImportValidationManager.AddImportRule(CommonImportRules.IsValidCurrency, Severity.Error, "Currency");
            // Price has two rules: the format check reports a warning, and this handler reports a
            // negative value as an error.
            ImportValidationManager.AddImportRule(NegativePrice, Severity.Error, "Price");
        }

        /// <summary>
        /// A business rule: an item cannot sell at a negative price.
        /// </summary>
        private static bool NegativePrice(object item, BusinessRuleArgs e)
        {
            // The handler fills the placeholder result in e instead of adding a new one. A price
            // of -3 gives UnknownFormat with -3 as its only parameter, and returning false reports
            // the failure.
            if (((Item)item).Price < 0)
            {
                e.Result.Code = ValidationCodes.UnknownFormat;
                e.Result.Parameters = new object[] { ((Item)item).Price };
                return false;
            }

            return true;
        }
    }
}
