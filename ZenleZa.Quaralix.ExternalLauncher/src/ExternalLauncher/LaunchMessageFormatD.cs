/*
 * Converts a launch message to and from JSON text. Read parses everything the reader supplies and
 * requires an object root, a Product that ArtifactIdentity.TryParse accepts, and four boolean
 * flags. It then fills the string fields leniently and returns the message only if
 * HasNecessaryData holds, giving null for every rejection including malformed JSON. Write emits a
 * caller-supplied header line followed by an indented JSON object whose keys are the LaunchMessage
 * property names, the same names Read looks up. Lookups try the exact key first, then fall back to
 * a case-insensitive match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    internal static class LaunchMessageFormatD
    {
        /// <summary>
        /// Only JsonException is caught, so exceptions from the reader itself or from
        /// ArtifactIdentity.TryParse still propagate to the caller.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "codevirtualization")]
        internal static LaunchMessage Read(TextReader reader)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(reader.ReadToEnd());
                JsonElement root = document.RootElement;
                ArtifactIdentity product;
                bool productDatabaseIntegratedSecurity;
                bool productDatabaseEncryptedConnection;
                bool distributionDatabaseIntegratedSecurity;
                bool distributionDatabaseEncryptedConnection;

                // The checks short-circuit left to right, so a non-object root stops before any
                // property lookup, which would otherwise throw on an array or scalar. The four
                // flags are mandatory: a flag given as the string "true" instead of the literal
                // true rejects the whole message.
                if (root.ValueKind != JsonValueKind.Object ||
                    !ArtifactIdentity.TryParse(ReadJsonString(root, nameof(LaunchMessage.Product)), out product) ||
                    !TryReadJsonBoolean(root, nameof(LaunchMessage.ProductDatabaseIntegratedSecurity), out productDatabaseIntegratedSecurity) ||
                    !TryReadJsonBoolean(root, nameof(LaunchMessage.ProductDatabaseEncryptedConnection), out productDatabaseEncryptedConnection) ||
                    !TryReadJsonBoolean(root, nameof(LaunchMessage.DistributionDatabaseIntegratedSecurity), out distributionDatabaseIntegratedSecurity) ||
                    !TryReadJsonBoolean(root, nameof(LaunchMessage.DistributionDatabaseEncryptedConnection), out distributionDatabaseEncryptedConnection))
                {
                    return null;
                }

                // String fields are optional here. A missing, null or non-string value simply
                // becomes null, and completeness is left to HasNecessaryData below.
                var launchMessage = new LaunchMessage()
                {
                    Product = product,
                    ProductDatabaseServerName = ReadJsonString(root, nameof(LaunchMessage.ProductDatabaseServerName)),
                    ProductDatabaseName = ReadJsonString(root, nameof(LaunchMessage.ProductDatabaseName)),
                    ProductDatabaseIntegratedSecurity = productDatabaseIntegratedSecurity,
                    ProductDatabaseLoginName = ReadJsonString(root, nameof(LaunchMessage.ProductDatabaseLoginName)),
                    ProductDatabaseLoginPassword = ReadJsonString(root, nameof(LaunchMessage.ProductDatabaseLoginPassword)),
                    ProductDatabaseEncryptedConnection = productDatabaseEncryptedConnection,
                    ProductDatabaseImpersonatedUserName = ReadJsonString(root, nameof(LaunchMessage.ProductDatabaseImpersonatedUserName)),
                    WorkingDirectory = ReadJsonString(root, nameof(LaunchMessage.WorkingDirectory)),
                    BinariesDirectory = ReadJsonString(root, nameof(LaunchMessage.BinariesDirectory)),
                    ConfigDirectory = ReadJsonString(root, nameof(LaunchMessage.ConfigDirectory)),
                    DeploymentName = ReadJsonString(root, nameof(LaunchMessage.DeploymentName)),
                    StartupFile = ReadJsonString(root, nameof(LaunchMessage.StartupFile)),
                    DistributionDatabaseServerName = ReadJsonString(root, nameof(LaunchMessage.DistributionDatabaseServerName)),
                    DistributionDatabaseName = ReadJsonString(root, nameof(LaunchMessage.DistributionDatabaseName)),
                    DistributionDatabaseIntegratedSecurity = distributionDatabaseIntegratedSecurity,
                    DistributionDatabaseLoginName = ReadJsonString(root, nameof(LaunchMessage.DistributionDatabaseLoginName)),
                    DistributionDatabaseLoginPassword = ReadJsonString(root, nameof(LaunchMessage.DistributionDatabaseLoginPassword)),
                    DistributionDatabaseEncryptedConnection = distributionDatabaseEncryptedConnection,
                    DistributionDatabaseImpersonatedUserName = ReadJsonString(root, nameof(LaunchMessage.DistributionDatabaseImpersonatedUserName)),
                    LauncherLocation = ReadJsonString(root, nameof(LaunchMessage.LauncherLocation)),
                    LaunchScenarioName = ReadJsonString(root, nameof(LaunchMessage.LaunchScenarioName)),
                    ProductVersionDisplayNameShort = ReadJsonString(root, nameof(LaunchMessage.ProductVersionDisplayNameShort)),
                    ProductVersionDisplayName = ReadJsonString(root, nameof(LaunchMessage.ProductVersionDisplayName))
                };

                return launchMessage.HasNecessaryData ? launchMessage : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Product is written via ToString so that Read can parse it back with
        /// ArtifactIdentity.TryParse. Booleans serialize as JSON true/false literals, which
        /// TryReadJsonBoolean requires, and null strings serialize as JSON null, which
        /// ReadJsonString maps back to null.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "codevirtualization")]
        internal static string Write(LaunchMessage launchMessage, string header)
        {
            // 1024 is only the initial capacity; the builder grows if the header and JSON exceed
            // it.
            StringBuilder sb = new StringBuilder(1024);

            // AppendLine uses Environment.NewLine, so the separator between header and JSON
            // depends on the platform. The JSON that follows has no trailing newline.
            sb.AppendLine(header);

            // Dictionary keys are written exactly as given, since no key naming policy is set, so
            // they match the nameof keys Read tries first in its case-sensitive lookup.
            sb.Append(JsonSerializer.Serialize(new Dictionary<string, object>()
            {
                [nameof(LaunchMessage.Product)] = launchMessage.Product.ToString(),
                [nameof(LaunchMessage.ProductDatabaseServerName)] = launchMessage.ProductDatabaseServerName,
                [nameof(LaunchMessage.ProductDatabaseName)] = launchMessage.ProductDatabaseName,
                [nameof(LaunchMessage.ProductDatabaseIntegratedSecurity)] = launchMessage.ProductDatabaseIntegratedSecurity,
                [nameof(LaunchMessage.ProductDatabaseLoginName)] = launchMessage.ProductDatabaseLoginName,
                [nameof(LaunchMessage.ProductDatabaseLoginPassword)] = launchMessage.ProductDatabaseLoginPassword,
                [nameof(LaunchMessage.ProductDatabaseEncryptedConnection)] = launchMessage.ProductDatabaseEncryptedConnection,
                [nameof(LaunchMessage.ProductDatabaseImpersonatedUserName)] = launchMessage.ProductDatabaseImpersonatedUserName,
                [nameof(LaunchMessage.WorkingDirectory)] = launchMessage.WorkingDirectory,
                [nameof(LaunchMessage.BinariesDirectory)] = launchMessage.BinariesDirectory,
                [nameof(LaunchMessage.ConfigDirectory)] = launchMessage.ConfigDirectory,
                [nameof(LaunchMessage.DeploymentName)] = launchMessage.DeploymentName,
                [nameof(LaunchMessage.StartupFile)] = launchMessage.StartupFile,
                [nameof(LaunchMessage.DistributionDatabaseServerName)] = launchMessage.DistributionDatabaseServerName,
                [nameof(LaunchMessage.DistributionDatabaseName)] = launchMessage.DistributionDatabaseName,
                [nameof(LaunchMessage.DistributionDatabaseIntegratedSecurity)] = launchMessage.DistributionDatabaseIntegratedSecurity,
                [nameof(LaunchMessage.DistributionDatabaseLoginName)] = launchMessage.DistributionDatabaseLoginName,
                [nameof(LaunchMessage.DistributionDatabaseLoginPassword)] = launchMessage.DistributionDatabaseLoginPassword,
                [nameof(LaunchMessage.DistributionDatabaseEncryptedConnection)] = launchMessage.DistributionDatabaseEncryptedConnection,
                [nameof(LaunchMessage.DistributionDatabaseImpersonatedUserName)] = launchMessage.DistributionDatabaseImpersonatedUserName,
                [nameof(LaunchMessage.LauncherLocation)] = launchMessage.LauncherLocation,
                [nameof(LaunchMessage.LaunchScenarioName)] = launchMessage.LaunchScenarioName,
                [nameof(LaunchMessage.ProductVersionDisplayNameShort)] = launchMessage.ProductVersionDisplayNameShort,
                [nameof(LaunchMessage.ProductVersionDisplayName)] = launchMessage.ProductVersionDisplayName
            }, _jsonSerializerOptions));

            return sb.ToString();
        }

        /// <summary>
        /// Absent, null and non-string values all yield null, so a value written as the number 5
        /// reads back as null rather than "5".
        /// </summary>
        private static string ReadJsonString(JsonElement parent, string propertyName)
        {
            if (!TryGetJsonProperty(parent, propertyName, out JsonElement property) ||
                property.ValueKind == JsonValueKind.Null)
            {
                return null;
            }

            if (property.ValueKind != JsonValueKind.String)
            {
                return null;
            }

            return property.GetString();
        }

        /// <summary>
        /// The exact, case-sensitive lookup runs first because it is cheaper. On a miss, a linear
        /// scan compares names ignoring case and returns the first match in document order, so
        /// "productdatabasename" still finds ProductDatabaseName.
        /// </summary>
        private static bool TryGetJsonProperty(JsonElement parent, string propertyName, out JsonElement property)
        {
            if (parent.TryGetProperty(propertyName, out property))
            {
                return true;
            }

            foreach (var candidate in parent.EnumerateObject())
            {
                if (string.Equals(candidate.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                {
                    property = candidate.Value;
                    return true;
                }
            }

            // A default JsonElement has ValueKind Undefined, and callers rely only on the false
            // return.
            property = default;
            return false;
        }

        /// <summary>
        /// Only the JSON literals true and false count. Strings, numbers and null fail, leaving
        /// value false, and Read treats that failure as a rejection rather than a default.
        /// </summary>
        private static bool TryReadJsonBoolean(JsonElement parent, string propertyName, out bool value)
        {
            if (TryGetJsonProperty(parent, propertyName, out JsonElement property) &&
                (property.ValueKind == JsonValueKind.True || property.ValueKind == JsonValueKind.False))
            {
                value = property.GetBoolean();
                return true;
            }

            value = false;
            return false;
        }

        /// <summary>
        /// A single shared options instance lets the serializer reuse its cached type metadata
        /// across calls. WriteIndented makes Write produce multi-line JSON.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions()
        {
            WriteIndented = true
        };
    }
}
