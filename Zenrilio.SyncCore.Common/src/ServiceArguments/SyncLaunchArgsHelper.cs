/*
 * Turns the process's command line into a SyncLaunchArgs and a SyncLaunchCommands, and keeps
 * settings in encrypted config files, one per server and database. TryReadLaunchArguments parses
 * switches with Arguments and reads control flags. It then loads a saved file named by "config",
 * or builds settings from "params" (plain with "raw", otherwise decrypted and re-split by
 * SplitArguments). Each key is mapped onto a public property through reflection and CastValue,
 * Base64 passwords are decoded, and the result is saved. Files live in a folder under local
 * application data, created on demand.
 */
namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    using System;
    using System.Collections;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml.Serialization;

    using Zenrilio.Core.Infrastructure;
    using Zenrilio.Core.Infrastructure.ExtensionMethods;
    using Zenrilio.SyncCore.Common.App;
    using Zenrilio.SyncCore.Common.ExtensionMethods;

    using log4net;

    public class SyncLaunchArgsHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SyncLaunchArgsHelper));

        /// <summary>
        /// Returns false for an empty args array or an unreadable "config" file. Returns true when
        /// "reset" is present, leaving launchArguments null and reading nothing else. Otherwise it
        /// returns whether settings were obtained. Exceptions from decrypting, casting or
        /// Base64-decoding "params" are not caught here.
        /// </summary>
        public static bool TryReadLaunchArguments(string[] args, out SyncLaunchArgs launchArguments, out SyncLaunchCommands syncLaunchCommands, bool extendedLogging)
        {
            launchArguments = null;
            syncLaunchCommands = new SyncLaunchCommands();

            if (args.Length == 0)
            {
                return false;
            }

            var argumentsParser = new Arguments(args);

            // StringDictionary lookups ignore case, so "-Reset" and "/reset" both match.
            if (argumentsParser["reset"] != null)
            {
                syncLaunchCommands.Reset = true;
                return true;
            }

            if (argumentsParser["silent"] != null)
            {
                syncLaunchCommands.SilentMode = true;
            }

            // Only the first of delete, send, sendUpgrade and attach that is present is honoured.
            // Silent combines with any of them.
            if (argumentsParser["delete"] != null)
            {
                syncLaunchCommands.Delete = true;
            }
            else if (argumentsParser["send"] != null)
            {
                syncLaunchCommands.SendWizardData = true;
            }
            else if (argumentsParser["sendUpgrade"] != null)
            {
                syncLaunchCommands.SendWizardUpgradeData = true;
            }
            else if (argumentsParser["attach"] != null)
            {
                syncLaunchCommands.AttachToExistingWebsite = true;
            }

            var save = false;
            // Any failure opening, decrypting or deserializing the named file returns false before
            // "params" is looked at. The file is not rewritten afterwards.
            if (argumentsParser["config"] != null)
            {
                string configFilePath = GetPodmiotConfigFilePath(argumentsParser["config"]);
                try
                {
                    using (var reader = new StreamReader(configFilePath))
                    {
                        var encoder = new COMInterop.EncoderMarkII();
                        string xmlFile = Encoding.UTF8.GetString(encoder.Decrypt(reader.BaseStream));
                        XmlSerializer serializer = new XmlSerializer(typeof(SyncLaunchArgs));
                        using (TextReader xmlReader = new StringReader(xmlFile))
                        {
                            launchArguments = (SyncLaunchArgs)serializer.Deserialize(xmlReader);
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // If both "config" and "params" are given, a fresh SyncLaunchArgs built from "params"
            // replaces the loaded one, and that fresh object is saved.
            if (argumentsParser["params"] != null)
            {
                Arguments arguments = null;

                // Brak szyfrowania parametrów.
                if (argumentsParser["raw"] != null)
                {
                    // With "raw", every switch on the real command line is tried as a property
                    // name, including "params" and "raw" themselves. Keys that match no property
                    // are skipped at the null check below.
                    arguments = argumentsParser;
                }
                // Z szyfrowaniem
                else
                {
                    var encoderUsedToActuallyEncryptThat = new COMInterop.EncoderMarkII();
                    var encrypt = argumentsParser["params"];
                    // The "params" value is converted by StringToByte and decrypted. The plaintext
                    // is itself a command line, which SplitArguments tokenizes for a second
                    // Arguments pass.
                    encrypt = encoderUsedToActuallyEncryptThat.Decrypt(encoderUsedToActuallyEncryptThat.StringToByte(encrypt));
                    arguments = new Arguments(SplitArguments(encrypt));
                }

                launchArguments = new SyncLaunchArgs();
                var launchArgProperties = launchArguments.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (DictionaryEntry entry in arguments.Parameters)
                {
                    // StringDictionary stores keys in lowercase, so lowercasing the property name
                    // makes the match case-insensitive. For example, "-DataSource srv" gives key
                    // "datasource" and sets DataSource to "srv".
                    PropertyInfo property = launchArgProperties.FirstOrDefault(e => e.Name.ToLower() == (string)entry.Key);
                    if (property != null)
                    {
                        // A bare switch yields "true" only for the four names in
                        // Arguments.GetDefaultValue. Any other bare switch yields an empty string,
                        // which Convert.ChangeType rejects for a bool property such as
                        // SubiektSingleUser by throwing FormatException.
                        var value = CastValue((string)entry.Value, property.PropertyType);
                        property.SetValue(launchArguments, value, null);
                    }
                }
                // Runs after all properties are set, so a non-empty B64 field overrides the plain
                // password given alongside it.
                DecodeBase64Arguments(launchArguments);

                // For Nexo, SubiektUserPass never comes from "params". It is copied from the
                // previously saved file for the same ConfigName, or set to null when that file is
                // missing or unreadable. Because this runs after decoding, a SubiektUserPassB64
                // value is discarded as well.
                if (launchArguments.Product == ProductEnum.Nexo)
                {
                    // The file is the one SaveLaunchArguments writes for these settings.
                    string configFilePath = GetPodmiotConfigFilePath(launchArguments.ConfigName);
                    if (File.Exists(configFilePath))
                    {
                        SyncLaunchArgs oldConfig = GetLaunchArgumentsFromConfigFile(configFilePath);
                        launchArguments.SubiektUserPass = oldConfig != null ? oldConfig.SubiektUserPass : null;
                    }
                    else
                    {
                        launchArguments.SubiektUserPass = null;
                    }
                }
                save = true;
            }

            if (save)
            {
                // Save failures are only logged, so true can still be returned when no file was
                // written.
                SaveLaunchArguments(launchArguments, extendedLogging);
            }
            // With control switches only and neither "config" nor "params", the result is false
            // even though some syncLaunchCommands flags may be set.
            return launchArguments != null;
        }

        private static void DecodeBase64Arguments(SyncLaunchArgs launchArguments)
        {
            if (!string.IsNullOrEmpty(launchArguments.DatabaseUserPasswordB64))
            {
                launchArguments.DatabaseUserPassword = DecodeFromBase64(launchArguments.DatabaseUserPasswordB64);
            }

            if (!string.IsNullOrEmpty(launchArguments.SubiektUserPassB64))
            {
                launchArguments.SubiektUserPass = DecodeFromBase64(launchArguments.SubiektUserPassB64);
            }
        }

        /// <summary>
        /// Invalid Base64 makes Convert.FromBase64String throw FormatException. NUL characters are
        /// stripped after UTF-8 decoding, so the bytes of "pass\0\0" give "pass".
        /// </summary>
        private static string DecodeFromBase64(string encoded)
        {
            byte[] decodedBytes = Convert.FromBase64String(encoded);
            string decoded = Encoding.UTF8.GetString(decodedBytes);
            if (decoded != null)
            {
                decoded = decoded.Replace("\0", string.Empty);
            }

            return decoded;
        }

        public static void SaveLaunchArguments(SyncLaunchArgs launchArguments, bool extendedLogging)
        {
            try
            {
                // FileMode.Create truncates any earlier file for the same ConfigName, so the last
                // save wins.
                using (var fileStream = new FileStream(GetPodmiotConfigFilePath(launchArguments.ConfigName), FileMode.Create, FileAccess.Write))
                {
                    var serializer = new XmlSerializer(typeof(SyncLaunchArgs));
                    using (var memoryStream = new MemoryStream())
                    {
                        // The whole object, password fields included, is serialized into memory
                        // first. Only Encrypt's output reaches the file.
                        serializer.Serialize(memoryStream, launchArguments);
                        var encoder = new COMInterop.EncoderMarkII();
                        var file = encoder.Encrypt(memoryStream);
                        fileStream.Write(file, 0, file.Length);
                        fileStream.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers get no signal of failure.
                Log.LogException(ex, extendedLogging);
            }
        }

        /// <summary>
        /// Uses the same decrypt-and-deserialize steps as the "config" branch of
        /// TryReadLaunchArguments, but returns null on any failure instead of false.
        /// </summary>
        private static SyncLaunchArgs GetLaunchArgumentsFromConfigFile(string configFilePath)
        {
            try
            {
                SyncLaunchArgs config;
                using (var reader = new StreamReader(configFilePath))
                {
                    var encoder = new COMInterop.EncoderMarkII();
                    var xmlFile = Encoding.UTF8.GetString(encoder.Decrypt(reader.BaseStream));
                    var serializer = new XmlSerializer(typeof(SyncLaunchArgs));
                    using (var xmlReader = new StringReader(xmlFile))
                    {
                        config = (SyncLaunchArgs)serializer.Deserialize(xmlReader);
                    }
                }

                return config;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The folder is created when missing, so every caller of GetPodmiotConfigFilePath can open
        /// or create a file in it directly.
        /// </summary>
        public static string GetPodmiotConfigPath()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var configFolderPath = Path.Combine(appData, @"ZenleZa\Torrorex\Configs");
            if (!Directory.Exists(configFolderPath))
            {
                Directory.CreateDirectory(configFolderPath);
            }

            return configFolderPath;
        }

        public static string GetPodmiotConfigFilePath(string configName)
        {
            // Invalid path characters are removed here as well as in ConfigName, so a raw "config"
            // argument and a derived ConfigName both map to a valid file name with ".config"
            // appended.
            return Path.Combine(GetPodmiotConfigPath(), configName.RemoveInvalidPathCharacters() + ".config");
        }

        private static object CastValue(string value, Type propertyType)
        {
            // Nullable types are unwrapped, so "5" for an int? property converts as an int. An
            // empty value still goes through conversion rather than becoming null.
            Type underlyingType = Nullable.GetUnderlyingType(propertyType);
            return underlyingType != null ? DoCastValue(value, underlyingType) : DoCastValue(value, propertyType);
        }

        private static object DoCastValue(string value, Type propertyType)
        {
            object castedValue = null;
            // Enums use the ToEnum extension. Guid targets use Guid.Parse, which throws
            // FormatException on bad text. Everything else goes through Convert.ChangeType, which
            // formats numbers with the current culture.
            if (propertyType.IsEnum)
            {
                castedValue = value.ToEnum(propertyType, true);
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

        /// <summary>
        /// Funkcja dzieli ciąg znaków na poszczególne parametry linii komend z uwzględnieniem faktu,
        /// iż podane parametry mogą być wewnątrz cudzysłowów (') - których nie oddziela a nie wchodzą w skład tekstu
        /// </summary>
        /// <param name="commandLine" > </param>
        /// <returns> </returns>
        private static string[] SplitArguments(string commandLine)
        {
            // Double quotes switch quoting on and off but stay in the text. Single quotes switch
            // it too and become separators. Example: -a 'x y' -b "c d" gives the tokens -a, x y,
            // -b and "c d". Arguments later strips the remaining double quotes from the value.
            char[] parmChars = commandLine.ToCharArray();
            bool inSingleQuote = false;
            bool inDoubleQuote = false;
            for (int index = 0; index < parmChars.Length; index++)
            {
                if (parmChars[index] == '"' && !inSingleQuote)
                {
                    inDoubleQuote = !inDoubleQuote;
                }
                if (parmChars[index] == '\'' && !inDoubleQuote)
                {
                    inSingleQuote = !inSingleQuote;
                    parmChars[index] = '\n';
                }
                if (!inSingleQuote && !inDoubleQuote && parmChars[index] == ' ')
                {
                    // '\n' marks split points, so any newline already in the input also splits a
                    // token. RemoveEmptyEntries drops the empty pieces left by adjacent
                    // separators.
                    parmChars[index] = '\n';
                }
            }
            return new string(parmChars).Split(new char[]
                                               {
                                                   '\n'
                                               },
                StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
