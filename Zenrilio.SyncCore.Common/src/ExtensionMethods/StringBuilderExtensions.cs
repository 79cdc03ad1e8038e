/*
 * Word-joining helpers for StringBuilder. AppendWord puts one space before the word unless the
 * builder is empty or already ends with a space, and LastCharacter reads the final character,
 * throwing on an empty builder.
 */
using System;
using System.Text;

namespace Zenrilio.SyncCore.Common.ExtensionMethods
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendWord(this StringBuilder stringBuilder, string word)
        {
            if (stringBuilder == null)
            {
                throw new ArgumentNullException("stringBuilder");
            }

            // Length is checked first so LastCharacter never sees an empty builder; e.g. "ab" plus
            // "cd" gives "ab cd", and "ab " plus "cd" also gives "ab cd".
            if (stringBuilder.Length > 0 && stringBuilder.LastCharacter()!=' ')
            {
                stringBuilder.Append(" ");
            }

            return stringBuilder.Append(word);
        }

        public static char LastCharacter(this StringBuilder stringBuilder)
        {
            if (stringBuilder == null)
            {
                throw new ArgumentNullException("stringBuilder");
            }
            if (stringBuilder.Length <= 0)
            {
                throw new InvalidOperationException("StringBuilder is empty.");
            }
            return  stringBuilder[stringBuilder.Length - 1];
        }
    }
}
