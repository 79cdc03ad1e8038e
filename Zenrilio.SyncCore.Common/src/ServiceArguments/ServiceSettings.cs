/*
 * Persists ServiceArgs to one encoded settings file under the local application data folder and
 * reads it back. Saving maps the arguments to ServiceArgsXmlSerialize, serializes that to XML in
 * memory and writes the bytes EncoderMarkII produces; loading runs the same steps in reverse. Both
 * directions log and swallow exceptions, so a failed save returns silently and a failed or absent
 * load returns null.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.SyncCore.COMInterop;
using log4net;

namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    /// <summary>
    /// Klasa zarządzająca zapisem/odczytaem parametrów startowych usługi.
    /// </summary>
    public class ServiceSettings
    {
        private readonly string _settingsFilePath;

        private readonly string _insertName;
        private readonly string _zenrilioName;
        private readonly string _settingsFileName;

        private readonly ILog Log = LogManager.GetLogger(typeof(ServiceSettings));

        /// <summary>
        /// This is read once per instance: a missing or non-numeric LogExtendedExceptionInfo
        /// setting makes construction throw, and any non-zero value turns on extended exception
        /// logging.
        /// </summary>
        private bool _extendedLogging = int.Parse(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;

        /// <summary>
        /// Builds LocalApplicationData\InsertName\ZenrilioName\SettingsFileName and creates the
        /// folder if needed. Any missing app setting makes Path.Combine throw.
        /// </summary>
        public ServiceSettings()
        {
            _insertName = ConfigurationManager.AppSettings["InsertName"];
            _zenrilioName = ConfigurationManager.AppSettings["ZenrilioName"];
            _settingsFileName = ConfigurationManager.AppSettings["SettingsFileName"];

            string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string directoryPath = Path.Combine(dataPath, _insertName, _zenrilioName);
            // CreateDirectory builds every missing level, so a fresh profile gets both nested
            // folders.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            _settingsFilePath = Path.Combine(directoryPath, _settingsFileName);
        }

        /// <summary>
        /// Usuwa zapisany plik
        /// </summary>
        public void DeleteSettings()
        {
            string path = _settingsFilePath;
            // Deleting a file that does not exist does nothing; a failed delete, e.g. of a locked
            // file, is logged and not rethrown.
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                Log.Error("Błąd usuwania pliku" + path, ex);
            }
        }

        /// <summary>
        /// Metoda pobiera z pliku parametry startowe.
        /// </summary>
        /// <returns>Parametry startowe usługi lub null w przypadku braku pliku.</returns>
        public ServiceArgs DeserializeFromXml()
        {
            try
            {
                string path = _settingsFilePath;

                // A missing file returns null, the same result as a read or decode failure, so
                // callers cannot tell the two apart.
                if (!File.Exists(path))
                {
                    return null;
                }

                var serializer = new XmlSerializer(typeof(ServiceArgsXmlSerialize));

                ServiceArgsXmlSerialize parameters;
                using (var fileReader = new StreamReader(path))
                using (var memStream = new MemoryStream())
                {
                    var encoder = new EncoderMarkII();
                    // The whole file is decoded into a byte array, copied into a memory stream and
                    // rewound to the start, because XmlSerializer reads from the stream's current
                    // position.
                    byte[] enc = encoder.Decrypt(fileReader.BaseStream);
                    memStream.Write(enc, 0, enc.Length);
                    memStream.Flush();

                    memStream.Seek(0, SeekOrigin.Begin);
                    var deserializeObj = serializer.Deserialize(memStream);

                    if (deserializeObj == null)
                    {
                        return null;
                    }

                    parameters = (ServiceArgsXmlSerialize)deserializeObj;
                }

                // Converting back to ServiceArgs fills only the fields that
                // ServiceArgsXmlSerialize carries.
                return parameters.GetServiceArgs();
            }
            catch (Exception e)
            {
                Log.LogException(e, _extendedLogging);

                return null;
            }
        }

        /// <summary>
        /// Metoda serializuje/zapisuje ServiceArgs do pliku w folderze z danymi aplikacji.
        /// </summary>
        /// <param name="serviceArgs">Parametry startowe.</param>
        public void SerializeToXml(ServiceArgs serviceArgs)
        {
            try
            {
                string path = _settingsFilePath;
                var serializableServiceArgs = new ServiceArgsXmlSerialize(serviceArgs);

                var serializer = new XmlSerializer(typeof(ServiceArgsXmlSerialize));
                // FileMode.Create replaces any existing file at this path.
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (var memStream = new MemoryStream())
                {
                    // The XML is serialized into memory first, and the encoder output, not the
                    // plain XML, is what reaches the file.
                    serializer.Serialize(memStream, serializableServiceArgs);

                    var encoder = new EncoderMarkII();
                    byte[] enc = encoder.Encrypt(memStream);

                    fileStream.Write(enc, 0, enc.Length);
                    fileStream.Flush();
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, _extendedLogging);
            }
        }
    }
}
