/*
 * Defines a validation rule tied to one property that holds one of two handlers: an import handler
 * that checks and may rewrite a raw string value, or a business handler that checks a whole
 * object. The constructor used decides which handler is set, and the other stays null. Each
 * ValidateRule overload first checks that the rule has a name, a property name and a handler. It
 * then builds an args object, invokes the handler and stamps the rule's property name and severity
 * onto the results. Handlers and severity are marked XmlIgnore, while Params is written as a
 * Parameters element of param items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ValidationFramework;

namespace Huxley.Services.ImportExport.Import.Validation
{
    /// <summary>
    /// General rules apply to both inserts and updates, while Insert and Update rules apply only to
    /// their own action, as the manager's rule filters show.
    /// </summary>
    internal enum ImportAction
    {
        General,
        Insert,
        Update
    }

    /// <summary>
    /// The value is passed by ref so a handler can normalise the incoming text, and the caller sees
    /// the rewritten string.
    /// </summary>
    internal delegate bool ImportRuleHandler(ref string value, ImportRuleArgs e);

    internal class ImportRule : IBusinessRule
    {
        #region Variables

        private string _name;

        #endregion // Variables

        #region Properties

        [ReadOnly(true)]
        public string Name
        {
            // Built from the property name and the handler's method name when both are present, so
            // a rule on property "Code" with handler CheckLength is named "Code_CheckLength". The
            // import handler is checked before the business handler.
            get
            {
                if (ImportRuleHandler != null && !string.IsNullOrEmpty(PropertyName))
                    return PropertyName + "_" + ImportRuleHandler.Method.Name;

                if (BusinessRuleHandler != null && !string.IsNullOrEmpty(PropertyName))
                    return PropertyName + "_" + BusinessRuleHandler.Method.Name;

                // Reached only when there is no handler or no property name, and returns whatever
                // the setter or a constructor stored.
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        [ReadOnly(true)]
        public string PropertyName { get; set; }

        [XmlIgnore]
        public ImportRuleHandler ImportRuleHandler { get; private set; }

        [XmlIgnore] // we don't serialize handler
        public BusinessRuleHandler BusinessRuleHandler { get; private set; }

        [XmlArray(ElementName = "Parameters")]
        [XmlArrayItem(ElementName = "param")]
        public List<RuleParameter> Params { get; set; }

        [XmlIgnore] // we don't serialize severity
        public Severity Severity { get; private set; }

        public ImportAction Action { get; private set; }

        public bool IsActive { get; set; }

        public bool IsServerIndependent { get; set; }

        public ValidationCodes ValidationCode { get; private set; }

        [XmlIgnore]
        public RuleType RuleType { get { return RuleType.Default; } }

        [XmlIgnore]
        public string RuleTag
        {
            get
            {
                // Any read of RuleTag throws NotSupportedException.
                throw new NotSupportedException();
            }
        }
        #endregion // Properties

        #region Constructor

        /// <summary>
        /// use only for serialization
        /// </summary>
        public ImportRule() { }

        public ImportRule(ImportRuleHandler ruleHandler, Severity severity, string propertyName, ImportAction action)
        {
            if (ruleHandler != null)
                _name = PropertyName + "_" + ruleHandler.Method.Name;

            Params = new List<RuleParameter>();
            ImportRuleHandler = ruleHandler;
            Severity = severity;
            PropertyName = propertyName;
            Action = action;

            // New rules start active; the manager may later switch them off from the company
            // policy.
            IsActive = true; // set this as default active.
        }

        public ImportRule(BusinessRuleHandler ruleHandler, Severity severity, string propertyName, ImportAction action)
        {
            if (ruleHandler != null)
                _name = PropertyName + "_" + ruleHandler.Method.Name;

            Params = new List<RuleParameter>();
            BusinessRuleHandler = ruleHandler;
            Severity = severity;
            PropertyName = propertyName;
            Action = action;

            IsActive = true; // set this as default active.
        }

        #endregion // Constructor

        #region Methods

        [XmlIgnore]
        public IEnumerable<RuleParameter> Parameters { get { return Params; } }

        /// <summary>
        /// Requires a non-blank name, a non-blank property name and at least one handler, and
        /// ValidateRule throws when any of these is missing.
        /// </summary>
        private bool IsRuleValid()
        {
            if (Name.Trim().Length > 0)
            {
                if (Name.Trim().Length > 0 && PropertyName.Trim().Length > 0)
                {
                    if (ImportRuleHandler != null || BusinessRuleHandler != null)
                        return true;
                }
            }
            return false;
        }

        public IEnumerable<IValidationResult> ValidateRule(ref string value, IDomainObject existingEntity, ICompanyFile companyFile)
        {
            if (!IsRuleValid())
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidBusinessRule, "Invalid Import Rule: " + _name);
            }
            // The original text is kept before the handler can change it, so results report what
            // was in the input rather than the rewritten value.
            var orgValue = value;
            // Create a rule Args and invoke the rule
            var ruleArgs = new ImportRuleArgs(this, companyFile, existingEntity);
            ImportRuleHandler(ref value, ruleArgs);

            foreach (var result in ruleArgs.Results)
            {
                // Every result is overwritten with this rule's property, severity and entity,
                // including the placeholder result that ImportRuleArgs adds up front.
                result.Parameters = new object[] { orgValue };
                result.BusinessObject = existingEntity;
                result.PropertyName = PropertyName;
                result.Severity = Severity;
            }
            return ruleArgs.Results;
        }

        /// <summary>
        /// Both shorter overloads pass nulls down to the four-argument version, which creates a
        /// ValidationContext when none is given.
        /// </summary>
        public IEnumerable<IValidationResult> ValidateRule(object businessObject)
        {
            return ValidateRule(businessObject, null, null);
        }

        public IEnumerable<IValidationResult> ValidateRule(object businessObject, ICompanyFile companyFile, IDataSession dataSession)
        {
            return ValidateRule(businessObject, companyFile, dataSession, null);
        }

        public IEnumerable<IValidationResult> ValidateRule(object businessObject, ICompanyFile companyFile, IDataSession dataSession, VALNEVIK.Huxley.Services.API.Validation.IValidationContext context)
        {
            if (!IsRuleValid())
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidBusinessRule, "Invalid Business Rule: " + _name);
            }
            if (context == null) 
                context = new ValidationContext(companyFile as IIntCompanyFile);

            // Create a rule Args and invoke the rule
            var ruleArgs = new BusinessRuleArgs(this, companyFile, dataSession, context);
            BusinessRuleHandler.Invoke(businessObject, ruleArgs);

            foreach (var result in ruleArgs.Results)
            {
                // Only results that the handler left without a business object are filled in, so a
                // handler can point a result at a different object and keep its own property and
                // severity.
                if (result.BusinessObject == null)
                {
                    result.BusinessObject = businessObject;
                    result.PropertyName = PropertyName;
                    result.Severity = Severity;
                }
            }
            return ruleArgs.Results;
        }
        #endregion // Methods
    }
}
