// Stand-in for the host: the accounting program and its company file. It holds the accounts, tax
// codes, currencies and rule policy that its caller puts in it, and answers the look-ups of the
// application's services from them. Not the real program.
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Services.API.Configuration;

namespace VALNEVIK.Huxley.StandIn
{
    public class CompanyFile : IIntCompanyFile
    {
        public CompanyFile()
        {
            Accounts = new Dictionary<AccountKey, IAccount>();
            TaxCodes = new Dictionary<string, ITaxCode>();
            Currencies = new Dictionary<string, ICurrency>();
            Policy = new RulePolicy();
            Application = new HostApplication();
        }

        public IDictionary<AccountKey, IAccount> Accounts { get; private set; }

        /// <summary>
        /// Keyed by code.
        /// </summary>
        public IDictionary<string, ITaxCode> TaxCodes { get; private set; }

        /// <summary>
        /// Keyed by code.
        /// </summary>
        public IDictionary<string, ICurrency> Currencies { get; private set; }

        public RulePolicy Policy { get; private set; }

        public object BRVPolicy
        {
            get { return Policy; }
        }

        public IApplication Application { get; private set; }
    }

    /// <summary>
    /// A rule that no call to SetRule names is active and has no parameters.
    /// </summary>
    public class RulePolicy : ISAPIBRVPolicy
    {
        private readonly Dictionary<(string, string), RuleInfo> _rules = new Dictionary<(string, string), RuleInfo>();

        public void SetRule(string ruleName, string typeName, bool isActive, params string[] parameters)
        {
            _rules[(ruleName, typeName)] = new RuleInfo(isActive, parameters.Select(p => new RuleParameter { Value = p }).ToList());
        }

        public RuleInfo GetRuleInfo(string ruleName, string typeName)
        {
            RuleInfo info;
            return _rules.TryGetValue((ruleName, typeName), out info) ? info : new RuleInfo(true, null);
        }
    }

    /// <summary>
    /// Gives the account, tax code and currency services of a company file.
    /// </summary>
    public class HostApplication : IApplication
    {
        public T CreateService<T>(ICompanyFile companyFile)
        {
            return (T)(object)new LookupService((CompanyFile)companyFile);
        }
    }

    internal class LookupService : IAccountService, ITaxCodeService, ICurrencyService
    {
        private readonly CompanyFile _companyFile;

        public LookupService(CompanyFile companyFile)
        {
            _companyFile = companyFile;
        }

        public IAccount GetAccountByKey(AccountKey key)
        {
            return Find(_companyFile.Accounts, key);
        }

        public ITaxCode GetTaxCodeByCode(string code)
        {
            return Find(_companyFile.TaxCodes, code);
        }

        public ICurrency GetCurrencyByCode(string code)
        {
            return Find(_companyFile.Currencies, code);
        }

        private static TV Find<TK, TV>(IDictionary<TK, TV> records, TK key) where TV : class
        {
            TV record;
            return records.TryGetValue(key, out record) ? record : null;
        }
    }

    public class Account : IAccount
    {
        public Account(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    public class TaxCode : ITaxCode
    {
        public TaxCode(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    public class Currency : ICurrency
    {
        public Currency(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }
}
