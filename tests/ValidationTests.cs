/*
 * Tests for ImportValidationManager, which runs rules against either one property value or a whole
 * business object. Value rules take the value by ref, may rewrite it, and return one result per
 * failure. Each rule runs only for its property and action, and only while active. A company
 * file's policy can switch rules off or supply their parameters. Business-rule results are filled
 * in from their rule unless they name another object.
 */
using System;
using System.Linq;
using Huxley.Services.ImportExport.Import.Validation;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ValidationFramework;
using Xunit;

namespace Huxley.Services.ImportExport.Tests
{
    /// <summary>
    /// Value rules, the company policy and business rules, run by the manager.
    /// </summary>
    public class ValidationTests
    {
        /// <summary>
        /// Looks up a CommonImportRules method by name and wraps it as a General, Warning rule on
        /// "Name", with each string becoming a RuleParameter in the given order; the handler must
        /// match the ImportRuleHandler signature or CreateDelegate throws.
        /// </summary>
        private static ImportValidationManager<Item> ManagerWith(string handler, params string[] parameters)
        {
            var method = typeof(CommonImportRules).GetMethod(handler);
            var rule = new ImportRule((ImportRuleHandler)Delegate.CreateDelegate(typeof(ImportRuleHandler), method),
                Severity.Warning, "Name", ImportAction.General);
            rule.Params.AddRange(parameters.Select(p => new RuleParameter { Value = p }));
            // With no company file, the rule runs only with the parameters given here.
            var manager = new ImportValidationManager<Item>(null);
            manager.AddImportRule(rule);
            return manager;
        }

        private static bool Mark(ref string value, ImportRuleArgs e)
        {
            value += e.Rule.Action.ToString()[0];
            return true;
        }

        [Fact]
        public void ValueRuleRewritesTheValueAndReportsTheValueAsItArrived()
        {
            string value = "abcdef";

            // A limit of 4 cuts "abcdef" to "abcd", but the result's parameters keep the text as
            // it arrived, "abcdef".
            var result = ManagerWith("StringMaxLength", "4").Validate(ImportAction.Insert, ref value, "Name", null).Single();

            Assert.Equal("abcd", value);
            Assert.Equal(ValidationCodes.TrimmedToMaxLength, result.Code);
            Assert.Equal(Severity.Warning, result.Severity);
            Assert.Equal("Name", result.PropertyName);
            Assert.Equal(new object[] { "abcdef" }, result.Parameters);
        }

        /// <summary>
        /// Columns are the handler, its parameters joined by '|', the existing entity's Name (or
        /// null for none), the input, the value expected afterwards, and the single code expected,
        /// where Default means no result at all.
        /// </summary>
        [Theory]
        [InlineData("IsEmpty", "", null, "", "", ValidationCodes.CannotBeEmpty)]
        [InlineData("IsNotEmpty", "", null, "a", "a", ValidationCodes.ShouldBeEmpty)]
        [InlineData("IsBoolean", "", null, "y", "", ValidationCodes.UnknownFormat)]
        [InlineData("IsBoolean", "", null, "N", "N", ValidationCodes.Default)]
        [InlineData("IsInteger", "", null, "1.5", "", ValidationCodes.UnknownFormat)]
        [InlineData("IsCurrency", "", null, "12.3x", "", ValidationCodes.UnknownFormat)]
        [InlineData("IsCurrency", "", null, "(1,234.50)", "(1,234.50)", ValidationCodes.Default)]
        [InlineData("IsDouble", "", null, "x", "", ValidationCodes.UnknownFormat)]
        [InlineData("IsDecimal", "", null, "1,000", "", ValidationCodes.UnknownFormat)]
        [InlineData("IsDate", "", null, "2026-02-30", "", ValidationCodes.UnknownFormat)]
        [InlineData("StringMaxLength", "4|false", null, "abcdef", "", ValidationCodes.ReplaceDueToInvalid)]
        [InlineData("StringMaxLength", "0", null, " abcdef ", "abcdef", ValidationCodes.Default)]
        [InlineData("RegularExpressionMatch", "^[A-Z]+$|NONE", null, "abc", "NONE", ValidationCodes.ChangedToDefault)]
        [InlineData("RegularExpressionMatch", "^[A-Z]+$|NONE", "Old", "abc", "", ValidationCodes.ReplaceDueToInvalid)]
        [InlineData("ReplaceNullOrEmpty", "Unnamed", null, "", "Unnamed", ValidationCodes.SetDefaultValue)]
        [InlineData("ReplaceNullOrEmpty", "Unnamed", "Old", "", "Old", ValidationCodes.SetDefaultValue)]
        public void RuleGivesItsValueAndCode(string handler, string parameters, string existingName, string value, string expected, ValidationCodes code)
        {
            // RemoveEmptyEntries turns an empty column into no parameters, not one empty
            // parameter.
            var manager = ManagerWith(handler, parameters.Split('|', StringSplitOptions.RemoveEmptyEntries));
            // An existing entity changes the outcome, e.g. RegularExpressionMatch is expected to
            // give "NONE" on insert but blank the value when "Old" already exists.
            var existing = existingName == null ? null : new Item { Name = existingName };

            var results = manager.Validate(ImportAction.Insert, ref value, "Name", existing);

            Assert.Equal(expected, value);
            // DefaultIfEmpty maps no result to Default, and Single fails if a rule gives more than
            // one result.
            Assert.Equal(code, results.Select(r => r.Code).DefaultIfEmpty(ValidationCodes.Default).Single());
        }

        [Fact]
        public void BlankColumnKeepsTheNullValueOfAnExistingEntity()
        {
            string value = "";

            // The existing Item's Name is null, so the blank column is expected to stay blank with
            // no result, not become "Unnamed".
            var results = ManagerWith("ReplaceNullOrEmpty", "Unnamed").Validate(ImportAction.Update, ref value, "Name", new Item());

            Assert.Equal("", value);
            Assert.Empty(results);
        }

        [Fact]
        public void ActionSelectsRulesOfItsPropertyThatAreActive()
        {
            var manager = new ImportValidationManager<Item>(null);
            // A rule added without an action counts as General and is expected to run for every
            // action, ahead of rules added later.
            manager.AddImportRule(Mark, Severity.Warning, "Name");
            manager.AddImportRule(Mark, Severity.Warning, "Name", ImportAction.Insert);
            manager.AddImportRule(Mark, Severity.Warning, "Name", ImportAction.Update);
            // A rule on another property never runs for "Name".
            manager.AddImportRule(Mark, Severity.Warning, "Other");
            var inactive = new ImportRule(Mark, Severity.Warning, "Name", ImportAction.General);
            manager.AddImportRule(inactive);
            // Switched off after being added, and still expected to be skipped, so activity is
            // checked when Validate runs.
            inactive.IsActive = false;
            string insert = "x", update = "x", general = "x";

            manager.Validate(ImportAction.Insert, ref insert, "Name", null);
            manager.Validate(ImportAction.Update, ref update, "Name", null);
            manager.Validate(ImportAction.General, ref general, "Name", null);

            // Insert runs the General rule then the Insert rule ("xGI"), Update likewise ("xGU"),
            // and General runs only the General one.
            Assert.Equal(new[] { "xGI", "xGU", "xG" }, new[] { insert, update, general });
        }

        [Fact]
        public void PolicySwitchesRulesOffAndGivesTheirParameters()
        {
            var companyFile = ItemService.NewCompanyFile();
            // The policy is expected to switch IsEmpty off, so the empty value gives no result.
            companyFile.Policy.SetRule("Name_IsEmpty", "Item", false);
            companyFile.Policy.SetRule("Name_StringMaxLength", "Order", false);
            var manager = new ImportValidationManager<Item>(companyFile);
            manager.AddImportRule(CommonImportRules.IsEmpty, Severity.Error, "Name");
            // Added with no parameters yet expected to trim to four characters, so its limit must
            // come from the policy.
            manager.AddImportRule(CommonImportRules.StringMaxLength, Severity.Warning, "Name");
            string empty = "", name = "abcdef";

            Assert.Empty(manager.Validate(ImportAction.Insert, ref empty, "Name", null));
            manager.Validate(ImportAction.Insert, ref name, "Name", null);

            Assert.Equal("abcd", name);
        }

        [Fact]
        public void BusinessRuleResultsAreStampedUnlessTiedToAnotherObject()
        {
            var item = new Item { Child = new Item() };
            var manager = new ImportValidationManager<Item>(ItemService.NewCompanyFile());
            // Returning true means no result from this rule.
            manager.AddImportRule((o, e) => true, Severity.Error, "Price");
            // Fails and also adds an extra result tied to the child object with no property name.
            manager.AddImportRule((o, e) =>
            {
                e.Result.Code = ValidationCodes.CannotBeEmpty;
                e.Results.Add(new ValidationResult { Code = ValidationCodes.ShouldBeEmpty, BusinessObject = item.Child, Severity = Severity.Error });
                return false;
            }, Severity.Warning, "Name");

            var results = manager.Validate(ImportAction.Insert, item).ToList();

            // The failing rule's own result gets the item, its property and the rule's severity;
            // the added result keeps its own object, null property and severity.
            Assert.Equal(2, results.Count);
            Assert.Same(item, results[0].BusinessObject);
            Assert.Equal("Name", results[0].PropertyName);
            Assert.Equal(Severity.Warning, results[0].Severity);
            Assert.Same(item.Child, results[1].BusinessObject);
            Assert.Null(results[1].PropertyName);
            Assert.Equal(Severity.Error, results[1].Severity);
        }

        [Fact]
        public void BusinessRulesFollowTheActionAndRefuseANullObject()
        {
            var manager = new ImportValidationManager<Item>(null);
            // Added only for Update, so Insert runs nothing.
            manager.AddImportRule((o, e) => { e.Result.Code = ValidationCodes.UnknownFormat; return false; }, Severity.Error, "Price", ImportAction.Update);

            Assert.Empty(manager.Validate(ImportAction.Insert, new Item()));
            Assert.Single(manager.Validate(ImportAction.Update, new Item()));
            // A null business object is refused with an exception, not an empty result list.
            Assert.Throws<HuxleyApplicationException>(() => manager.Validate(ImportAction.Insert, null));
        }
    }
}
