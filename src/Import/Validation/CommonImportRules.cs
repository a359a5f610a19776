/*
 * Field-level import rules. Each takes the cell text by reference together with the rule arguments
 * and returns true when the text is acceptable. On false it sets a validation code on e.Result,
 * usually replacing the text with an empty, default or shortened form. The account, tax code and
 * currency rules resolve codes through services created from the company file, so the value passed
 * on holds an entity id instead of the code.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ValidationFramework;

namespace Huxley.Services.ImportExport.Import.Validation
{
    internal static class CommonImportRules
    {
        public static bool StringMaxLength(ref string value, ImportRuleArgs e) 
        {
            //An empty string is valid for this rule
            if (value.Length != 0) 
            {
                // Empty text always passes. With at least one parameter the text is trimmed, and
                // the trimmed text is kept even when it passes. A first parameter that does not
                // parse, or is 0, means there is no limit.
                int argc = e.Rule.Parameters.Count();
                if (argc >= 1)
                {
                    value = value.Trim();
                    int maxLength;
                    Int32.TryParse(e.Rule.Parameters.ElementAt(0).Value, out maxLength);
                    // For a limit of 5, abcdefgh becomes abcde and the limit is reported, unless
                    // the second parameter is false, in which case the text is cleared.
                    if (value.Length > maxLength && maxLength != 0)
                    {
                        if (argc >= 2) 
                        {
                            if (e.Rule.Parameters.ElementAt(1).Value == "false")
                            {
                                value = string.Empty;
                                e.Result.Code = ValidationCodes.ReplaceDueToInvalid;
                                return false;
                            }
                        }
                        value = value.Substring(0, maxLength);
                        e.Result.Code = ValidationCodes.TrimmedToMaxLength;
                        e.Result.Parameters = new object[] { maxLength };
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool RegularExpressionMatch(ref string value, ImportRuleArgs e)
        {
            if (value.Length != 0)
            {
                int argc = e.Rule.Parameters.Count();
                if (argc >= 1)
                {
                    var parameter = e.Rule.Parameters.ElementAt(0);
                    string pattern = parameter.Value;
                    // IsMatch succeeds on a match anywhere in the text unless the pattern is
                    // anchored. On a mismatch, a new entity with a second parameter gets that
                    // default; in every other case the text is cleared.
                    if (!Regex.IsMatch(value, pattern))
                    {
                        if (e.ExistingEntity == null && argc >= 2)
                        {
                            value = e.Rule.Parameters.ElementAt(1).Value;
                            e.Result.Code = ValidationCodes.ChangedToDefault;
                            return false;
                        }
                        else
                        {
                            value = string.Empty;
                            e.Result.Code = ValidationCodes.ReplaceDueToInvalid;
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public static bool ReplaceNullOrEmpty(ref string value, ImportRuleArgs e)
        {
            // Only empty text is handled. A new entity takes the default only when exactly one
            // parameter is given. For an existing entity the value becomes its current property
            // value, so the stored value is kept, and the rule fails only when that value is
            // non-empty.
            if (value.Length == 0)
            {
                if (e.ExistingEntity == null)
                {
                    int argc = e.Rule.Parameters.Count();
                    if (argc == 1)
                    {
                        value = e.Rule.Parameters.ElementAt(0).Value;
                        e.Result.Code = ValidationCodes.SetDefaultValue;
                        return false;
                    }
                }
                else 
                {
                    value = Convert.ToString(Utilities.GetPropertyValue(e.ExistingEntity, e.Rule.PropertyName));
                    if (!String.IsNullOrEmpty(value))
                    {
                        e.Result.Code = ValidationCodes.SetDefaultValue;
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool IsEmpty(ref string value, ImportRuleArgs e)
        {
            // Fails when the text is empty; IsNotEmpty below is the mirror rule and fails on any
            // text.
            if (value.Length == 0)
            {
                e.Result.Code = ValidationCodes.CannotBeEmpty;
                return false;
            }
            return true;
        }
        
        public static bool IsNotEmpty(ref string value, ImportRuleArgs e)
        {
            if (value.Length != 0) 
            {
                e.Result.Code = ValidationCodes.ShouldBeEmpty;
                return false;
            }
            return true;
        }

        public static bool IsBoolean(ref string value, ImportRuleArgs e) 
        {
            // Only an exact uppercase Y or N passes, and empty text fails too, whereas SetProperty
            // later treats anything but N as true.
            if (value != "Y" && value != "N") 
            {
                value = string.Empty;
                e.Result.Code = ValidationCodes.UnknownFormat;
                return false;
            }
            return true;
        }

        public static bool IsInteger(ref string value, ImportRuleArgs e) 
        {
            int result;
            // Empty text passes this rule and the other number and date checks, and a failure
            // clears the text. Parsing uses the current culture.
            if (value.Length != 0 && !Int32.TryParse(value, out result)) 
            {
                value = string.Empty;
                e.Result.Code = ValidationCodes.UnknownFormat;
                return false;
            }
            return true;
        }

        public static bool IsCurrency(ref string value, ImportRuleArgs e) 
        {
            decimal result;
            // Currency style allows currency symbols and thousands separators, which the Float
            // style used by IsDouble and IsDecimal rejects, so 1,000 can pass here but fail there.
            if (value.Length != 0 && !Decimal.TryParse(value, NumberStyles.Currency, null, out result))
            {
                value = string.Empty;
                e.Result.Code = ValidationCodes.UnknownFormat;
                return false;
            }
            return true;
        }
        public static bool IsDouble(ref string value, ImportRuleArgs e) 
        {
            double result;
            if (value.Length != 0 && !Double.TryParse(value, NumberStyles.Float, null, out result)) 
            {
                value = string.Empty;
                e.Result.Code = ValidationCodes.UnknownFormat;
                return false;
            }
            return true;
        }

        public static bool IsDecimal(ref string value, ImportRuleArgs e)
        {
            decimal result;
            if (value.Length != 0 && !Decimal.TryParse(value, NumberStyles.Float, null, out result))
            {
                value = string.Empty;
                e.Result.Code = ValidationCodes.UnknownFormat;
                return false;
            }
            return true;
        }

        public static bool IsDate(ref string value, ImportRuleArgs e)
        {
            DateTime result;
            if (value.Length != 0 && !DateTime.TryParse(value, out result))
            {
                value = string.Empty;
                e.Result.Code = ValidationCodes.UnknownFormat;
                return false;
            }

            return true;
        }

        public static bool IsValidAccount(ref string value, ImportRuleArgs e)
        {
            if (value.Length == 0)
            {
                return true;
            }

            // strip out the separator
            value = value.Replace("-", string.Empty);
            int result;
            // With hyphens removed, the text must be exactly five digits. The first digit is the
            // account type, which must be defined in AccountType, and the other four are the
            // number, so 1-2000 looks up type 1, number 2000.
            if (value.Length == 5 && int.TryParse(value, out result))
            {
                int accountType = Convert.ToInt32(value.Substring(0, 1));

                if (Enum.IsDefined(typeof(AccountType), accountType))
                {
                    var type = (AccountType)accountType;
                    IAccountService accountService = e.CompanyFile.Application.CreateService<IAccountService>(e.CompanyFile);
                    IAccount account = accountService.GetAccountByKey(new AccountKey(type, Convert.ToInt32(value.Substring(1))));

                    if (account != null)
                    {
                        // The value passed on becomes the account's id, not the code written in
                        // the file.
                        value = account.Id.ToString();
                        return true;
                    }
                }
            }

            // Any failed step, including an account that is not found, clears the value.
            value = string.Empty;
            e.Result.Code = ValidationCodes.ImportAccountNotFound;
            return false;
        }

        public static bool IsValidTaxCode(ref string value, ImportRuleArgs e)
        {
            if (value.Length != 0)
            {
                ITaxCodeService taxRateService = e.CompanyFile.Application.CreateService<ITaxCodeService>(e.CompanyFile);
                // A matching code becomes the tax code's id. An unknown code clears the value and
                // reports ImportAccountNotFound.
                ITaxCode taxCode = taxRateService.GetTaxCodeByCode(value);
                if (taxCode != null)
                {
                    value = taxCode.Id.ToString();
                }
                else
                {
                    value = string.Empty;
                    e.Result.Code = ValidationCodes.ImportAccountNotFound;
                    return false;
                }
            }
            return true;
        }

        public static bool IsValidCurrency(ref string value, ImportRuleArgs e)
        {
            if (value.Length != 0)
            {
                ICurrencyService service = e.CompanyFile.Application.CreateService<ICurrencyService>(e.CompanyFile);
                // Currency codes resolve the same way, and an unknown code also reports
                // ImportAccountNotFound.
                ICurrency currency = service.GetCurrencyByCode(value);
                if (currency != null)
                {
                    value = currency.Id.ToString();
                }
                else
                {
                    value = string.Empty;
                    e.Result.Code = ValidationCodes.ImportAccountNotFound;
                    return false;
                }
            }
            return true;
        }

    }
}
