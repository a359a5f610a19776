/*
 * Base for formatters that build entities of type T from imported records. Derived classes decide
 * how records are grouped per entity and how mappings are applied. They share SetProperty, which
 * resolves a dotted property path by reflection and converts cell text to the property's type, and
 * ParseEnum, which maps text to an enum member or a fallback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using System;


namespace Huxley.Services.ImportExport
{
    internal abstract class EntityFormatterBase<T> : IEntityFormatter<T> where T : class, IAggregateRoot
    {
        public abstract IEnumerable<IRecord> GetNextRecord(Import.IImportData data);

        public abstract T SetEntity(T entity, IEnumerable<IRecord> data, IEnumerable<PropertyMapping> mappings);

        protected static void SetProperty(T entity, string propertyName, string value)
        {
            // Null or empty text returns at once, so an empty cell leaves the current property
            // value untouched.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            PropertyInfo prop = null;
            object targetEntity = entity;
            // The path is walked one segment at a time. The first segment is looked up on T. After
            // that, targetEntity becomes the object that owns the previous property, and the next
            // segment is looked up on that property's declared type, or, for a generic property,
            // on the runtime type of the list's first element. For Address.City, the value is set
            // on entity.Address.
            string[] refs = propertyName.Split('.');
            foreach (string propName in refs)
            {
                if (prop == null)
                {
                    prop = typeof(T).GetProperty(propName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                }
                else if (prop.PropertyType.IsGenericType)
                {
                    var list = (IList)prop.GetValue(targetEntity, null);
                    // An empty list leaves nothing to set on, so when this is the last segment,
                    // the check below rejects the path.
                    targetEntity = null;
                    if (list.Count>0)
                    {
                        targetEntity = list[0];
                        prop = list[0].GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    }
                }
                else
                {
                    targetEntity = prop.GetValue(targetEntity, null);
                    prop = prop.PropertyType.GetProperty(propName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                }

                if (prop == null)
                {
                    break;
                }
            }

            if (targetEntity == null || prop == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.Warning, "SetProperty: Invalid Property Name: " + propertyName + " for type: " + typeof(T));
            }

            Type type = prop.PropertyType;
            try
            {
                object obj;
                if (type == typeof(bool) || type == typeof(bool?))
                {
                    // Any text other than N, in either case, counts as true, so Y, 0 and yes all
                    // give true.
                    obj = value.ToUpperInvariant() != "N";
                }
                else if (type == typeof(int) || type == typeof(int?))
                {
                    obj = int.Parse(value, System.Globalization.NumberStyles.Any);
                }
                else if (type == typeof(decimal) || type == typeof(decimal?))
                {
                    obj = decimal.Parse(value, System.Globalization.NumberStyles.Any);
                }
                else if (type == typeof(double) || type == typeof(double?))
                {
                    obj = double.Parse(value, System.Globalization.NumberStyles.Any);
                }
                else if (type == typeof(DateTime) || type == typeof(DateTime?))
                {
                    obj = DateTime.Parse(value);
                }
                else if (type.IsEnum)
                {
                    obj = Enum.Parse(type, value);
                }
                else
                {
                    obj = Convert.ChangeType(value, type);
                }

                // A read-only property is converted but left unchanged. Any parse or set failure
                // is reported as a warning naming the property and its type.
                if (prop.CanWrite)
                {
                    prop.SetValue(targetEntity, obj, null);
                }
            }
            catch
            {
                throw new HuxleyApplicationException(ExceptionCodes.Warning, "Casting failed: Invalid Property Name: " + prop.Name + " for type: " + type);
            }
        }

        protected static TE ParseEnum<TE>(string value, TE defaultValue)
        {
            // Numeric text is accepted only when a defined member has that value. Other text must
            // match a member name exactly after trimming, even though Enum.Parse then ignores
            // case. For an enum with A=1 and B=2, 2 and " B " give B, while 3 and b give
            // defaultValue.
            var values = Enum.GetValues(typeof(TE));
            int intValue;
            if (int.TryParse(value, out intValue))
            {
                foreach (var e in values)
                {
                    if ((int)e == intValue)
                    {
                        return (TE)Enum.Parse(typeof(TE), value, true);
                    }
                }
            }
            else
            {
                foreach (var e in values)
                {
                    if (e.ToString() == value.Trim())
                    {
                        return (TE)Enum.Parse(typeof(TE), value.Trim(), true);
                    }
                }
            }

            return defaultValue;

        }
    }
}
