/*
 * Holds the fixed settings of one backup transfer job (backup file path, retention, worker path
 * and startup file bytes) and converts them to and from a single XML element. The constructor is
 * the one place where values are checked, and FromXElement passes parsed attributes through it, so
 * invalid XML yields null rather than a half-built object. Static members give the default folder
 * and the file extension for saved jobs.
 */
using System;
using System.Xml.Linq;
using System.IO;

namespace ZenleZa.Quaralix.BackupTransfer
{
    public sealed class TransferJobDefinition
    {
        readonly string _backupPath;
        readonly BackupRetention _backupRetention;
        readonly string _workerPath;
        readonly byte[] _startupFileContents;

        /// <summary>
        /// Every rejection throws ArgumentOutOfRangeException, including for null strings and a
        /// null array. Enum.IsDefined also rejects numeric casts that match no member, for example
        /// (BackupRetention)99.
        /// </summary>
        public TransferJobDefinition(string backupPath, BackupRetention backupRetention, string workerPath, byte[] startupFileContents)
        {
            if (String.IsNullOrEmpty(backupPath))
            {
                throw new ArgumentOutOfRangeException("backupPath");
            }

            if (!Enum.IsDefined(typeof(BackupRetention), backupRetention))
            {
                throw new ArgumentOutOfRangeException("backupRetention");
            }

            if (String.IsNullOrEmpty(workerPath))
            {
                throw new ArgumentOutOfRangeException("workerPath");
            }

            if (startupFileContents == null || startupFileContents.Length == 0)
            {
                throw new ArgumentOutOfRangeException("startupFileContents");
            }

            _backupPath = backupPath;
            _backupRetention = backupRetention;
            _workerPath = workerPath;
            _startupFileContents = startupFileContents;
        }

        public string BackupPath
        {
            get { return _backupPath; }
        }

        /// <summary>
        /// For a path such as C:\Backups\db.bak, BackupName is db.bak and BackupBaseDirectory is
        /// C:\Backups.
        /// </summary>
        internal string BackupName
        {
            get { return Path.GetFileName(_backupPath); }
        }

        internal string BackupBaseDirectory
        {
            get { return Path.GetDirectoryName(_backupPath); }
        }

        public BackupRetention BackupRetention
        {
            get { return _backupRetention; }
        }

        public string WorkerPath
        {
            get { return _workerPath; }
        }

        internal byte[] StartupFileContents
        {
            get { return _startupFileContents; }
        }

        #region XML
        private class XmlNames
        {
            internal const string BackupTransferJobDefinition = "BackupTransferJobDefinition";
            internal const string Version = "Version";
            internal const string BackupPath = "BackupPath";
            internal const string BackupRetention = "BackupRetention";
            internal const string WorkerPath = "WorkerPath";
            internal const string StartupFileContents = "StartupFileContents";
        }

        /// <summary>
        /// Writes version 1, the retention as its enum name and the startup bytes as Base64, all as
        /// attributes of one element.
        /// </summary>
        public XElement ToXElement()
        {
            return new XElement(
                XmlNames.BackupTransferJobDefinition,
                new XAttribute(XmlNames.Version, 1),
                new XAttribute(XmlNames.BackupPath, _backupPath),
                new XAttribute(XmlNames.BackupRetention, _backupRetention),
                new XAttribute(XmlNames.WorkerPath, _workerPath),
                new XAttribute(XmlNames.StartupFileContents, Convert.ToBase64String(_startupFileContents)));
        }

        /// <summary>
        /// Throws only for a null element. A different element name, a version other than 1 or any
        /// missing attribute returns null.
        /// </summary>
        public static TransferJobDefinition FromXElement(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Name != XmlNames.BackupTransferJobDefinition)
            {
                return null;
            }

            XAttribute versionAttribute = element.Attribute(XmlNames.Version);
            if (versionAttribute == null || versionAttribute.Value != "1")
            {
                return null;
            }
            XAttribute backupPathAttribute = element.Attribute(XmlNames.BackupPath);
            if (backupPathAttribute == null)
            {
                return null;
            }
            XAttribute backupRetentionAttribute = element.Attribute(XmlNames.BackupRetention);
            if (backupRetentionAttribute == null)
            {
                return null;
            }
            XAttribute workerPathAttribute = element.Attribute(XmlNames.WorkerPath);
            if (workerPathAttribute == null)
            {
                return null;
            }
            XAttribute startupFileContentsAttribute = element.Attribute(XmlNames.StartupFileContents);
            if (startupFileContentsAttribute == null)
            {
                return null;
            }

            // Bad Base64 raises FormatException, an unknown retention name raises
            // ArgumentException, and a number too large for the enum raises OverflowException. An
            // empty path or empty decoded bytes make the constructor throw
            // ArgumentOutOfRangeException, which is an ArgumentException. All of these return
            // null.
            try
            {
                byte[] startupFileContents = Convert.FromBase64String(startupFileContentsAttribute.Value);

                return new TransferJobDefinition(backupPathAttribute.Value,
                    (BackupRetention)Enum.Parse(typeof(BackupRetention), backupRetentionAttribute.Value),
                    workerPathAttribute.Value, startupFileContents);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Resolves to a fixed subfolder of the current user's local application data folder.
        /// </summary>
        public static string DefaultJobsDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenleZa\\AwC-nexo"); }
        }

        public static string JobExtension
        {
            get { return "AwCjob-nexo"; }
        }
    }
}
