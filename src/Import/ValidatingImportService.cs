/*
 * Base for import services that validate entities of type T. It builds an ImportValidationManager
 * for the company file, lets derived classes register rules, and validates first the raw text of
 * each mapped column and then the assembled entity. It also exposes which duplicate-check mode and
 * identify-by setting the import accepts.
 */
namespace Huxley.Services.ImportExport.Import
{
    using System.Collections.Generic;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
    using VALNEVIK.Huxley.Services.Core;
    using Validation;

    internal abstract class ValidatingImportService<T> : Service where T : class, IAggregateRoot
    {
        private readonly ImportValidationManager<T> _validationManager;

        protected DuplicateCheckMode _AcceptableMode;
        protected IdentifyBy _AcceptableIdentifyBy;

        public ImportValidationManager<T> ImportValidationManager
        {
            get
            {
                return _validationManager;
            }
        }

        protected ValidatingImportService(ICompanyFile cf) : base(cf)
        {
            _validationManager = new ImportValidationManager<T>(cf);
            // Called from the base constructor, so a derived override runs before the derived
            // constructor body and cannot rely on fields that body sets.
            AddImportRules();
        }

        protected virtual void AddImportRules()
        {
        }

        public IEnumerable<IValidationResult> ValidateRawRecord(ImportAction action, IEnumerable<IRecord> records, IEnumerable<PropertyMapping> mappings, T entity)
        {
            var results = new List<IValidationResult>();
            foreach (IRecord record in records)
            {
                foreach (PropertyMapping mapping in mappings)
                {
                    string value = record.Fields[mapping.ColumnNumber];
                    string valueBeforeValidation = value;

                    // Rules may rewrite the value through ref. A changed value is written back
                    // into the record's fields, so later entity population sees the corrected
                    // text. Records form the outer loop and mappings the inner one, and every
                    // result is collected.
                    IEnumerable<IValidationResult> result = _validationManager.Validate(action, ref value, mapping.Property, entity);

                    results.AddRange(result);
                    if (valueBeforeValidation != value)
                    {
                        record.Fields[mapping.ColumnNumber] = value;
                    }
                }
            }

            return results;
        }

        public IEnumerable<IValidationResult> ValidateBusinessObject(ImportAction action, T entity)
        {
            return _validationManager.Validate(action, entity);
        }

        public DuplicateCheckMode AcceptableMode
        {
            get
            {
                return _AcceptableMode;
            }
            protected set
            {
                _AcceptableMode = value;
            }
        }

        public IdentifyBy AcceptableIdentifyBy
        {
            get
            {
                return _AcceptableIdentifyBy;
            }
            protected set
            {
                _AcceptableIdentifyBy = value;
            }
        }

        /// <summary>
        /// Derived classes should override this to gate which Duplicate check modes make sense during import
        /// </summary>
        /// <param name="identifyBy">the current identify by used for import</param>
        /// <returns></returns>
        public virtual DuplicateCheckMode GetAcceptableMode(IdentifyBy identifyBy)
        {
            // By default identifyBy is ignored and whatever a derived class stored in
            // AcceptableMode is returned.
            return AcceptableMode;
        }
    }
}
