using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ValidationFramework;

namespace Huxley.Services.ImportExport.Import.Validation
{
    /// <summary>
    /// A class that will hold all the arguments that will be passed to a rule handler
    /// </summary>
    internal class ImportRuleArgs
    {
        #region Properties

        public ICompanyFile CompanyFile { get; private set; }

        public IDomainObject ExistingEntity { get; private set; }

        public ImportRule Rule { get; private set; }

        /// <summary>
        /// Returns the placeholder result that the constructor adds, unless a handler has removed
        /// it.
        /// </summary>
        public IValidationResult Result
        {
            get
            {
                return Results.FirstOrDefault();
            }
        }

        /// <summary>
        /// List of all the possible results
        /// The handler using this args class will add results to the collection
        /// </summary>
        public IList<IValidationResult> Results { get; private set; }

        #endregion // Properties

        #region Constructor

        public ImportRuleArgs(ImportRule rule, ICompanyFile companyFile, IDomainObject existingEntity)
        {
            Rule = rule;
            CompanyFile = companyFile;
            ExistingEntity = existingEntity;
            Results = new List<IValidationResult>();
            // Every invocation starts with one default result, so handlers can fill in Result
            // without adding anything. The manager filters it out again if it keeps the default
            // code.
            Results.Add(new ValidationResult());
        }

        #endregion // Constructors
    }
}
