// Stand-in for the Nexo host behind its connector library (InsERT.Moria.Torrorex.Connector.dll), which the deployment
// provides and which can't be had. The host's ERP data is a small JSON file, NexoData.json, in the connector's folder.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenrilio.ConnectorAPI.DTO;

namespace NexoConnector
{
    /// <summary>
    /// The data file. Tables are arrays of ERP records named as the interface names them (Groups, Products,
    /// ProductPrices, …): fields as in the matching *DtoAPI, "SubiektId" the ERP id, references to other tables as
    /// "&lt;X&gt;Id" (ERP ids; turned into the DTO's "Zenrilio&lt;X&gt;Id"), and the synchronization's marks: "ZenrilioId"
    /// (the shop's id), "Synced" (when sent), "Modified" (last change in the ERP) and "Deleted" (removed in the ERP).
    /// Every call reads the file and every change writes it back, so the file is the one copy of the data.
    /// </summary>
    internal sealed class NexoData
    {
        public const string FileName = "NexoData.json";
        static readonly object Gate = new object();

        public string Folder { get; }
        string FilePath => Path.Combine(Folder, FileName);

        NexoData(string folder) { Folder = folder; }

        /// <summary>
        /// The folder is the launch message's BinariesDirectory (format B: a header line, then JSON), else this
        /// library's own folder. The boss password given must be the one the data file holds.
        /// </summary>
        public static NexoData Open(ServiceArgsDtoAPI serviceArgs)
        {
            var data = new NexoData(FolderFromLaunchMessage(serviceArgs.LaunchMessage)
                ?? Path.GetDirectoryName(typeof(NexoData).Assembly.Location));
            if (!File.Exists(data.FilePath))
                throw new InvalidOperationException("Brak pliku danych " + data.FilePath);
            if ((serviceArgs.SubiektUserPass ?? "") != (data.Read(d => (string)d["BossPassword"]) ?? ""))
                throw new InvalidOperationException("InvalidPassword");
            return data;
        }

        static string FolderFromLaunchMessage(string launchMessage)
        {
            var start = launchMessage?.IndexOf('{') ?? -1;
            if (start < 0) return null;
            var folder = (string)JObject.Parse(launchMessage.Substring(start)).GetValue("BinariesDirectory", StringComparison.OrdinalIgnoreCase);
            return string.IsNullOrEmpty(folder) ? null : folder;
        }

        public T Read<T>(Func<JObject, T> read)
        {
            lock (Gate) return read(JObject.Parse(File.ReadAllText(FilePath)));
        }

        public T Write<T>(Func<JObject, T> change)
        {
            lock (Gate)
            {
                var d = JObject.Parse(File.ReadAllText(FilePath));
                var result = change(d);
                File.WriteAllText(FilePath, d.ToString(Formatting.Indented));
                return result;
            }
        }

        public void Write(Action<JObject> change) => Write<object>(d => { change(d); return null; });

        public static JArray Table(JObject d, string name) => d[name] as JArray ?? (JArray)(d[name] = new JArray());

        public static int? Int(JToken t) => t == null || t.Type == JTokenType.Null ? (int?)null : (int)t;
        public static DateTime? Date(JToken t) => t == null || t.Type == JTokenType.Null ? (DateTime?)null : (DateTime)t;
        public static bool Flag(JToken t) => t != null && t.Type == JTokenType.Boolean && (bool)t;

        /// <summary>Not deleted, and never sent or changed since it was sent.</summary>
        public static bool Pending(JObject r) => !Flag(r["Deleted"]) && (Date(r["Synced"]) == null || Date(r["Modified"]) > Date(r["Synced"]));

        /// <summary>
        /// The record as a DTO of type T, each "Zenrilio&lt;X&gt;Id" taken from the referenced record; null while a
        /// required (non-nullable) reference has not reached the shop yet.
        /// </summary>
        public static T Dto<T>(JObject d, JObject r) where T : class
        {
            var copy = (JObject)r.DeepClone();
            foreach (var p in typeof(T).GetProperties().Where(p => p.Name.StartsWith("Zenrilio") && p.Name.EndsWith("Id") && p.Name != "ZenrilioId"))
            {
                var x = p.Name.Substring(8, p.Name.Length - 10);
                var id = Int(r[x + "Id"]);
                if (id == null) continue;
                var zenrilioId = Int(Find(d, x == "PersonalPriceLevel" ? "PriceLevels" : x == "DefaultDiscount" ? "Discounts" : x == "Currency" ? "Currency" : x + "s", id)?["ZenrilioId"]);
                if (zenrilioId == null && p.PropertyType == typeof(int)) return null;
                copy[p.Name] = zenrilioId;
            }
            return copy.ToObject<T>();
        }

        public static JObject Find(JObject d, string table, int? subiektId) =>
            Table(d, table).OfType<JObject>().FirstOrDefault(r => !Flag(r["Deleted"]) && Int(r["SubiektId"]) == subiektId);

        public static JObject FindByZenrilioId(JObject d, string table, int zenrilioId) =>
            Table(d, table).OfType<JObject>().FirstOrDefault(r => !Flag(r["Deleted"]) && Int(r["ZenrilioId"]) == zenrilioId);

        public static int NextId(JArray table, string idField = "SubiektId") =>
            table.OfType<JObject>().Select(r => Int(r[idField]) ?? 0).DefaultIfEmpty().Max() + 1;
    }
}
