/*
 * Extension and helper methods for enum types: listing values, reading display text from
 * EnumStringAttribute, finding the minimum and maximum values, and converting between enum values
 * and ints. The generic constraints also admit non-enum structs such as int. For that reason
 * several methods call AssertTypeIsAnEnum first, which throws ApplicationException for any type
 * not derived from System.Enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenrilio.Core.SyncDomain.Enums
{
    public static class EnumUtilities
    {
        /// <summary>
        /// For a non-enum T, Enum.GetValues throws ArgumentException before the loop runs. For an
        /// enum, every element passes the as-Enum check, so the list holds all values in GetValues
        /// order.
        /// </summary>
        public static List<T> GetAllEnumValuses<T>()
            where T : struct, IComparable, IConvertible, IFormattable
        {
            var enumValues = new List<T>();
            var enumList = Enum.GetValues(typeof(T));
            foreach (var item in enumList)
            {
                var enumValue = item as Enum;
                if (enumValue != null)
                {
                    enumValues.Add((T)item);
                }
            }

            return enumValues;
        }

        public static string ToUserString(this Enum enumeration, string defaultValue)
        {
            // A value without a declared member, such as (SomeEnum)42, formats as "42", so no
            // field is found and defaultValue is returned. A named member without the attribute
            // returns its name.
            var fieldInfo = enumeration.GetType().GetField(enumeration.ToString());

            if (fieldInfo == null) return defaultValue;

            var attribs = fieldInfo.GetCustomAttributes(true);

            // Only the first EnumStringAttribute is used. Inherited attributes are included
            // because GetCustomAttributes is called with true.
            var stringAttribute = attribs.Where(attribute => attribute is EnumStringAttribute).FirstOrDefault();
        
            return stringAttribute != null ? stringAttribute.ToString() : enumeration.ToString();
        }

        public static string ToUserString(this Enum enumeration)
        {
            // Unnamed values therefore come back as an empty string.
            return enumeration.ToUserString(string.Empty);
        }

        public static bool IsTypeAnEnum(this Type typeToCheck)
        {
            var enumRootType = typeof(Enum);
            // IsSubclassOf is false for System.Enum itself and for Nullable enum types, so both
            // count as non-enums.
            if (!typeToCheck.IsSubclassOf(enumRootType))
            {
                return false;
            }

            return true;
        }

        public static void AssertTypeIsAnEnum(Type typeToCheck)
        {
            if (!IsTypeAnEnum(typeToCheck))
            {
                // The exception carries no message.
                throw new ApplicationException();
            }
        }

        public static int GetMinEnumValue(Type enumType)
        {
            AssertTypeIsAnEnum(enumType);
            var values = Enum.GetValues(enumType);
            var minValue = int.MaxValue;
            // Each value is unboxed as int, which only succeeds when the enum's underlying type is
            // int; other underlying types throw InvalidCastException.
            foreach (int valueInt in values)
            {
                if (valueInt < minValue)
                {
                    minValue = valueInt;
                }
            }

            // Example: values -1, 3 and 7 give -1. An enum with no members returns int.MaxValue.
            return minValue;
        }

        public static int GetMaxEnumValue(Type enumType)
        {
            AssertTypeIsAnEnum(enumType);
            var values = Enum.GetValues(enumType);
            var maxValue = int.MinValue;
            foreach (int valueInt in values)
            {
                if (valueInt > maxValue)
                {
                    maxValue = valueInt;
                }
            }

            // An enum with no members returns int.MinValue.
            return maxValue;
        }

        public static bool IsTypeAnEnum<T>()
            where T : struct, IComparable, IConvertible, IFormattable
        {
            return IsTypeAnEnum(typeof(T));
        }

        public static void AssertTypeIsAnEnum<T>()
            where T : struct, IComparable, IConvertible, IFormattable
        {
            AssertTypeIsAnEnum(typeof(T));
        }

        public static int GetMinEnumValue<TEnum>()
            where TEnum : struct, IComparable, IConvertible, IFormattable
        {
            return GetMinEnumValue(typeof(TEnum));
        }

        public static int GetMaxEnumValue<TEnum>()
            where TEnum : struct, IComparable, IConvertible, IFormattable
        {
            return GetMaxEnumValue(typeof(TEnum));
        }

        public static string GetNameOfValue<TEnum>(TEnum value, bool allowNull)
            where TEnum : struct, IComparable, IConvertible, IFormattable
        {
            AssertTypeIsAnEnum<TEnum>();

            // Enum.GetName returns null for a value with no declared member, so the fallback
            // yields its formatted number, for example "42".
            var name = Enum.GetName(typeof(TEnum), value);
            if (string.IsNullOrWhiteSpace(name))
            {
                name = value.ToString();
            }

            return name;
        }

        public static string GetNameOfValue<TEnum>(TEnum value)
            where TEnum : struct, IComparable, IConvertible, IFormattable
        {
            return GetNameOfValue(value, false);
        }

        public static int ConvertEnumToInt<TEnum>(TEnum enumValue)
            where TEnum : struct, IComparable, IConvertible, IFormattable
        {
            AssertTypeIsAnEnum<TEnum>();

            // Converted through IConvertible, so enums of any underlying type give their value.
            return enumValue.ToInt32(null);
        }

        public static TEnum ConvertIntToEnum<TEnum>(int intValue)
            where TEnum : struct, IComparable, IConvertible, IFormattable
        {
            AssertTypeIsAnEnum<TEnum>();

            // Any int is accepted, even one that matches no declared value; Enum.ToObject fits it
            // to the enum's underlying type.
            return (TEnum)Enum.ToObject(typeof(TEnum), intValue);
        }
    }
}
