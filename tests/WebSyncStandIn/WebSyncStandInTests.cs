using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.Exceptions;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Security;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.WebSyncClient;

namespace Zenrilio.Tests.WebSyncStandIn
{
	/// <summary>
	/// Starts the web sync stand-in through stubs/WebSync/start.sh (port and data folder from WebSync__Port and
	/// WebSync__DataDir, else its defaults) and stops it again when it was not running before.
	/// </summary>
	public sealed class WebSyncFixture : IDisposable
	{
		private readonly string _dir;
		private readonly bool _started;
		public readonly string BaseUrl;
		public readonly string DataDir;

		public WebSyncFixture()
		{
			var dir = Path.GetDirectoryName(new Uri(typeof(WebSyncFixture).Assembly.CodeBase).LocalPath);
			while (!File.Exists(Path.Combine(dir, "stubs", "WebSync", "start.sh"))) dir = Path.GetDirectoryName(dir);
			_dir = Path.Combine(dir, "stubs", "WebSync");
			_started = Run("start.sh").Contains("listening");
			BaseUrl = "https://127.0.0.1:" + (Environment.GetEnvironmentVariable("WebSync__Port") ?? "44380") + "/";
			DataDir = Path.Combine(_dir, Environment.GetEnvironmentVariable("WebSync__DataDir") ?? "run/data");
		}

		private string Run(string script)
		{
			var p = Process.Start(new ProcessStartInfo("bash", script) { WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardOutput = true });
			var output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			if (p.ExitCode != 0) throw new InvalidOperationException(output);
			return output;
		}

		public void Dispose()
		{
			if (_started) Run("stop.sh");
		}
	}

	/// <summary>
	/// The clients' UserAgentHelper names the entry assembly, which xunit's own AppDomain lacks: these tests run
	/// when xunit runs in the default AppDomain (xUnit.AppDomain=denied) and say so as skipped otherwise.
	/// </summary>
	public sealed class EntryAssemblyFactAttribute : FactAttribute
	{
		public EntryAssemblyFactAttribute()
		{
			if (Assembly.GetEntryAssembly() == null) Skip = "Brak Assembly.GetEntryAssembly(): uruchom xunit z xUnit.AppDomain=denied";
		}
	}

	/// <summary>
	/// The synchronizer's web clients (002), wired as its module wires them, against the stand-in.
	/// </summary>
	public class WebSyncStandInTests : IClassFixture<WebSyncFixture>
	{
		private sealed class DesktopVersion : IProductDBApi
		{
			public string GetApiKey(string connectionString) => "klucz";
			public void UpdateApiKey(string connectionString, string newApiKey) { }
			public void UpdateSyncStatus(string connectionString, int status) { }
			public ClientVersion GetDesktopApplicationVersion(string connectionString) => new ClientVersion("1.0", ClientType.InsertGT);
		}

		private readonly WebSyncFixture _ws;
		private readonly UserAgentHelper _userAgent;
		private readonly SyncPublicClient _public;
		private readonly ZenrilioAccessTokenManager _tokens;
		private static readonly int Seed = Environment.TickCount & 0xFFFFF;

		public WebSyncStandInTests(WebSyncFixture ws)
		{
			_ws = ws;
			var appData = new ApplicationData(new SyncLaunchArgs { DataSource = "127.0.0.1", InitialCatalog = "Sklep", DatabaseUserUserName = "sa", DatabaseUserPassword = "" },
				new ZenrilioCredentials("klucz", Environment.MachineName));
			_userAgent = new UserAgentHelper(new DesktopVersion(), appData);
			_public = new SyncPublicClient(ws.BaseUrl, _userAgent);
			_tokens = new ZenrilioAccessTokenManager(appData, _public);
		}

		[EntryAssemblyFact]
		public void AddUpdateProducts_GetsIds_DeleteRemovesThem()
		{
			var client = new SyncHighLevelClient(_ws.BaseUrl, _tokens, _userAgent);
			var products = new List<ProductDto> { new ProductDto { SubiektId = Seed, Name = "Kubek" }, new ProductDto { SubiektId = Seed + 1, Name = "Talerz" } };

			var added = client.AddUpdateProducts(products);

			Assert.Equal(new[] { Seed, Seed + 1 }, added.Select(r => r.SubiektId));
			Assert.All(added, r => Assert.True(r.Success && r.ZenrilioId.HasValue));
			var ids = added.Select(r => r.ZenrilioId.Value).ToList();
			Assert.All(client.DeleteProducts(ids), r => Assert.True(r.Success));
			Assert.All(client.DeleteProducts(ids), r => Assert.IsType<SyncEntityResultFailedDto>(r));
		}

		[EntryAssemblyFact]
		public void GetOrders_ReturnsOrderFromDataFolder()
		{
			var id = 900000 + Seed;
			var file = Path.Combine(_ws.DataDir, "orders", "test-" + id + ".json");
			File.WriteAllText(file, "{\"ZenrilioId\":" + id + ",\"StoreOrderId\":" + (id + 1) + ",\"CustomerId\":7,\"CreateDate\":\"2026-01-02T10:00:00\",\"TotalPrice\":12.5,\"Items\":[]}");
			try
			{
				var orders = new WebSyncExportClient(_ws.BaseUrl, _tokens, _userAgent).GetOrders(new List<int> { id, id + 1 });

				var order = Assert.Single(orders);
				Assert.Equal(id + 1, order.StoreOrderId);
				Assert.Equal(12.5m, order.TotalPrice);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[EntryAssemblyFact]
		public void AttachToExistingWebsite_WrongAdminLogin_Unauthorized()
		{
			Assert.Throws<SyncApiUnauthorizedException>(() => _public.AttachToExistingWebsite(
				new AdminCredentialsWebsiteDto { Login = "admin@sklep.test", SecurityToken = "zle-haslo", Website = "https://127.0.0.1/sklep/", NIP = "1234567890" }));
		}
	}
}
