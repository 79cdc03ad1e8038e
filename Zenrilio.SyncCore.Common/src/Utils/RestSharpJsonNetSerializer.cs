/*
 * A RestSharp ISerializer that turns request bodies into JSON text with a Json.NET JsonSerializer
 * and reports application/json as its ContentType. Serialize writes through a JsonTextWriter into
 * a StringWriter, producing indented output with double-quoted names and strings.
 */
using System.IO;

using Newtonsoft.Json;

using RestSharp.Serializers;

namespace Zenrilio.SyncCore.Common.Utils
{
    public class RestSharpJsonNetSerializer : ISerializer
    {
        private readonly JsonSerializer _serializer;

        public RestSharpJsonNetSerializer()
        {
            this.ContentType = "application/json";
            // Members that are null or hold default values are written rather than omitted. For
            // example, a null string property appears as "Name": null.
            _serializer = new JsonSerializer
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
                DefaultValueHandling = DefaultValueHandling.Include
            };
        }

        public RestSharpJsonNetSerializer(JsonSerializer serializer)
        {
            this.ContentType = "application/json";
            // Uses the caller's serializer as given, so its own settings decide null and default
            // handling.
            _serializer = serializer;
        }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    jsonTextWriter.Formatting = Formatting.Indented;

                    jsonTextWriter.QuoteChar = '"';

                    _serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }

        public string DateFormat { get; set; }

        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string ContentType { get; set; }
    }
}
