/*
 * Reads XML attribute values as strings or booleans, with an option to throw on a missing
 * attribute.
 */
using System;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    public static class XmlHelpers
    {
		/// <summary>
		/// A missing attribute returns null unless throwIfAttributeNotFound is set; a null element
		/// always throws.
		/// </summary>
		public static string GetAttributeValue(XElement element, string attributeName, bool throwIfAttributeNotFound)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			XAttribute attribute = element.Attribute(attributeName);
			if (attribute != null)
				return attribute.Value;
			else
				if (throwIfAttributeNotFound)
					throw new InvalidOperationException($"Attribute {attributeName} not found");
			
			return null;
		}

        /// <summary>
        /// "True" or "false" parse case-insensitively; a missing, blank or non-boolean value such
        /// as "1" returns fallbackValue.
        /// </summary>
        public static bool GetAttributeValue(XElement element, string attributeName, bool throwIfAttributeNotFound, bool fallbackValue)
        {
            var stringValue = GetAttributeValue(element, attributeName, throwIfAttributeNotFound);

            if (!string.IsNullOrWhiteSpace(stringValue) && bool.TryParse(stringValue, out bool value))
                return value;

            return fallbackValue;
        }
	}
}
