/*
 * Lets an enum field carry display text, given either as a literal or read from a public static
 * string property on a resource type. ResourceHelper does the lookup by reflection, and ToString
 * hands the stored text to ToUserString.
 */
using System;
using System.Reflection;

namespace Zenrilio.Core.SyncDomain.Enums
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumStringAttribute : Attribute
    {
        private readonly string text;

        public EnumStringAttribute(string value)
        {
            this.text = value;
        }

        /// <summary>
        /// The resource text is read once, when the attribute is constructed. When either argument
        /// is null the lookup returns null, and text stays null.
        /// </summary>
        public EnumStringAttribute(Type resourceType, string resourceName)
        {
            this.text = ResourceHelper.GetResourceLookup(resourceType, resourceName);
        }

        public override string ToString()
        {
            return this.text.ToString();
        }
    }

    public class ResourceHelper
    {
        public static string GetResourceLookup(Type resourceType, string resourceName)
        {
            if (resourceType != null && resourceName != null)
            {
                // Only public static properties are found, so an instance or non-public property
                // counts as missing and throws.
                var property = resourceType.GetProperty(
                    resourceName,
                    BindingFlags.Static | BindingFlags.Public);

                if (property == null)
                {
                    throw new InvalidOperationException(string.Format("Type Does Not Have Property"));
                }

                if (property.PropertyType != typeof(string))
                {
                    throw new InvalidOperationException(string.Format("Resource Property is Not String Type"));
                }
                
                return (string)property.GetValue(null, null);
            }

            return null;
        }
    }
}
