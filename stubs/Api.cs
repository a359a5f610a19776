// Stand-in for the accounting application's API (VALNEVIK.Huxley.*), which no registry serves:
// only the members that src/ and the host stand-in use.
using System;
using System.Collections;

namespace VALNEVIK.Huxley.API
{
    public enum ExceptionCodes
    {
        Unknown,
        GenericFaultMessage,
        Warning,
        NullCompanyFile,
        InvalidBusinessRule
    }

    /// <summary>
    /// Default is what a new validation result holds.
    /// </summary>
    public enum ValidationCodes
    {
        Default,
        SetDefaultValue,
        ChangedToDefault,
        ReplaceDueToInvalid,
        TrimmedToMaxLength,
        CannotBeEmpty,
        ShouldBeEmpty,
        UnknownFormat,
        ImportAccountNotFound
    }

    /// <summary>
    /// An application fault that keeps its code.
    /// </summary>
    public class HuxleyApplicationException : Exception
    {
        public ExceptionCodes Code { get; private set; }

        public HuxleyApplicationException(ExceptionCodes code)
            : this(code, code.ToString())
        {
        }

        public HuxleyApplicationException(ExceptionCodes code, string message)
            : base(message)
        {
            Code = code;
        }

        public HuxleyApplicationException(ExceptionCodes code, Exception inner)
            : base(code.ToString(), inner)
        {
            Code = code;
        }
    }

    public static class Utilities
    {
        /// <summary>
        /// The value of a public property by name; a dotted path walks through child objects and
        /// through the first item of a list. A null on the way gives null.
        /// </summary>
        public static object GetPropertyValue(object entity, string propertyName)
        {
            object value = entity;
            foreach (string name in propertyName.Split('.'))
            {
                var list = value as IList;
                if (list != null)
                {
                    value = list.Count > 0 ? list[0] : null;
                }

                if (value == null)
                {
                    return null;
                }

                value = value.GetType().GetProperty(name).GetValue(value, null);
            }

            return value;
        }
    }
}

namespace VALNEVIK.Huxley.API.Configuration
{
    public enum ComplianceRegion
    {
    }

    public enum ProductCode
    {
    }
}
