using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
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
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                var server = Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    try
                    {
                        Assert.Equal("/Licenses/DeleteWebsite", ctx.Request.Url.AbsolutePath);
                        Assert.Equal("SynchroTorrorex/1.0(InsertGT/1.2.3.4)", ctx.Request.UserAgent);
                        Assert.Contains("admin@sklep.pl", new StreamReader(ctx.Request.InputStream).ReadToEnd());
                        // "Zenrilio " + Base64(token content) + ":" + HMAC of the content; the high-level
                        // token is cached for the whole process, so its credentials may come from another test.
                        var auth = ctx.Request.Headers["Authorization"].Substring("Zenrilio ".Length).Split(':');
                        var content = Encoding.UTF8.GetString(Convert.FromBase64String(auth[0]));
                        Assert.StartsWith((int)ZenrilioAccessTokenType.HighLevelToken + "|", content);
                        Assert.Equal(EncoderMarkII.GenerateHMAC(content), auth[1]);
                    }
                    catch
                    {
                        status = 418;
                        throw;
                    }
                    finally
                    {
                        ctx.Response.StatusCode = status;
                        for (int i = 0; i < headers.Length; i += 2) ctx.Response.AddHeader(headers[i], headers[i + 1]);
                        var bytes = Encoding.UTF8.GetBytes(body ?? "");
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
                var appData = new ApplicationData(new SyncLaunchArgs(), new ZenrilioCredentials("klucz", "stanowisko"));
                var serverTime = new Fake<ISyncPublicClient>((n, a) => DateTime.Now).Object;
                var userAgent = new Fake<IUserAgentHelper>((n, a) => "SynchroTorrorex/1.0(InsertGT/1.2.3.4)").Object;
                var client = new SyncHighLevelClient($"http://127.0.0.1:{port}/", new ZenrilioAccessTokenManager(appData, serverTime), userAgent);
                var ex = Record.Exception(() => Assert.True(client.DeleteWebsite(new AdminCredentialsDto { Login = "admin@sklep.pl", SecurityToken = "t" })));
                Assert.True(server.Wait(10000));
                return ex;
            }
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void SuccessReturnsTheAnswer()
        {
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
            var ex = Assert.IsType<SyncApiForbiddenException>(Call(403, "{\"Message\":\"Licencja wygasła\",\"MessageDetail\":\"2026-01-01\"}", "X-403-Subcode", "LicenseExpired"));
            Assert.Equal(X403Subcode.LicenseExpired, ex.X403Subcode);
            Assert.Equal("Licencja wygasła", ex.Message);
            Assert.Equal("2026-01-01", ex.MessageDetails);

            ex = Assert.IsType<SyncApiForbiddenException>(Call(403, "nie JSON", "X-403-Subcode", ((int)X403Subcode.WebsiteDeleted).ToString()));
            Assert.Equal(X403Subcode.WebsiteDeleted, ex.X403Subcode);
            Assert.Contains("Sprawdź ważność licencji", ex.Message);

            ex = Assert.IsType<SyncApiForbiddenException>(Call(403, "{\"Message\":\"inna\"}"));
            Assert.Equal("Brak dostępu do żądanego serwisu. Sprawdź ważność licencji torrorex.", ex.Message);

            Assert.IsType<ArgumentException>(Call(403, "", "X-403-Subcode", "NieznanyPowod"));
        }

        [Fact]
        public void BadRequestAndNotFoundThrowSyncApiExceptionWithTheLogCode()
        {
            var ex = Assert.IsType<SyncApiException>(Call(400, "", "X-400-WrongDBWersion", "1", "X-LogCode", "L42"));
            Assert.Equal("(LogCode: L42) Nie można uruchomić synchronizacji na zarchiwizowanym podmiocie.", ex.Message);
            ex = Assert.IsType<SyncApiException>(Call(400, ""));
            Assert.EndsWith("Niepoprawne żądanie", ex.Message);
            ex = Assert.IsType<SyncApiException>(Call(404, "", "X-LogCode", "L7"));
            Assert.Equal("(LogCode: L7) Nie znaleziono żądanego zasobu. Skontaktuj się z administratorem.", ex.Message);
        }
    }
}
