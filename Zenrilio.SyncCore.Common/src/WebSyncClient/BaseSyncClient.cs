/*
 * Wraps a RestSharp client for one base URL and turns failed responses into the sync exception
 * types. Derived clients build requests and call ExecuteRequest. It returns the response only when
 * the transport completed and the status is 200 or 204. Everything else ends in an exception whose
 * message is user-facing text.
 */
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.SyncCore.Common.Exceptions;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Net;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
	using RestSharp.Authenticators;
	using Security;

	public class BaseSyncClient
	{
		protected readonly IRestClient _restClient;

		public BaseSyncClient(string baseUrl, IUserAgentHelper userAgentHelper)
		{
			if (baseUrl == null)
			{
				throw new ArgumentNullException("baseUrl");
			}

			var uri = new Uri(baseUrl);

			_restClient = new RestClient(baseUrl);
			_restClient.UserAgent = userAgentHelper.GetUserAgent();
		}

		protected IRestResponse ExecuteRequest(RestRequest request)
		{
			var response = _restClient.Execute(request);
			HandleThrowException(response);
			return response;
		}

		protected void HandleThrowException(IRestResponse response)
		{
			// This check runs first because a request that never got a response, such as one sent
			// with no network, has no status code or headers to inspect; it throws with an empty
			// log code.
			if (response.ResponseStatus != ResponseStatus.Completed)
			{
				throw new SyncApiException("Nie udało się nawiązać połączenia z serwerem torrorex. Sprawdź połączenie internetowe lub skontaktuj się z administratorem.", "");
			}
			// A 200 response carrying an ErrorException still enters here and lands in the default
			// case, reported with Status OK.
			if ((response.ErrorException != null) || (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent))
			{
				string logCodeStringMessage = string.Empty;

				Parameter logCodeStringParameter =
					response.Headers.FirstOrDefault(e => e.Name == "X-LogCode");
				if (logCodeStringParameter != null)
				{
					// A header value of 123 gives the suffix (LogCode: 123); without the header
					// the suffix stays empty.
					logCodeStringMessage = string.Format("(LogCode: {0})", logCodeStringParameter.Value.ToString());
				}

				switch (response.StatusCode)
				{
					case HttpStatusCode.NotFound:
						throw new SyncApiException("Nie znaleziono żądanego zasobu. Skontaktuj się z administratorem.",
							logCodeStringMessage, response.ErrorException);

					case HttpStatusCode.ServiceUnavailable:
						throw new SyncApiException("Serwer torrorex jest czasowo niedostępny. Spróbuj ponownie później.",
							logCodeStringMessage, response.ErrorException);

					case HttpStatusCode.Unauthorized:
						throw new SyncApiUnauthorizedException();

					case HttpStatusCode.Forbidden:
						Parameter httpForbiddenSubCodeHeader =
							response.Headers.FirstOrDefault(el => el.Name == "X-403-Subcode");
						if (httpForbiddenSubCodeHeader == null)
						{
							throw new SyncApiForbiddenException(
								"Brak dostępu do żądanego serwisu. Sprawdź ważność licencji torrorex.",
								response.ErrorException);
						}

						// Enum.Parse accepts a member name or a number; a value matching neither
						// raises ArgumentException instead of a sync exception.
						var exceptionReason =
							(X403Subcode)
								Enum.Parse(typeof(X403Subcode), httpForbiddenSubCodeHeader.Value.ToString());

						var httpError = new HttpError() { Message = "Brak dostępu do żądanego serwisu. Sprawdź ważność licencji torrorex." };

						try
						{
							// Any parse error or a null result keeps the default message, and
							// MessageDetail then stays null.
							httpError = JsonConvert.DeserializeObject<HttpError>(response.Content) ?? httpError;
						}
						catch (Exception)
						{ }

						throw new SyncApiForbiddenException(httpError.Message, httpError.MessageDetail,
							exceptionReason, response.ErrorException);

					case HttpStatusCode.BadRequest:
						int wrongDBVersionHeadersCount = response.Headers.Where(
							h => h.Name == "X-400-WrongDBWersion")
							.Count();

						// Only the header's presence matters, and this response throws without the
						// inner exception.
						if (wrongDBVersionHeadersCount > 0)
						{
							throw new SyncApiException(
								"Nie można uruchomić synchronizacji na zarchiwizowanym podmiocie.",
								logCodeStringMessage);
						}
						throw new SyncApiException("Niepoprawne żądanie",
							logCodeStringMessage, response.ErrorException);
					default:
						throw new SyncApiException(
							string.Format("Wystąpił niezdefiniowany błąd w trakcie wykonywania żądania. (Status: {0})",
								response.StatusCode), logCodeStringMessage, response.ErrorException);
				}
			}
		}
	}
}
