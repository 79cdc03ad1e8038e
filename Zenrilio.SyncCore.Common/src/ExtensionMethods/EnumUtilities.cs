/*
 * Extension methods that parse a string into an enum member through Enum.Parse, by name or numeric
 * value, ignoring case unless told otherwise; unknown names throw.
 */
using System;

namespace Zenrilio.SyncCore.Common.ExtensionMethods
{
    public static class EnumUtilities
    {
        public static T ToEnum<T>(this string value, bool ignoreCase = true)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }

        public static Enum ToEnum(this string value, Type enumType, bool ignoreCase = true)
        {
            return (Enum)Enum.Parse(enumType, value, ignoreCase);
        }
    }
}
