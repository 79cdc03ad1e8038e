/*
 * Replaces characters that are invalid in paths or file names with underscores, using a general
 * helper that swaps every listed character for one replacement character.
 */
using System.IO;

namespace Zenrilio.SyncCore.Common.ExtensionMethods
{
    public static class StringExtensions
    {
        public static string RemoveInvalidPathCharacters(this string fileOrDirectory)
        {
            if (fileOrDirectory == null)
            {
                return null;
            }

            // replace all invalid path chars
            char[] invalidChars = Path.GetInvalidPathChars() ?? new char[0];
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars() ?? new char[0];
            fileOrDirectory = fileOrDirectory.ReplaceAll(invalidChars, '_');
            // Because '/' is among the invalid file-name characters, the input is treated as a
            // single name rather than a path: "a/b" becomes "a_b".
            fileOrDirectory = fileOrDirectory.ReplaceAll(invalidFileNameChars, '_');

            return fileOrDirectory;
        }


        public static string ReplaceAll(this string @string, char[] oldChars, char newChar)
        {
            if (@string == null)
            {
                return null;
            }

            // A null list means there is nothing to replace, so the string comes back unchanged.
            if (oldChars == null)
            {
                oldChars = new char[0];
            }

            // Each listed character is replaced in its own pass, in list order.
            for (int i = 0; i < oldChars.Length; i++)
            {
                var oldChar = oldChars[i];
                @string = @string.Replace(oldChar, newChar);
            }

            return @string;
        }
    }
}
