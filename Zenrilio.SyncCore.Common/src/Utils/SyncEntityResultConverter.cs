/*
 * Picks the concrete result type while reading JSON. Each object is loaded whole, and its Success
 * flag chooses between SyncEntityResultDto and SyncEntityResultFailedDto. Writing throws, so this
 * converter is only for reading replies.
 */
using System;
using Zenrilio.Core.SyncDomain.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenrilio.SyncCore.Common.Utils
{
	public class SyncEntityResultConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return (objectType == typeof(SyncEntityResultDto) || objectType == typeof(SyncEntityResultFailedDto));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
			JsonSerializer serializer)
		{
			var item = JObject.Load(reader);
			// When Success is true the result is SyncEntityResultDto; when it is false it is the
			// failed variant.
			if (item["Success"].Value<bool>())
			{
				return item.ToObject<SyncEntityResultDto>();
			}
			else
			{
				return item.ToObject<SyncEntityResultFailedDto>();
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
