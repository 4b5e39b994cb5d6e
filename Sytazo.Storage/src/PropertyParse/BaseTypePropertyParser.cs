/*
 * Converts text to a property's type. Blank input gives null for Nullable types, enums are parsed
 * by name or number, and other types go through Convert.ChangeType with the invariant culture.
 */
using System;
using System.Globalization;

namespace Sytazo.Storage.PropertyParse
{
    internal class BaseTypePropertyParser
    {
        public static object Parse(Type propertyType, string stringValue, object originValue = null)
        {
            bool isNullable = propertyType.IsNullable();

            // Nullable 为 null
            if (isNullable && string.IsNullOrWhiteSpace(stringValue))
            {
                return null;
            }

            Type runTimeType = isNullable ? propertyType.GetGenericArguments()[0] : propertyType;
            if (runTimeType.IsEnum)
            {
                return Enum.Parse(runTimeType, stringValue);
            }

            // A non-null originValue is converted instead of the text, so stringValue is ignored
            // for non-enum types in that case.
            if (originValue != null)
            {
                return Convert.ChangeType(originValue, runTimeType, CultureInfo.InvariantCulture);
            }

            return Convert.ChangeType(stringValue, runTimeType, CultureInfo.InvariantCulture);
        }
    }
}
