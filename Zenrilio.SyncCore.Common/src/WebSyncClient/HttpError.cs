/*
 * Holds the message and detail read from the JSON body of a 403 response.
 */
using System;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
	[Serializable]
	internal class HttpError
	{
		public string Message { get; set; }

		public string MessageDetail { get; set; }
	}
}
