// Stand-in for the accounting application's API (VALNEVIK.Huxley.*), which no registry serves:
// only the members that src/ and the host stand-in use.
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.API.Validation;
using VALNEVIK.Huxley.ValidationFramework;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    public enum Severity
    {
        Error,
        Warning
    }

    public interface IValidationResult
    {
        ValidationCodes Code { get; set; }

        object[] Parameters { get; set; }

        object BusinessObject { get; set; }

        string PropertyName { get; set; }

        Severity Severity { get; set; }
    }

    public interface IBusinessRule
    {
        IEnumerable<RuleParameter> Parameters { get; }
    }

    public class RuleParameter
    {
        public string Value { get; set; }
    }

    public enum RuleType
    {
        Default
    }

    public delegate bool BusinessRuleHandler(object businessObject, BusinessRuleArgs e);

    /// <summary>
    /// What a business rule handler gets. Results starts with one placeholder result, which
    /// Result gives, so a handler can fill it in without adding anything.
    /// </summary>
    public class BusinessRuleArgs
    {
        public BusinessRuleArgs(IBusinessRule rule, ICompanyFile companyFile, IDataSession dataSession, IValidationContext context)
        {
            Rule = rule;
            CompanyFile = companyFile;
            DataSession = dataSession;
            Context = context;
            Results = new List<IValidationResult> { new ValidationResult() };
        }

        public IBusinessRule Rule { get; private set; }

        public ICompanyFile CompanyFile { get; private set; }

        public IDataSession DataSession { get; private set; }

        public IValidationContext Context { get; private set; }

        public IList<IValidationResult> Results { get; private set; }

        public IValidationResult Result
        {
            get { return Results.FirstOrDefault(); }
        }
    }
}

namespace VALNEVIK.Huxley.ValidationFramework
{
    public class ValidationResult : IValidationResult
    {
        public ValidationCodes Code { get; set; }

        public object[] Parameters { get; set; }

        public object BusinessObject { get; set; }

        public string PropertyName { get; set; }

        public Severity Severity { get; set; }
    }

    public class ValidationContext : IValidationContext
    {
        public ValidationContext(IIntCompanyFile companyFile)
        {
            CompanyFile = companyFile;
        }

        public IIntCompanyFile CompanyFile { get; private set; }
    }
}

namespace VALNEVIK.Huxley.Services.API.Validation
{
    public interface IValidationContext
    {
    }
}

namespace VALNEVIK.Huxley.Services.API.Configuration
{
    /// <summary>
    /// The company's business-rule policy: whether a rule is on, and its parameters.
    /// </summary>
    public interface ISAPIBRVPolicy
    {
        RuleInfo GetRuleInfo(string ruleName, string typeName);
    }

    public class RuleInfo
    {
        public RuleInfo(bool isActive, IEnumerable<RuleParameter> parameters)
        {
            IsActive = isActive;
            Parameters = parameters;
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// May be null.
        /// </summary>
        public IEnumerable<RuleParameter> Parameters { get; private set; }
    }
}
