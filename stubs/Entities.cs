// Stand-in for the accounting application's API (VALNEVIK.Huxley.*), which no registry serves:
// only the members that src/ and the host stand-in use.
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>
    /// The first digit of a five-digit account number; a digit that no member has is no type.
    /// </summary>
    public enum AccountType
    {
        Asset = 1,
        Liability = 2,
        Equity = 3,
        Income = 4,
        Expense = 5
    }

    /// <summary>
    /// Equal keys find the same account.
    /// </summary>
    public record AccountKey(AccountType Type, int Number);

    public interface IAccount
    {
        int Id { get; }
    }

    public interface ITaxCode
    {
        int Id { get; }
    }

    public interface ICurrency
    {
        int Id { get; }
    }
}

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>
    /// Each look-up gives null when the company file has no such record.
    /// </summary>
    public interface IAccountService
    {
        IAccount GetAccountByKey(AccountKey key);
    }

    public interface ITaxCodeService
    {
        ITaxCode GetTaxCodeByCode(string code);
    }

    public interface ICurrencyService
    {
        ICurrency GetCurrencyByCode(string code);
    }
}
