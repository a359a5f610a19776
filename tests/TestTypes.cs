/*
 * Defines the Item entity and the ItemService that the tests validate and read into.
 * NewCompanyFile builds the records that the look-up tests expect to find, and AddImportRules
 * registers the rules those tests trigger.
 */
using System;
using System.Collections.Generic;
using Huxley.Services.ImportExport.Import;
using Huxley.Services.ImportExport.Import.Validation;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.StandIn;

namespace Huxley.Services.ImportExport.Tests
{
    /// <summary>
    /// Only Name carries the attribute. The tests map every other property by its name, with dotted
    /// paths for Child and Lines.
    /// </summary>
    internal class Item : IAggregateRoot
    {
        [ImportExport(Label = "Item Name", IsMandatory = true)]
        public string Name { get; set; }

        public bool Inactive { get; set; }

        public int Account { get; set; }

        public decimal Price { get; set; }

        public double Weight { get; set; }

        public DateTime Date { get; set; }

        public DayOfWeek Day { get; set; }

        public Item Child { get; set; }

        public List<Item> Lines { get; set; }
    }

    /// <summary>
    /// The caller's service, as the application derives one.
    /// </summary>
    internal class ItemService : ValidatingImportService<Item>
    {
        public ItemService(ICompanyFile companyFile)
            : base(companyFile)
        {
            // Tests read this value back through GetAcceptableMode.
            AcceptableMode = (DuplicateCheckMode)2;
        }

        /// <summary>
        /// A company file holding account 1-2345 (Id 7), tax code GST (3) and currency AUD (5),
        /// whose policy limits Name to four characters.
        /// </summary>
        public static CompanyFile NewCompanyFile()
        {
            var companyFile = new CompanyFile();
            // An Asset account is typed by digit 1, so this record is what "1-2345" and "12345"
            // look up.
            companyFile.Accounts[new AccountKey(AccountType.Asset, 2345)] = new Account(7);
            companyFile.TaxCodes["GST"] = new TaxCode(3);
            companyFile.Currencies["AUD"] = new Currency(5);
            // The limit "4" is what trims "Widget" to "Widg".
            companyFile.Policy.SetRule("Name_StringMaxLength", "Item", true, "4");
            return companyFile;
        }

        protected override void AddImportRules()
        {
            ImportValidationManager.AddImportRule(CommonImportRules.IsEmpty, Severity.Error, "Name");
            ImportValidationManager.AddImportRule(CommonImportRules.StringMaxLength, Severity.Warning, "Name");
            ImportValidationManager.AddImportRule(CommonImportRules.IsValidAccount, Severity.Error, "Account");
            ImportValidationManager.AddImportRule(CommonImportRules.IsValidTaxCode, Severity.Error, "TaxCode");
            ImportValidationManager.AddImportRule(CommonImportRules.IsValidCurrency, Severity.Error, "Currency");
            // This rule is registered for inserts only, unlike the other rules here.
            ImportValidationManager.AddImportRule(NegativePrice, Severity.Error, "Price", ImportAction.Insert);
        }

        private static bool NegativePrice(object item, BusinessRuleArgs e)
        {
            if (((Item)item).Price < 0)
            {
                // Only the code is set, so the result carries no parameters.
                e.Result.Code = ValidationCodes.UnknownFormat;
                return false;
            }

            return true;
        }
    }
}
