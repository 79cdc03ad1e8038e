/*
 * A Json.NET converter that reads a System.Version from a JSON object with _Major, _Minor, _Build
 * and _Revision properties. ReadJson walks the object's properties and picks out the four parts by
 * exact name. It then builds a Version from whichever parts are present and non-negative, and
 * throws when major or minor is missing.
 */
using System;
using System.IO;

using Newtonsoft.Json;

namespace Zenrilio.SyncCore.Common.Utils
{
    /// <summary>
    /// Klasa do parsowania typu Version.
    /// </summary>
    public sealed class VersionConverter : JsonConverter
    {
        /// <summary>
        /// Names are compared ordinally, so "_major" or "Major" is ignored.
        /// </summary>
        private const string MAJOR_PROPERTY_NAME = "_Major";
        private const string MINOR_PROPERTY_NAME = "_Minor";
        private const string BUILD_PROPERTY_NAME = "_Build";
        private const string REVISION_PROPERTY_NAME = "_Revision";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Version);
        }

        /// <summary>
        /// Expects the reader to be positioned on the object's StartObject. Each Read advances by
        /// one token.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            int? majorVersion = null, minorVersion = null, buildVersion = null, revisionVersion = null;

            // The loop ends at the first token that is not a property name, normally EndObject, or
            // at the end of the input.
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.PropertyName)
                {
                    break;
                }

                var propertyName = (string)reader.Value;

                // For an unrecognised name, a single-token value is read here and then passed over
                // by the next Read.
                if (reader.Read())
                {
                    if (MAJOR_PROPERTY_NAME.Equals(propertyName, StringComparison.Ordinal))
                    {
                        // Deserialize<int> reads the current value token. A value that isn't an
                        // integer makes Json.NET throw.
                        majorVersion = serializer.Deserialize<int>(reader);
                    }
                    else if (MINOR_PROPERTY_NAME.Equals(propertyName, StringComparison.Ordinal))
                    {
                        minorVersion = serializer.Deserialize<int>(reader);
                    }
                    else if (BUILD_PROPERTY_NAME.Equals(propertyName, StringComparison.Ordinal))
                    {
                        buildVersion = serializer.Deserialize<int>(reader);
                    }
                    else if (REVISION_PROPERTY_NAME.Equals(propertyName, StringComparison.Ordinal))
                    {
                        revisionVersion = serializer.Deserialize<int>(reader);
                    }
                }
            }

            // Major and minor are required; build and revision are only used when present and
            // set (System.Version writes an unset part as -1), and revision only together with
            // build.
            if (majorVersion.HasValue && minorVersion.HasValue)
            {
                // Examples: {"_Major":1,"_Minor":2,"_Build":3,"_Revision":-1} gives 1.2.3, and
                // {"_Major":1,"_Minor":2,"_Build":-1,"_Revision":4} gives 1.2.
                if (buildVersion.HasValue && buildVersion.Value >= 0)
                {
                    if (revisionVersion.HasValue && revisionVersion.Value >= 0)
                    {
                        return new Version(majorVersion.Value, minorVersion.Value, buildVersion.Value, revisionVersion.Value);
                    }

                    return new Version(majorVersion.Value, minorVersion.Value, buildVersion.Value);
                }

                return new Version(majorVersion.Value, minorVersion.Value);
            }

            // Reached when _Major or _Minor is absent, for example with {"_Major":1}.
            throw new InvalidDataException("Invalid Version structure.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
