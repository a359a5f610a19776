/*
 * Keeps an ordered list of import rules for one domain type and runs the applicable ones against
 * either a whole object or a single raw field value. When rules are added, they are adjusted from
 * the company file's BRV policy, which can deactivate them or add parameters. Validation filters
 * the active rules by handler kind, import action and optionally property name, runs each rule,
 * and keeps only results whose code is not ValidationCodes.Default. The rule views are lazy LINQ
 * queries, so they always reflect the current list and each rule's current IsActive flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.API.Configuration;

namespace Huxley.Services.ImportExport.Import.Validation
{
    internal class ImportValidationManager<T> where T : IDomainObject
    {
        private readonly ICompanyFile _companyFile;
        private readonly IList<ImportRule> _ruleList;

        /// <summary>
        /// Because this is a deferred Where query, a rule switched off after it was added drops out
        /// of every later lookup.
        /// </summary>
        public IEnumerable<ImportRule> Rules
        {
            get
            {
                return _ruleList.Where(r => r.IsActive);
            }
        }

        public IEnumerable<ImportRule> BusinessRules
        {
            get
            {
                return _ruleList.Where(r => r.IsActive && r.BusinessRuleHandler != null);
            }
        }

        public IEnumerable<ImportRule> ImportRules
        {
            get
            {
                return _ruleList.Where(r => r.IsActive && r.ImportRuleHandler != null);
            }
        }

        /// <summary>
        /// Stays null when no company file is given, and then rules are added exactly as built.
        /// </summary>
        protected ISAPIBRVPolicy BrvPolicy { get; private set; }

        public ImportValidationManager(ICompanyFile companyFile)
        {
            _companyFile = companyFile;
            _ruleList = new List<ImportRule>();
            if (companyFile != null)
            {
                BrvPolicy = (ISAPIBRVPolicy)companyFile.BRVPolicy;
            }
        }

        #region Validation Rules

        public void AddImportRules(IEnumerable<ImportRule> rules)
        {
            foreach (var rule in rules)
            {
                AddImportRule(rule);
            }
        }

        public void ClearImportRules()
        {
            _ruleList.Clear();
        }

        /// <summary>
        /// The rule is added to the list before the policy is applied; since lookups are lazy, the
        /// order makes no difference to which rules are found.
        /// </summary>
        public void AddImportRule(ImportRule newRule)
        {
            _ruleList.Add(newRule);
            UpdateRuleWithParams(newRule);
        }

        /// <summary>
        /// Overloads that omit the action register General rules, which run for inserts, updates
        /// and plain General validation.
        /// </summary>
        public void AddImportRule(
            ImportRuleHandler ruleHandler,
            Severity severity,
            string propertyName)
        {
            AddImportRule(ruleHandler, severity, propertyName, ImportAction.General);
        }

        public void AddImportRule(
            ImportRuleHandler ruleHandler,
            Severity severity,
            string propertyName,
            ImportAction action)
        {
            var newRule = new ImportRule(ruleHandler, severity, propertyName, action);
            AddImportRule(newRule);
        }

        public void AddImportRule(
            BusinessRuleHandler ruleHandler,
            Severity severity,
            string propertyName)
        {
            AddImportRule(ruleHandler, severity, propertyName, ImportAction.General);
        }

        public void AddImportRule(
            BusinessRuleHandler ruleHandler,
            Severity severity,
            string propertyName,
            ImportAction action)
        {
            var newRule = new ImportRule(ruleHandler, severity, propertyName, action);
            AddImportRule(newRule);
        }
        #endregion // Validation Rules

        #region Validate

        public IEnumerable<IValidationResult> Validate(ImportAction action, T businessObject)
        {
            return Validate(action, businessObject, string.Empty);
        }

        public IEnumerable<IValidationResult> Validate(ImportAction action, T businessObject, string propertyName)
        {
            // A null object raises HuxleyApplicationException before any rule runs.
            if (businessObject == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.NullCompanyFile);
            }

            var applicableRules = GetBusinessRules(action, propertyName);

            var results = new List<IValidationResult>();
            foreach (var item in applicableRules)
            {
                // No data session is passed, so business handlers get a null session here and
                // ValidateRule creates a ValidationContext from the company file.
                var validationResults = item.ValidateRule(businessObject, _companyFile, null);
                // Results still carrying the default code are discarded, so the placeholder result
                // that each rule starts with is dropped unless the handler set a code on it.
                var validResults = validationResults.Where(r => r.Code != ValidationCodes.Default);
                results.AddRange(validResults);
            }
            return results;
        }

        /// <summary>
        /// The same ref value is passed to each rule in the order the rules were added, so a later
        /// rule sees any rewrite made by an earlier one, and the caller gets the final text.
        /// </summary>
        public IEnumerable<IValidationResult> Validate(ImportAction action, ref string value, string propertyName,
                                                       IDomainObject existingEntity)
        {
            var applicableRules = GetImportRules(action, propertyName);
            var results = new List<IValidationResult>();
            foreach (var item in applicableRules)
            {
                var validationResults = item.ValidateRule(ref value, existingEntity, _companyFile);
                var validResults = validationResults.Where(r => r.Code != ValidationCodes.Default);
                results.AddRange(validResults);
            }
            return results;
        }

        #endregion // Validate

        #region Private Methods

        /// <summary>
        /// For Insert, this returns General and Insert rules; for Update, General and Update rules;
        /// for General, only General rules. For example, a rule registered for Update is skipped
        /// when validating an insert.
        /// </summary>
        protected IEnumerable<ImportRule> GetBusinessRules(ImportAction action, string property)
        {
            IEnumerable<ImportRule> applicableRules = null;
            switch (action)
            {
                case ImportAction.Insert:
                    applicableRules = BusinessRules.Where(r => r.Action != ImportAction.Update);
                    break;
                case ImportAction.Update:
                    applicableRules = BusinessRules.Where(r => r.Action != ImportAction.Insert);
                    break;
                default:
                    applicableRules = BusinessRules.Where(r => r.Action == ImportAction.General);
                    break;
            }
            // A null or empty property name applies no property filter, so every rule for the
            // action is returned.
            if (!string.IsNullOrEmpty(property))
            {
                applicableRules = applicableRules.Where(r => r.PropertyName == property);
            }
            return applicableRules;
        }

        protected IEnumerable<ImportRule> GetImportRules(ImportAction action, string property)
        {
            IEnumerable<ImportRule> applicableRules = null;
            switch (action)
            {
                case ImportAction.Insert:
                    applicableRules = ImportRules.Where(r => r.Action != ImportAction.Update);
                    break;
                case ImportAction.Update:
                    applicableRules = ImportRules.Where(r => r.Action != ImportAction.Insert);
                    break;
                default:
                    applicableRules = ImportRules.Where(r => r.Action == ImportAction.General);
                    break;
            }
            if (!string.IsNullOrEmpty(property))
            {
                applicableRules = applicableRules.Where(r => r.PropertyName == property);
            }
            return applicableRules;
        }

        /// <summary>
        /// Looks the rule up by its Name (for example "Code_CheckLength") and by the domain type's
        /// name, takes the policy's active flag, and appends any policy parameters to those the
        /// rule already has.
        /// </summary>
        protected void UpdateRuleWithParams(ImportRule rule)
        {
            if (BrvPolicy != null)
            {
                var ruleInfo = BrvPolicy.GetRuleInfo(rule.Name, typeof(T).Name);
                rule.IsActive = ruleInfo.IsActive;
                if (ruleInfo.Parameters != null)
                    rule.Params.AddRange(ruleInfo.Parameters);
            }
        }
        #endregion // Private Methods
    }
}
