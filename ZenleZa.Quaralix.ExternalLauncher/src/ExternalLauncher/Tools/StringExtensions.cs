/*
 * Shortens a string to at most the given length; null, empty or shorter strings are returned
 * unchanged.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    public static class StringExtensions
    {
        public static string Truncate(this string source, int length = 1000)
        {
            if (String.IsNullOrEmpty(source) || source.Length <= length)
            {
                return source;
            }

            return source.Substring(0, length);
        }
    }
}
