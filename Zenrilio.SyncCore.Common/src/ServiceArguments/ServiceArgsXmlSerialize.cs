/*
 * Flat, all-string form of the persisted ServiceArgs fields, which XmlSerializer writes to and
 * reads from the settings file. The constructor copies a ServiceArgs into it, turning bools into
 * "True"/"False", the optional ids into text or null, and newlines in LaunchMessage into #LINE#;
 * GetServiceArgs parses them back. Only the fields listed here travel, so the Windows account,
 * WebSiteType, SyncStartCommand and other ServiceArgs properties come back at their defaults.
 */
using System;
using System.Xml.Serialization;
using Zenrilio.SyncCore.COMInterop;

namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    public class ServiceArgsXmlSerialize
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create the object while reading.
        /// </summary>
        public ServiceArgsXmlSerialize()
        {

        }

        public ServiceArgsXmlSerialize(ServiceArgs serviceArgs)
        {
            DataBaseUserPassword = serviceArgs.DataBaseUserPassword;
            DataBaseUserUserName = serviceArgs.DataBaseUserUserName;
            DataSource = serviceArgs.DataSource;
            EncryptDataBaseUserPass = serviceArgs.EncryptDataBaseUserPass.ToString();
            EncryptSubiektUserPass = serviceArgs.EncryptSubiektUserPass.ToString();
            InitialCatalog = serviceArgs.InitialCatalog;
            IntegratedSecurity = serviceArgs.IntegratedSecurity.ToString();
            // A missing SubiektUserId becomes null, so its element is left out of the XML; the
            // Nexo guid is written in D format, as 32 hex digits in hyphenated groups.
            SubiektUserId = serviceArgs.SubiektUserId.HasValue ? serviceArgs.SubiektUserId.ToString() : null;
            SubiektNexoUserId = serviceArgs.SubiektNexoUserId.HasValue ? serviceArgs.SubiektNexoUserId.Value.ToString("D") : null;
            SubiektUserName = serviceArgs.SubiektUserName;
            SubiektUserPass = serviceArgs.SubiektUserPass;
            TrustedConnection = serviceArgs.TrustedConnection.ToString();
            ActivationCode = serviceArgs.ActivationCode;
            DeploymentsDirectory = serviceArgs.DeploymentsDirectory;

            // Line breaks become markers, so "a", a newline, then "b" is stored as "a#LINE#b"; a
            // null message stays null.
            if (serviceArgs.LaunchMessage != null)
                LaunchMessage = serviceArgs.LaunchMessage.Replace(Environment.NewLine, "#LINE#");
        }

        [XmlElement]
        public string DataBaseUserPassword { get; set; }

        [XmlElement]
        public string DataBaseUserUserName { get; set; }

        [XmlElement]
        public string DataSource { get; set; }

        [XmlElement]
        public string EncryptDataBaseUserPass { get; set; }

        [XmlElement]
        public string EncryptSubiektUserPass { get; set; }

        [XmlElement]
        public string InitialCatalog { get; set; }

        [XmlElement]
        public string IntegratedSecurity { get; set; }

        [XmlElement]
        public string SubiektUserId { get; set; }

        [XmlElement]
        public string SubiektNexoUserId { get; set; }

        [XmlElement]
        public string SubiektUserName { get; set; }

        [XmlElement]
        public string SubiektUserPass { get; set; }

        [XmlElement]
        public string TrustedConnection { get; set; }

        [XmlElement]
        public string ActivationCode { get; set; }

        [XmlElement]
        public string DeploymentsDirectory { get; set; }

        [XmlElement]
        public string LaunchMessage { get; set; }

        public ServiceArgs GetServiceArgs()
        {
            var serviceArgs = new ServiceArgs();

            // Each TryParse leaves the ServiceArgs default in place when the text is null or
            // unreadable; e.g. a missing IntegratedSecurity element gives false, and a missing
            // SubiektUserId stays null.
            bool xmlBool = false;
            int xmlInt = 0;

            serviceArgs.DataBaseUserPassword = this.DataBaseUserPassword;
            serviceArgs.DataBaseUserUserName = this.DataBaseUserUserName;
            serviceArgs.DataSource = this.DataSource;

            // bool.TryParse accepts "True" or "false" in any letter case, which matches what the
            // constructor writes.
            if (bool.TryParse(this.EncryptDataBaseUserPass, out xmlBool))
            {
                serviceArgs.EncryptDataBaseUserPass = xmlBool;
                xmlBool = false;
            }

            if (bool.TryParse(this.EncryptSubiektUserPass, out xmlBool))
            {
                serviceArgs.EncryptSubiektUserPass = xmlBool;
                xmlBool = false;
            }

            serviceArgs.InitialCatalog = this.InitialCatalog;

            if (bool.TryParse(this.IntegratedSecurity, out xmlBool))
            {
                serviceArgs.IntegratedSecurity = xmlBool;
                xmlBool = false;
            }

            // Parsing uses the current culture, the same one the int formatting used when the
            // value was written.
            if (int.TryParse(this.SubiektUserId, out xmlInt))
            {
                serviceArgs.SubiektUserId = xmlInt;
                xmlBool = false;
            }

            Guid xmlGuid;
            if (Guid.TryParse(this.SubiektNexoUserId, out xmlGuid))
            {
                serviceArgs.SubiektNexoUserId = xmlGuid;
            }

            serviceArgs.SubiektUserName = this.SubiektUserName;
            serviceArgs.SubiektUserPass = this.SubiektUserPass;

            if (bool.TryParse(this.TrustedConnection, out xmlBool))
            {
                serviceArgs.TrustedConnection = xmlBool;
                xmlBool = false;
            }

            serviceArgs.ActivationCode = this.ActivationCode;
            serviceArgs.DeploymentsDirectory = this.DeploymentsDirectory;
            // Restores the line breaks from the #LINE# markers, mirroring the constructor.
            if (this.LaunchMessage != null)
                serviceArgs.LaunchMessage = this.LaunchMessage.Replace("#LINE#", Environment.NewLine);

            return serviceArgs;
        }
    }
}
