using System;
using System.Xml.Serialization;

using Zenrilio.SyncCore.Common.ExtensionMethods;

namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    /// <summary>
    /// Marks extra command-line names for a ServiceArgs property. Matching in ServiceArgsBuilder
    /// ignores case, so "sql" and "SQL" reach the same property.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    sealed class AliasAttribute : Attribute
    {
        private string name;
        public AliasAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    /// <summary>
    /// Obiekt przechowujący parametry uruchomieniowe usługi.
    /// </summary>
    public class ServiceArgs
    {
        public ServiceArgs()
        {
        }

        public ServiceArgs(string dataSource, string initialCatalog)
        {
            DataSource=dataSource;
            InitialCatalog = initialCatalog;
        }

        /// <summary>
        /// Host bazy danych programu Insert.GT. Serwer SQL.
        /// </summary>
        [XmlElement]
        [Alias("sql")]
        [Alias("sqlserver")]
        public string DataSource { get; set; }

        /// <summary>
        /// Instancja bazy danych programu Insert.GT.
        /// </summary>
        [XmlElement]
        [Alias("db")]
        [Alias("database")]
        public string InitialCatalog { get; set; }

        /// <summary>
        /// Unikalny klucz bazy
        /// </summary>
        /// <returns></returns>
        public string GetUniqueKey()
        {
            // Builds "server\catalog". Either part is left out when empty; with only a server, for
            // example "srv", the result is "srv\".
            string sql = string.Empty;
            if (!string.IsNullOrEmpty(DataSource))
            {
                sql += DataSource;
                sql += "\\";
            }
            if (!string.IsNullOrEmpty(InitialCatalog))
            {
                sql += InitialCatalog;
            }
            return sql;
        }

        /// <summary>
        /// Nazwa wykorzystywana wewnętrznie przez dostępowe API
        /// </summary>
        [XmlIgnore]
        public string ContextName { get; set; }

        /// <summary>
        /// Login użytkownika przypisanego do bazy
        /// </summary>
        [XmlElement]
        [Alias("dbu")]
        [Alias("dbuser")]
        public string DataBaseUserUserName { get; set; }

        /// <summary>
        /// Hasło użytkownika przypisanego do bazy
        /// </summary>
        [XmlElement]
        [Alias("dbpass")]
        [Alias("dbp")]
        public string DataBaseUserPassword { get; set; }

        /// <summary>
        /// Despite its name, this value is passed to the connection's Encrypt keyword, which turns
        /// on transport encryption.
        /// </summary>
        [XmlElement]
        [Alias("encsql")]
        [Alias("esql")]
        public bool EncryptDataBaseUserPass { get; set; }

        /// <summary>
        /// Logowanie zintegrowane (uwierzytelnianie Windows). False - uwierzytelnianie SQL.
        /// </summary>
        [XmlElement]
        [Alias("integrated")]
        [Alias("ing")]
        public bool IntegratedSecurity { get; set; }

        /// <summary>
        /// Ustanowienie zaufanego połączenia. False - ustanowienie "zwykłego" połączenia.
        /// </summary>
        [XmlElement]
        [Alias("secure")]
        [Alias("sec")]
        public bool TrustedConnection { get; set; }

        /// <summary>
        /// Identyfikator użytkownika programu Insert.GT - Subiekt GT.
        /// </summary>
        [XmlElement]
        [Alias("subiektId")]
        [Alias("sid")]
        public int? SubiektUserId { get; set; }

        /// <summary>
        /// Identyfikator użytkownika programu Insert.GT - Subiekt Nexo.
        /// </summary>
        [XmlElement]
        [Alias("subiektNexoId")]
        [Alias("snid")]
        public Guid? SubiektNexoUserId { get; set; }

        /// <summary>
        /// Login użytkownika programu Insert.GT.
        /// </summary>
        [XmlElement]
        [Alias("su")]
        [Alias("subiektUser")]
        public string SubiektUserName { get; set; }

        /// <summary>
        /// Hasło użytkownika programu Insert.GT.
        /// </summary>
        [XmlElement]
        [Alias("subiektPass")]
        [Alias("sp")]
        public string SubiektUserPass { get; set; }

        [XmlElement]
        [Alias("encSub")]
        [Alias("esub")]
        [Alias("es")]
        public bool EncryptSubiektUserPass { get; set; }

        /// <summary>
        /// Enum values given on the command line are parsed by EnumUtilities. Duplicate aliases
        /// that differ only in case match the same key anyway.
        /// </summary>
        [XmlElement]
        [Alias("syncStartCommand")]
        [Alias("ssc")]
        [Alias("SyncStartCommand")]
        public SyncStartCommandEnum SyncStartCommand { get; set; }

        /// <summary>
        /// XmlIgnore means this value can only come from the command line and is lost when settings
        /// are saved to file.
        /// </summary>
        [XmlIgnore]
        [Alias("type")]
        [Alias("t")]
        public int WebSiteType { get; set; }

        /// <summary>
        /// Wskaznik czy usluga ma zostac uruchomiona na koncie uzytkownika
        /// </summary>
        [XmlIgnore]
        [Alias("logAsUser")]
        public bool LogOnAsUser { get; set; }

        /// <summary>
        /// uzytkownik windows po ktorym bedzie usluga uruchomona
        /// </summary>
        [Alias("serviceUser")]
        [Alias("usr")]
        [XmlIgnore]
        public string WindowsUserName { get; set; }

        /// <summary>
        /// haslo uzytkownika windows po ktorym bedzie usluga uruchomona
        /// </summary>
        [XmlIgnore]
        [Alias("servicePass")]
        [Alias("p")]
        public string WindowsUserPass { get; set; }
        
        /// <summary>
        /// Like the other XmlIgnore values, this one is set only from arguments and is never stored
        /// in the settings file.
        /// </summary>
        [Alias("auto")]
        [XmlIgnore]
        public bool RunAutomatically { get; set; }

        /// <summary>
        /// Without an XmlElement attribute, XmlSerializer still includes a public read/write
        /// property by default.
        /// </summary>
        [Alias("activationCode")]
        [Alias("ac")]
        public string ActivationCode { get; set; }

        [XmlElement]
        [Alias("dd")]
        [Alias("deploymentsDirectory")]
        public string DeploymentsDirectory { get; set; }

        /// <summary>
        /// Komunikat startowy; znaki nowej linii zapisywane są jako #LINE#
        /// </summary>
        [XmlElement]
        [Alias("lm")]
        [Alias("launchMessage")]
        public string LaunchMessage { get; set; }

        /// <summary>
        /// Zwraca ciąg połączenia do bazy danych na podstawie parametrów.
        /// </summary>
        /// <returns></returns>
        public string GetConnectionString()
        {
            return GetConnectionStringBuilder().ToString();
        }

        /// <summary>
        /// Zwraca ciąg połączenia do bazy danych na podstawie parametrów, hasło jest zastąpione gwiazdkami.
        /// </summary>
        /// <returns></returns>
        public string GetConnectionStringWithoutPassword()
        {
            var builder = GetConnectionStringBuilder();
            // Replacing the password only on this builder leaves the real connection string
            // unaffected.
            builder.Password = "***";
            return builder.ToString();
        }

        private System.Data.SqlClient.SqlConnectionStringBuilder GetConnectionStringBuilder()
        {
            // A null DataSource or InitialCatalog makes SqlConnectionStringBuilder throw on
            // assignment.
            return new System.Data.SqlClient.SqlConnectionStringBuilder()
            {
                DataSource = this.DataSource,
                InitialCatalog = this.InitialCatalog,
                IntegratedSecurity = this.IntegratedSecurity,
                Password=this.DataBaseUserPassword ?? string.Empty,
                UserID=DataBaseUserUserName ?? string.Empty,
                Encrypt=EncryptDataBaseUserPass
            };
        }

        /// <summary>
        /// Zwraca ciąg połączenia do serwera
        /// </summary>
        /// <returns></returns>
        public string GetDataSourceConnectionString()
        {
            // Has no InitialCatalog, so it connects to the server's default database, for example
            // to check that the server can be reached.
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder()
            {
                DataSource = this.DataSource,
                IntegratedSecurity = this.IntegratedSecurity,
                Password = this.DataBaseUserPassword ?? string.Empty,
                UserID = DataBaseUserUserName ?? string.Empty
            };
            
            return builder.ToString();
        }

        /// <summary>
        /// Ustawienie wartości domyślnych parametrów uruchomieniowych <seealso cref="ServiceArgs"/>.
        /// </summary>
        public virtual void InitDefaultParameters()
        {
            // An empty service account means the built-in LocalSystem account, which needs no
            // password, so the password becomes an empty string.
            WindowsUserName = string.IsNullOrEmpty(WindowsUserName) ? "LocalSystem" : WindowsUserName;
            WindowsUserPass = string.IsNullOrEmpty(WindowsUserPass) ? string.Empty : WindowsUserPass;
        }

        public ServiceArgs Clone()
        {
            // Shallow copy. All members are strings or value types, so changing a clone does not
            // affect the source.
            return (ServiceArgs)this.MemberwiseClone();
        }

        public ServiceArgs CloneWithoutSensitiveData()
        {
            // The copy keeps the database and Subiekt passwords. Only the Windows account
            // credentials are cleared.
            var clone = (ServiceArgs)this.MemberwiseClone();
            clone.WindowsUserName = null;
            clone.WindowsUserPass = null;
            return clone;
        }

        public void CleanSensitiveData()
        {
            this.WindowsUserName = null;
            this.WindowsUserPass = null;
        }
    }
}
