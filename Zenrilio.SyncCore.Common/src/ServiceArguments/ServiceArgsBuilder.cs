/*
 * Converts ServiceArgs to and from command-line form by reflecting over its public properties.
 * GetJoinedArgs regroups raw process arguments into "key: value" entries, and
 * GetServiceArgsFromArray matches each key to a property by name or Alias and converts the text to
 * the property type. The two Get...FromServiceArgs methods go the other way and emit only string,
 * bool and int values. Key matching ignores case, and unknown keys and entries with no separator
 * are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Zenrilio.SyncCore.Common.ExtensionMethods;

namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    public class ServiceArgsBuilder
    {
        public string[] GetArrayFromServiceArgs(ServiceArgs serviceArgs)
        {
            var list = new List<string>();
            var properties = serviceArgs.GetType().GetProperties();

            foreach (var property in properties)
            {
                object value = property.GetValue(serviceArgs, null);
                // A null string property is still emitted, as "Name:" with nothing after it, so
                // the key is kept.
                if (value == null)
                {
                    if (property.PropertyType == typeof(string))
                    {
                        list.Add(property.Name + ":" + string.Empty);
                    }
                    else if (property.PropertyType == typeof(bool))
                    {
                        list.Add(property.Name + ":" + false);
                    }
                }
                // Only string, bool and int values, including an int? that has a value, are
                // written; Guid, enum and other typed values are left out.
                if (value is string)
                {
                    list.Add(property.Name + ":" + value);
                }
                else if (value is bool)
                {
                    list.Add(property.Name + ":" + value);
                }
                else if (value is int)
                {
                    list.Add(property.Name + ":" + value);
                }
            }
            return list.ToArray();
        }

        public string GetStringFromServiceArgs(ServiceArgs serviceArgs)
        {
            string result = string.Empty;
            var properties = serviceArgs.GetType().GetProperties();
            
            foreach (var property in properties)
            {
                object value = property.GetValue(serviceArgs, null);
                if (value == null)
                {
                    if (property.PropertyType == typeof(string))
                    {
                        result += "-" + property.Name;
                    }
                    else if (property.PropertyType == typeof(bool))
                    {
                        result += "-" + property.Name + " False";
                    }
                }
                if (value is string)
                {
                    result += "-" + property.Name + " " + value;
                }
                else if (value is bool)
                {
                    result += "-" + property.Name + " " + value;
                }
                else if (value is int)
                {
                    result += "-" + property.Name + " " + value;
                }
                // One space follows each property, including skipped ones, so entries stay apart;
                // e.g. DataSource "srv" then InitialCatalog "db" gives "-DataSource srv
                // -InitialCatalog db ".
                result += " ";
            }
            return result;
        }

        public ServiceArgs GetServiceArgsFromArray(string[] args)
        {
            ServiceArgs parameters = new ServiceArgs();
            var properties = parameters.GetType().GetProperties(
                 BindingFlags.Instance | BindingFlags.Public);
            foreach (var arg in args)
            {
                // The first space or colon splits the key from the value; e.g. "sid: 5" gives key
                // "sid" and value "5" after spaces and quotes are trimmed.
                int index = arg.IndexOfAny(new[] { ' ', ':' });
                if (index > -1)//gdy nie znaleziono traktujemy to jako błędny zapis argumentu i ignorujemy go
                {
                    string key = arg.Substring(0, index).Trim().ToLower();
                    string valueText = arg.Substring(index + 1, arg.Length - index - 1)
                        .Trim(new[] { ' ', '"', '\'' });
                    // A key matches when it equals, ignoring case, the property name or any of its
                    // Alias names; the first matching property wins.
                    var prop = properties.FirstOrDefault(p => p.GetCustomAttributes(typeof(AliasAttribute), false)
                        .OfType<AliasAttribute>()
                        .Select(alias => alias.Name.ToLower())
                        .Any(alias => alias == key) || p.Name.ToLower() == key);

                    if (prop != null)
                    {
                        var castedValue = CastValue(valueText, prop.PropertyType);
                        prop.SetValue(parameters, castedValue, null);
                    }
                }
            }
            if(parameters.LaunchMessage != null)
                parameters.LaunchMessage = parameters.LaunchMessage.Replace("#LINE#", Environment.NewLine);
            return parameters;
        }

        private object CastValue(string value, Type propertyType)
        {
            // Nullable properties such as int? or Guid? are converted as their underlying type, so
            // "5" for SubiektUserId becomes the int 5.
            Type underlyingType = Nullable.GetUnderlyingType(propertyType);
            if (underlyingType == null)
            {
                return DoCastValue(value, propertyType);
            }
            else
            {
                return DoCastValue(value, underlyingType);
            }
        }

        private object DoCastValue(string value, Type propertyType)
        {
            object castedValue = null;
            // Enums go through EnumUtilities.ToEnum with true as its third argument, Guid text
            // goes through Guid.Parse, and everything else goes through Convert.ChangeType, which
            // throws on text it cannot read.
            if (propertyType.IsEnum)
            {
                castedValue = EnumUtilities.ToEnum(value, propertyType, true);
            }
            else if (propertyType.IsAssignableFrom(typeof(Guid)))
            {
                castedValue = Guid.Parse(value);
            }
            else
            {
                castedValue = Convert.ChangeType(value, propertyType);
            }
            return castedValue;
        }

        public string[] GetJoinedArgs(string[] args)
        {
            var list = new List<string>();
            int i = -1;
            foreach (string arg in args)
            {
                //rozdzielaj tylko argumenty zaczynające się od - lub /
                if (arg.StartsWith("-") || arg.StartsWith("/"))
                {
                    // Each token starting with - or / opens a new entry: the leading sign and one
                    // trailing colon are stripped and a colon is appended, so "/sid:" becomes
                    // "sid:".
                    list.Add(string.Empty);
                    i++;
                    string key = arg.EndsWith(":") ? arg.Substring(1, arg.Length - 2) : arg.Substring(1);
                    list[i] = key + ":";
                }
                else if (i >= 0)
                {

                    // Later tokens join the open entry after a space, so ["-db", "My", "Base"]
                    // becomes "db: My Base"; tokens before the first switch are dropped.
                    list[i] += " " + arg;
                }
            }
            return list.Where(arg => !string.IsNullOrEmpty(arg)).ToArray();
        }
    }
}
