// A stand-in for the web shop's sync service (the server behind App.config's WebSyncBaseUrl), written from the
// synchronizer's clients (002 WebSyncClient, 007 AutoUpdate). HTTPS on 127.0.0.1 with a self-signed certificate it
// makes on its first start (run/cert.pem, for Mono's trust store). It keeps what it is sent in run/state.json, reads
// orders, newsletter changes, dimensions and deleted pictures from its data folder and update info from its update
// folder. It always reports the licence as NOT active. Settings: appsettings.json, section WebSync. The shop's active
// warehouses are all the warehouses it holds unless the setting Site:ActiveWarehouses lists them.
// Data folder: orders/*.json (OrderDto objects or arrays; pending while no document with their ZenrilioId was sent),
// newsletter.json (NewsletterEmailsDto), dimensions.json ([TrackingProductDto]), deleted-pictures.json ([int]),
// changed-warehouses.json ([int]), fillout.json (["MeasurementUnits"]); Mark* calls hide what they mark.
// Update folder: version.txt ("a.b.c.d") and one installer file, served under /Updates/.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
var cfg = builder.Configuration.GetSection("WebSync");
string Dir(string key, string def) => Path.GetFullPath(Path.Combine(builder.Environment.ContentRootPath, cfg[key] ?? def));
var runDir = Dir("RunDir", "run");
var dataDir = Dir("DataDir", "run/data");
var updateDir = Dir("UpdateDir", "run/updates");
var blobDir = Path.Combine(runDir, "blobs");
foreach (var d in new[] { runDir, dataDir, Path.Combine(dataDir, "orders"), updateDir, blobDir }) Directory.CreateDirectory(d);
var port = int.Parse(cfg["Port"] ?? "44380");
var cert = LoadOrMakeCertificate(runDir);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(cert)));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var statePath = Path.Combine(runDir, "state.json");
var jsonOpts = new JsonSerializerOptions { WriteIndented = true };
var state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath), jsonOpts)! : new State();
var gate = new object();
void Save() => File.WriteAllText(statePath, JsonSerializer.Serialize(state, jsonOpts));

// Enum values as 001 (Zenrilio.Core.SyncDomain.Enums) numbers them; Json.NET on the client reads the integers.
var enums = new Dictionary<string, string[]>
{
	["WebsiteStatus"] = new[] { "NotExists", "InWizard", "Online", "Offline", "Deleted", "FirstConfiguration", "Paused", "InitialPause", "Suspended" },
	["WebsiteTypeEnum"] = new[] { "Web", "WebsiteWithOffer", "Store", "ExternalProductDatabase" },
	["LicenseStatus"] = new[] { "NotExists", "NotExistsLocal", "NotActivated", "ActiveDemo", "Active", "Expired" },
	["ClientTypeForNotRegisteredUser"] = new[] { "Regular", "OneTime" },
	["FilloutType"] = new[] { "MeasurementUnits" },
};
int EnumValue(string type, string value) => int.TryParse(value, out var n) ? n : Array.IndexOf(enums[type], value) is var i && i >= 0 ? i
	: throw new InvalidOperationException($"WebSync: {type}.{value} unknown");
// The licence server this stands in for always refuses: the reported status is fixed, no setting changes it.
var notActiveLicence = EnumValue("LicenseStatus", "NotActivated");
string Site(string key, string def) => cfg["Site:" + key] ?? def;
string SiteAddress(HttpContext c) => Site("WebsiteAddress", $"https://{c.Request.Host}/sklep/");

static IResult Json(JsonNode? node) => Results.Content(node?.ToJsonString() ?? "null", "application/json; charset=utf-8");
static async Task<JsonNode?> Body(HttpContext c)
{
	var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
	return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
}
static IEnumerable<JsonNode> Items(JsonNode? n) => n is JsonArray a ? a.Where(e => e != null).Select(e => e!) : n != null ? new[] { n } : Enumerable.Empty<JsonNode>();
static int? Int(JsonNode? n) => n == null ? null : n.GetValue<int>();
string BaseUrl(HttpContext c) => $"https://{c.Request.Host}/";
bool IsAdmin(JsonNode? b) => b?["Login"]?.GetValue<string>() is string l && l == cfg["AdminLogin"]
	&& b["SecurityToken"]?.GetValue<string>() == cfg["AdminPassword"];
JsonNode? DataFile(string name) { var p = Path.Combine(dataDir, name); return File.Exists(p) ? JsonNode.Parse(File.ReadAllText(p)) : null; }
Dictionary<string, DateTime> Marked(string kind) => state.Marked.TryGetValue(kind, out var m) ? m : state.Marked[kind] = new();
void Mark(string kind, JsonNode? ids) { foreach (var id in Items(ids)) Marked(kind)[id.ToString()] = DateTime.UtcNow; }
Dictionary<int, JsonObject> Kind(string kind) => state.Entities.TryGetValue(kind, out var k) ? k : state.Entities[kind] = new();
Dictionary<int, JsonObject> Orders()
{
	var orders = new Dictionary<int, JsonObject>();
	foreach (var f in Directory.GetFiles(Path.Combine(dataDir, "orders"), "*.json").Order())
		foreach (var o in Items(JsonNode.Parse(File.ReadAllText(f)))) orders[Int(o["ZenrilioId"])!.Value] = o.AsObject();
	return orders;
}

// AddUpdate: a sent ZenrilioId is kept; otherwise the id given before to the same SubiektId; otherwise a new one.
JsonObject Upsert(string kind, JsonObject e)
{
	var items = Kind(kind);
	var subiektId = Int(e["SubiektId"]) ?? 0;
	// SubiektId 0 names no ERP entity (documents are sent so): such entities are told apart by ZenrilioId alone.
	var id = Int(e["ZenrilioId"]) ?? items.Values.FirstOrDefault(x => subiektId != 0 && Int(x["SubiektId"]) == subiektId)?["ZenrilioId"]?.GetValue<int>()
		?? (state.LastIds[kind] = Math.Max(state.LastIds.GetValueOrDefault(kind), items.Keys.DefaultIfEmpty().Max()) + 1);
	var old = items.Values.FirstOrDefault(x => subiektId != 0 && Int(x["SubiektId"]) == subiektId && Int(x["ZenrilioId"]) != id);
	if (old != null) items.Remove(Int(old["ZenrilioId"])!.Value);
	var stored = e.DeepClone().AsObject();
	stored["ZenrilioId"] = id;
	items[id] = stored;
	return new JsonObject { ["SubiektId"] = subiektId, ["ZenrilioId"] = id, ["Success"] = true };
}
JsonObject Remove(string kind, int id)
{
	if (!Kind(kind).Remove(id, out var e))
		return new JsonObject { ["SubiektId"] = 0, ["ZenrilioId"] = id, ["Success"] = false, ["LogId"] = $"NotFound-{kind}-{id}" };
	if (kind == "ProductPictures") File.Delete(Path.Combine(blobDir, "pictures", id.ToString()));
	return new JsonObject { ["SubiektId"] = Int(e["SubiektId"]) ?? 0, ["ZenrilioId"] = id, ["Success"] = true };
}
var kinds = new HashSet<string> { "Documents", "Features", "Groups", "DocumentCategories", "VATStakes", "Warehouses", "Currency",
	"PaymentMethods", "PriceLevels", "CustomFields", "Producers", "ProductVariantGroups", "FeatureKeys", "FeatureKeyFeatures", "Products",
	"ProductAttributesOfPriceComparisonSites", "ProductAmounts", "ProductFeatures", "ProductPrices", "Discounts", "Customers", "Promotions",
	"PromotionPriceLevels", "PromotionProduct", "MeasurementUnits", "ProductMeasurementUnits", "ProductPictures" };
string? KindOf(string name) => name == "PromotionProducts" ? "PromotionProduct" : kinds.Contains(name) ? name : null;

app.Use(async (c, next) =>
{
	await next();
	Console.WriteLine($"{DateTime.Now:HH:mm:ss} {c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
});

// Public: server time, update info, installer files, attach (admin sign-in), blobs.
app.MapGet("/SyncPublic/Ping", () => Results.Text(DateTime.UtcNow.ToBinary().ToString()));
(Version? version, string url) UpdateInfo(HttpContext c)
{
	var vf = Path.Combine(updateDir, "version.txt");
	var installer = Directory.GetFiles(updateDir).Where(f => f != vf).Order().FirstOrDefault();
	if (!File.Exists(vf) || installer == null) return (null, "");
	return (Version.Parse(File.ReadAllText(vf).Trim()), BaseUrl(c) + "Updates/" + Uri.EscapeDataString(Path.GetFileName(installer)));
}
app.MapGet("/SyncPublic/CheckUpdate", (HttpContext c) =>
{
	var (v, url) = UpdateInfo(c);
	return Json(new JsonObject { ["Version"] = v?.ToString(), ["DownloadUrl"] = url });
});
app.MapGet("/SyncHighLevel/CheckForUpdate", (HttpContext c, string currentVersion) =>
{
	var (v, url) = UpdateInfo(c);
	var available = v != null && v > Version.Parse(currentVersion);
	v ??= new Version(0, 0, 0, 0);
	return Json(new JsonObject
	{
		["IsUpdateAvailable"] = available,
		["Version"] = new JsonObject { ["_Major"] = v.Major, ["_Minor"] = v.Minor, ["_Build"] = v.Build, ["_Revision"] = v.Revision },
		["DownloadUrl"] = available ? url : "",
	});
});
app.MapGet("/Updates/{file}", (string file) => Path.Combine(updateDir, Path.GetFileName(file)) is var p && File.Exists(p)
	? Results.File(p, "application/octet-stream", Path.GetFileName(p)) : Results.NotFound());
app.MapPost("/Licenses/AttachToExistingWebsite", async (HttpContext c) =>
{
	var b = await Body(c);
	if (!IsAdmin(b)) return Results.StatusCode(401);
	lock (gate)
	{
		state.ApiKey = Guid.NewGuid().ToString("N");
		state.WebsiteStatus = null;
		state.Attached = new JsonObject { ["Website"] = b!["Website"]?.DeepClone(), ["NIP"] = b["NIP"]?.DeepClone(), ["At"] = DateTime.UtcNow };
		Save();
		return Json(state.ApiKey);
	}
});
// Any caller may write here, because no signature, token or Authorization header is checked. Azure
// Blob Storage, by contrast, refuses anonymous Put Blob, Put Block and Put Block List requests.
app.MapPut("/blobs/{container}/{**name}", async (HttpContext c, string container, string name, string? comp, string? blockid) =>
{
	// Only the last path segment of the container and of the blob name is kept, so blob names such
	// as "a/1" and "b/1" share one file here. Azure keeps blob names that contain slashes apart.
	var file = Path.Combine(blobDir, Path.GetFileName(container), Path.GetFileName(name));
	var blocks = file + ".blocks";
	Directory.CreateDirectory(blocks);
	// The block id is decoded and used as given, with no check of its length. Azure also refuses
	// ids longer than 64 bytes before encoding, and ids of one blob that differ in length.
	var target = comp == "block" ? Path.Combine(blocks, Convert.ToHexString(Convert.FromBase64String(blockid!))) : file;
	if (comp == "blocklist")
	{
		// Every child element of the list is read from the blocks staged for this blob, whatever
		// its tag, and a block that was not staged makes the file read throw. Azure treats
		// Committed, Uncommitted and Latest differently, can reuse blocks already committed, and
		// answers an unknown block with 400 InvalidBlockList.
		var list = XDocument.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()).Root!.Elements();
		using var o = File.Create(file);
		foreach (var id in list) await o.WriteAsync(await File.ReadAllBytesAsync(Path.Combine(blocks, Convert.ToHexString(Convert.FromBase64String(id.Value)))));
	}
	else
	{
		using var o = File.Create(target);
		await c.Request.Body.CopyToAsync(o);
	}
	if (comp != "block")
	{
		Directory.Delete(blocks, true);
		lock (gate)
			if (container == "pictures" && int.TryParse(name, out var id) && Kind("ProductPictures").TryGetValue(id, out var pic))
			{
				pic["BlobSize"] = new FileInfo(file).Length;
				pic["BlobContentType"] = c.Request.Headers["x-ms-blob-content-type"].ToString();
				Save();
			}
	}
	c.Response.Headers.ETag = $"\"0x{DateTime.UtcNow.Ticks:X}\"";
	c.Response.Headers.LastModified = DateTime.UtcNow.ToString("R");
	return Results.StatusCode(201);
});
// Every blob is served as application/octet-stream, with no ETag or Last-Modified header, and no
// caller check is made. Azure returns the content type stored with the blob. The name here is a
// single path segment, while the upload route takes several.
app.MapGet("/blobs/{container}/{name}", (string container, string name) => Path.Combine(blobDir, Path.GetFileName(container), Path.GetFileName(name)) is var p
	&& File.Exists(p) ? Results.File(p, "application/octet-stream") : Results.NotFound());
app.MapGet("/Agreement", () => Results.Text("Regulamin usługi synchronizacji (stand-in)."));
app.MapGet("/Wizard/{id}", (string id) => state.Wizard.ContainsKey(id) ? Results.Text("Kreator sklepu (stand-in): " + id) : Results.NotFound());

// With a token: any non-empty Authorization header.
var auth = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
	string.IsNullOrWhiteSpace(ctx.HttpContext.Request.Headers.Authorization) ? Results.StatusCode(401) : await next(ctx));

async Task<IResult> AdminAction(HttpContext c, Action act)
{
	if (!IsAdmin(await Body(c))) return Results.StatusCode(401);
	lock (gate) { act(); Save(); }
	return Json(true);
}
auth.MapPost("/Licenses/DeleteWebsite", (Delegate)((HttpContext c) => AdminAction(c, () =>
{
	state.Entities.Clear();
	state.WebsiteStatus = "Deleted";
	if (Directory.Exists(blobDir)) Directory.Delete(blobDir, true);
	Directory.CreateDirectory(blobDir);
})));
auth.MapPost("/Licenses/StartSimpleRecovery", (Delegate)((HttpContext c) => AdminAction(c, () => state.RecoveryStarted = DateTime.UtcNow)));
auth.MapPost("/SyncHighLevel/MarkSimpleRecoveryDone", () => { lock (gate) { state.RecoveryDone = DateTime.UtcNow; Save(); } return Results.NoContent(); });

auth.MapPost("/SyncData/StartSync", (HttpContext c) =>
{
	lock (gate) { state.SyncStarted = DateTime.UtcNow; Save(); }
	return Json(new JsonObject
	{
		["WebsiteName"] = Site("WebsiteName", "Sklep"), ["WebsiteAddress"] = SiteAddress(c),
		["WebsiteAdminEmail"] = cfg["AdminLogin"], ["AgreementSigned"] = true,
	});
});
auth.MapGet("/SyncData/GetSyncImportData", (HttpContext c, long lastSyncDate) =>
{
	lock (gate)
	{
		var now = DateTime.UtcNow;
		// Data last synchronized longer ago than Site:MaxSyncAgeDays: refused (403 SynchronizationDateTooOld) until a
		// simple recovery is marked done after the refusal; that recovery lets one such request through.
		if (lastSyncDate > 0 && new DateTime(lastSyncDate) < now.AddDays(-int.Parse(Site("MaxSyncAgeDays", "30"))))
		{
			if (!(state.RecoveryDone > state.SyncRefused))
			{
				state.SyncRefused = now;
				Save();
				c.Response.Headers["X-403-Subcode"] = "SynchronizationDateTooOld";
				return Results.Json(new { Message = "Dane witryny są zbyt dawno synchronizowane. Wymagane jest odtworzenie witryny." }, statusCode: 403);
			}
			state.SyncRefused = null;
		}
		state.ClientLastSyncDate = new DateTime(lastSyncDate);
		var documents = Kind("Documents");
		var pending = new JsonArray(Orders().Keys.Where(id => !documents.ContainsKey(id)).Order().Select(id => (JsonNode)id).ToArray());
		JsonArray Unmarked(JsonNode? list, string kind, Func<JsonNode, string> key, Func<JsonNode, DateTime?>? at = null) =>
			new(Items(list).Where(e => !(Marked(kind).TryGetValue(key(e), out var t) && (at?.Invoke(e) ?? t) <= t)).Select(e => e.DeepClone()).ToArray());
		var newsletter = DataFile("newsletter.json");
		Save();
		return Json(new JsonObject
		{
			["SyncSettingsDto"] = new JsonObject
			{
				["SynchronizationIdleTime"] = int.Parse(Site("SynchronizationIdleTime", "1")),
				["ActiveWarehouses"] = new JsonArray((cfg["Site:ActiveWarehouses"]?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse) ?? Kind("Warehouses").Keys.Order()).Select(w => (JsonNode)w).ToArray()),
				["AmountOfProducts"] = int.Parse(Site("AmountOfProducts", "1000")),
				["AmountOfPictures"] = int.Parse(Site("AmountOfPictures", "5000")),
				["WebsiteType"] = EnumValue("WebsiteTypeEnum", Site("WebsiteType", "Web")),
				["WebsiteName"] = Site("WebsiteName", "Sklep"),
				["WebsiteAddress"] = SiteAddress(c),
				["WebsiteAdminEmail"] = cfg["AdminLogin"],
				["LicenseType"] = EnumValue("WebsiteTypeEnum", Site("WebsiteType", "Web")),
				["LicenseStatus"] = notActiveLicence,
				["WebsiteStatus"] = EnumValue("WebsiteStatus", state.WebsiteStatus ?? Site("WebsiteStatus", "Online")),
				["LicenseDescription"] = "Licencja nieaktywna",
				["LicenseExpirationDate"] = now.Date,
				["LastSyncDate"] = now,
				["ClientTypeForNotRegisteredUser"] = EnumValue("ClientTypeForNotRegisteredUser", Site("ClientTypeForNotRegisteredUser", "Regular")),
			},
			["ChangedDataDto"] = new JsonObject
			{
				["PendingOrders"] = new JsonObject { ["Orders"] = pending, ["NumberOfPendingOrders"] = pending.Count },
				["ChangedWarehouses"] = DataFile("changed-warehouses.json") ?? new JsonArray(),
				["DeletedPictures"] = Unmarked(DataFile("deleted-pictures.json"), "DeletedPictures", e => e.ToString()),
				["Newsletter"] = new JsonObject
				{
					["Subscribed"] = Unmarked(newsletter?["Subscribed"], "NewsletterEmails", e => e["ZenrilioId"]!.ToString()),
					["Unsubscribed"] = Unmarked(newsletter?["Unsubscribed"], "NewsletterEmails", e => e["ZenrilioId"]!.ToString()),
				},
				["Dimensions"] = Unmarked(DataFile("dimensions.json"), "Dimensions", e => e["ZenrilioProductId"]!.ToString(), e => e["TimestampUTC"]?.GetValue<DateTime>()),
				["FilloutTypes"] = new JsonArray(Unmarked(DataFile("fillout.json"), "Fillout", e => e.ToString()).Select(e => (JsonNode)EnumValue("FilloutType", e!.ToString())).ToArray()),
			},
		});
	}
});
auth.MapPost("/SyncData/SaveLastSyncDate", (long lastSyncDate) => { lock (gate) { state.LastSyncDate = new DateTime(lastSyncDate); Save(); } return Results.NoContent(); });
auth.MapGet("/SyncData/GetAgreementUrl", (HttpContext c) => Json(BaseUrl(c) + "Agreement"));

auth.MapPost("/Export/GetOrders", async (HttpContext c) =>
{
	var ids = Items(await Body(c)).Select(n => n.GetValue<int>()).ToHashSet();
	return Json(new JsonArray(Orders().Where(o => ids.Contains(o.Key)).Select(o => (JsonNode)o.Value.DeepClone()).ToArray()));
});
foreach (var (path, kind) in new[] { ("MarkDeletedPictures", "DeletedPictures"), ("MarkChangedNewsletterEmails", "NewsletterEmails"), ("MarkChangedDimensions", "Dimensions") })
	auth.MapPost("/Export/" + path, async (HttpContext c) => { var b = await Body(c); lock (gate) { Mark(kind, b); Save(); } return Results.NoContent(); });
auth.MapPost("/Export/MarkFilloutDone", (string filloutType) => { lock (gate) { Marked("Fillout")[filloutType] = DateTime.UtcNow; Save(); } return Results.NoContent(); });

foreach (var path in new[] { "SendRequiredData", "SendRequiredUpgradeData" })
	auth.MapPost("/SyncWizard/" + path, async (HttpContext c) =>
	{
		var b = await Body(c);
		var id = Guid.NewGuid().ToString("N");
		lock (gate) { state.Wizard[id] = new JsonObject { ["Kind"] = path, ["Data"] = b }; Save(); }
		return Json(BaseUrl(c) + "Wizard/" + id);
	});
auth.MapPost("/SyncHighLevel/RequestCalculatePromotions", () => { lock (gate) { state.PromotionsCalculationRequested = DateTime.UtcNow; Save(); } return Results.NoContent(); });
auth.MapPost("/SyncHighLevel/SubscribeEmails", (Delegate)((HttpContext c) => Newsletter(c, true)));
auth.MapPost("/SyncHighLevel/UnsubscribeEmails", (Delegate)((HttpContext c) => Newsletter(c, false)));
async Task<IResult> Newsletter(HttpContext c, bool subscribe)
{
	var emails = Items(await Body(c)).Select(e => e["Email"]?.GetValue<string>()).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
	lock (gate)
	{
		foreach (var e in emails) if (subscribe) state.Subscribers.Add(e!); else state.Subscribers.Remove(e!);
		Save();
	}
	return Json(new JsonArray(emails.Select(e => (JsonNode)e!).ToArray()));
}
// Pictures of products the shop holds get an upload URL on this stand-in; others get none.
auth.MapPost("/SyncHighLevel/AddUpdateProductPictures", async (HttpContext c) =>
{
	var b = await Body(c);
	lock (gate)
	{
		var products = Kind("Products");
		var result = new JsonArray();
		foreach (var p in Items(b).Where(p => products.ContainsKey(Int(p["ZenrilioProductId"]) ?? 0)))
		{
			var r = Upsert("ProductPictures", p.AsObject());
			result.Add(new JsonObject { ["ZenrilioId"] = r["ZenrilioId"]!.DeepClone(), ["SubiektId"] = r["SubiektId"]!.DeepClone(), ["Url"] = BaseUrl(c) + "blobs/pictures/" + r["ZenrilioId"] });
		}
		Save();
		return Json(result);
	}
});
auth.MapPost("/SyncHighLevel/AddUpdate{name}", async (HttpContext c, string name) =>
{
	if (KindOf(name) is not string kind) return Results.NotFound();
	var b = await Body(c);
	lock (gate)
	{
		var result = new JsonArray(Items(b).Select(e => (JsonNode)Upsert(kind, e.AsObject())).ToArray());
		Save();
		return Json(result);
	}
});
auth.MapPost("/SyncHighLevel/Delete{name}", async (HttpContext c, string name) =>
{
	if (KindOf(name) is not string kind) return Results.NotFound();
	var b = await Body(c);
	lock (gate)
	{
		var result = new JsonArray(Items(b).Select(n => (JsonNode)Remove(kind, n.GetValue<int>())).ToArray());
		Save();
		return Json(result);
	}
});

Console.WriteLine($"WebSync stand-in on https://127.0.0.1:{port}/ (data {dataDir}, updates {updateDir}, state {statePath})");
app.Run();

// Certificate for 127.0.0.1 and localhost, made once and kept in the run folder (cert.pfx, and cert.pem for cert-sync).
static X509Certificate2 LoadOrMakeCertificate(string dir)
{
	var pfx = Path.Combine(dir, "cert.pfx");
	if (File.Exists(pfx))
	{
		var kept = X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
		if (kept.NotAfter > DateTime.Now.AddDays(7)) return kept;
	}
	using var rsa = RSA.Create(2048);
	var req = new CertificateRequest("CN=127.0.0.1, O=WebSync stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
	var san = new SubjectAlternativeNameBuilder();
	san.AddIpAddress(IPAddress.Loopback);
	san.AddDnsName("localhost");
	san.AddDnsName("127.0.0.1"); // Mono's TLS checks an IP host against the DNS names only
	req.CertificateExtensions.Add(san.Build());
	req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
	req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, true));
	req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
	req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
	using var made = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(3));
	File.WriteAllBytes(pfx, made.Export(X509ContentType.Pkcs12));
	File.WriteAllText(Path.Combine(dir, "cert.pem"), made.ExportCertificatePem() + "\n");
	return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
}

class State
{
	public Dictionary<string, Dictionary<int, JsonObject>> Entities { get; set; } = new();
	public Dictionary<string, int> LastIds { get; set; } = new();
	public Dictionary<string, Dictionary<string, DateTime>> Marked { get; set; } = new();
	public HashSet<string> Subscribers { get; set; } = new();
	public Dictionary<string, JsonObject> Wizard { get; set; } = new();
	public string? WebsiteStatus { get; set; }
	public string? ApiKey { get; set; }
	public JsonObject? Attached { get; set; }
	public DateTime? SyncStarted { get; set; }
	public DateTime? ClientLastSyncDate { get; set; }
	public DateTime? LastSyncDate { get; set; }
	public DateTime? RecoveryStarted { get; set; }
	public DateTime? RecoveryDone { get; set; }
	public DateTime? SyncRefused { get; set; }
	public DateTime? PromotionsCalculationRequested { get; set; }
}
