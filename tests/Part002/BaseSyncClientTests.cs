/*
 * Drives SyncHighLevelClient.DeleteWebsite against a one-shot HTTP server on the loopback
 * interface and checks how each response status turns into a result or an exception. Call starts a
 * listener on a free port. A background thread accepts one connection, reads the request with
 * ReadRequest and asserts its request line, user agent, body and signed Authorization header. It
 * then writes back the status, headers and body the test chose. The client runs on the calling
 * thread, and Call returns whatever the client threw, or null on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.SyncCore.COMInterop;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.Exceptions;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Security;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.WebSyncClient;

namespace Zenrilio.Tests.Part002
{
    public class BaseSyncClientTests
    {
        /// <summary>Answers one request on 127.0.0.1 with the given status, headers and body; returns what the client threw.</summary>
        private static Exception Call(int status, string body, params string[] headers)
        {
            // A plain TcpListener: Mono's HttpListener stops answering in a process that has used Microsoft.Data.SqlClient.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port; it is read back from the bound endpoint and
            // put into the client's base address.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Assertion failures on the server thread would not fail the test by themselves, so
            // they are stored here and checked with Assert.Null after the join.
            Exception serverError = null;
            var server = new Thread(() =>
            {
                using (var connection = listener.AcceptTcpClient())
                {
                    var stream = connection.GetStream();
                    try
                    {
                        var request = ReadRequest(stream);
                        // The request line must name the DeleteWebsite route exactly; any mismatch
                        // here or below lands in the catch.
                        Assert.StartsWith("POST /Licenses/DeleteWebsite HTTP/1.1\r\n", request);
                        Assert.Contains("\r\nUser-Agent: SynchroTorrorex/1.0(InsertGT/1.2.3.4)\r\n", request);
                        Assert.Contains("admin@sklep.pl", request);
                        // "Zenrilio " + Base64(token content) + ":" + HMAC of the content; the high-level
                        // token is cached for the whole process, so its credentials may come from another test.
                        var auth = Regex.Match(request, "\r\nAuthorization: Zenrilio ([^:\r]+):([^\r]+)\r\n");
                        var content = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Groups[1].Value));
                        Assert.StartsWith((int)ZenrilioAccessTokenType.HighLevelToken + "|", content);
                        Assert.Equal(EncoderMarkII.GenerateHMAC(content), auth.Groups[2].Value);
                    }
                    catch (Exception e)
                    {
                        serverError = e;
                        // A failed check still gets an answer, with status 418, so the client is
                        // not left waiting and the stored error is reported instead.
                        status = 418;
                    }
                    var bytes = Encoding.UTF8.GetBytes(body ?? "");
                    // Content-Length is the UTF-8 byte count, not the string length, so bodies
                    // with Polish characters are framed correctly; Connection: close tells the
                    // client that nothing more will be served.
                    var head = new StringBuilder($"HTTP/1.1 {status} X\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n");
                    // headers holds names and values in turn: the pair X-LogCode, L42 becomes the
                    // line "X-LogCode: L42".
                    for (int i = 0; i < headers.Length; i += 2) head.Append($"{headers[i]}: {headers[i + 1]}\r\n");
                    var answer = Encoding.UTF8.GetBytes(head.Append("\r\n").ToString()).Concat(bytes).ToArray();
                    stream.Write(answer, 0, answer.Length);
                }
            }) { IsBackground = true };
            server.Start();
            try
            {
                var appData = new ApplicationData(new SyncLaunchArgs(), new ZenrilioCredentials("klucz", "stanowisko"));
                // Each fake returns its value for every method, whatever the name.
                var serverTime = new Fake<ISyncPublicClient>((n, a) => DateTime.Now).Object;
                var userAgent = new Fake<IUserAgentHelper>((n, a) => "SynchroTorrorex/1.0(InsertGT/1.2.3.4)").Object;
                var client = new SyncHighLevelClient($"http://127.0.0.1:{port}/", new ZenrilioAccessTokenManager(appData, serverTime), userAgent);
                // The client's result is asserted true inside Record.Exception, so a false answer
                // comes back as an assertion exception instead of passing.
                var ex = Record.Exception(() => Assert.True(client.DeleteWebsite(new AdminCredentialsDto { Login = "admin@sklep.pl", SecurityToken = "t" })));
                // Waiting up to ten seconds for the server thread ensures its checks have finished
                // before serverError is read.
                Assert.True(server.Join(10000));
                Assert.Null(serverError);
                return ex;
            }
            finally
            {
                // Stopping the listener in finally frees the port even when the client call or the
                // join assertion fails.
                listener.Stop();
            }
        }

        /// <summary>Reads the head of a request and as many body bytes as its Content-Length says.</summary>
        private static string ReadRequest(Stream stream)
        {
            var data = new List<byte>();
            // end stays -1 until the blank line closing the head is seen, then holds the head's
            // length in bytes; the loop reads until the head plus Content-Length bytes have
            // arrived or the peer closes.
            int end = -1, length = 0;
            var buffer = new byte[4096];
            while (end < 0 || data.Count < end + length)
            {
                var n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0) break;
                data.AddRange(buffer.Take(n));
                // Everything read so far is decoded on each pass, because the terminator may be
                // split across two reads.
                var text = Encoding.UTF8.GetString(data.ToArray());
                if (end < 0 && (end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal)) >= 0)
                {
                    // IndexOf gives a character index, so the head is re-encoded to get its byte
                    // count; a head of 100 characters that contains one two-byte character is 101
                    // bytes.
                    end = Encoding.UTF8.GetByteCount(text.Substring(0, end + 4));
                    var m = Regex.Match(text, @"\r\nContent-Length: (\d+)", RegexOptions.IgnoreCase);
                    // Without a Content-Length header the body is taken as empty, and the loop
                    // ends once the head is complete.
                    length = m.Success ? int.Parse(m.Groups[1].Value) : 0;
                }
            }
            return Encoding.UTF8.GetString(data.ToArray());
        }

        [Fact]
        public void SuccessReturnsTheAnswer()
        {
            // Status 200 with body true is the only case here where Call returns null.
            Assert.Null(Call(200, "true"));
        }

        [Fact]
        public void UnauthorizedThrowsSyncApiUnauthorizedException()
        {
            Assert.IsType<SyncApiUnauthorizedException>(Call(401, "{}"));
        }

        [Fact]
        public void ForbiddenCarriesTheSubcodeAndTheServerMessage()
        {
            // With a named subcode header and a JSON body, the exception takes its message and
            // details from the Message and MessageDetail fields.
            var ex = Assert.IsType<SyncApiForbiddenException>(Call(403, "{\"Message\":\"Licencja wygasła\",\"MessageDetail\":\"2026-01-01\"}", "X-403-Subcode", "LicenseExpired"));
            Assert.Equal(X403Subcode.LicenseExpired, ex.X403Subcode);
            Assert.Equal("Licencja wygasła", ex.Message);
            Assert.Equal("2026-01-01", ex.MessageDetails);

            // The subcode may also be sent as its integer value, and a body that is not JSON leads
            // to a fixed message that points to the licence.
            ex = Assert.IsType<SyncApiForbiddenException>(Call(403, "nie JSON", "X-403-Subcode", ((int)X403Subcode.WebsiteDeleted).ToString()));
            Assert.Equal(X403Subcode.WebsiteDeleted, ex.X403Subcode);
            Assert.Contains("Sprawdź ważność licencji", ex.Message);

            // Without a subcode header, the JSON Message is ignored and the full fixed text is
            // used.
            ex = Assert.IsType<SyncApiForbiddenException>(Call(403, "{\"Message\":\"inna\"}"));
            Assert.Equal("Brak dostępu do żądanego serwisu. Sprawdź ważność licencji torrorex.", ex.Message);

            // An unknown subcode name surfaces as ArgumentException, not as a sync API exception.
            Assert.IsType<ArgumentException>(Call(403, "", "X-403-Subcode", "NieznanyPowod"));
        }

        [Fact]
        public void BadRequestAndNotFoundThrowSyncApiExceptionWithTheLogCode()
        {
            // The X-LogCode value becomes a "(LogCode: …)" prefix, and the X-400-WrongDBWersion
            // header selects a specific message in place of the generic bad-request text.
            var ex = Assert.IsType<SyncApiException>(Call(400, "", "X-400-WrongDBWersion", "1", "X-LogCode", "L42"));
            Assert.Equal("(LogCode: L42) Nie można uruchomić synchronizacji na zarchiwizowanym podmiocie.", ex.Message);
            ex = Assert.IsType<SyncApiException>(Call(400, ""));
            Assert.EndsWith("Niepoprawne żądanie", ex.Message);
            // A 404 also maps to SyncApiException, with its own text and the same log code prefix.
            ex = Assert.IsType<SyncApiException>(Call(404, "", "X-LogCode", "L7"));
            Assert.Equal("(LogCode: L7) Nie znaleziono żądanego zasobu. Skontaktuj się z administratorem.", ex.Message);
        }
    }
}
