// Stand-in of the ZendeTix backend and of the display devices it commands (not the real server).
// It serves the endpoints of ZendeTix.Shared Business/Contract/ServiceContractDef.json (the same file the app
// embeds), POST /Token, media upload and download, the version-check replies and the WebSocket,
// all on 127.0.0.1, with its data kept in memory. Start it as its own process
// (dotnet run --project stubs/Server -- --port 5080) or in-process with ServerHost.Start(port).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ZendeTix.Server
{
    public sealed class ServerHost : IDisposable
    {
        public const string ContractPath = "ZendeTix.Shared/src/Business/Contract/ServiceContractDef.json";

        static readonly List<OutboxMessage> _outbox = new();
        static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Every SMS and e-mail any stand-in server in this process has "sent", oldest first.</summary>
        public static IReadOnlyList<OutboxMessage> Outbox { get { lock (_outbox) return _outbox.ToList(); } }
        /// <summary>The code of the latest SMS or e-mail to this phone ("86_138...") or address.</summary>
        public static string LastCode(string address) =>
            Outbox.LastOrDefault(m => string.Equals(m.Address, address, StringComparison.OrdinalIgnoreCase))?.Code;
        public static void ClearOutbox() { lock (_outbox) _outbox.Clear(); }

        readonly WebApplication _app;
        readonly Timer _reportTimer;
        internal readonly Store Store;
        internal readonly Hub Hub;
        readonly Api _api;

        public int Port { get; private set; }
        public string BaseAddress => $"http://127.0.0.1:{Port}/";
        /// <summary>GetUrl's api_url: the app appends "/Token" and uses it as the Main host.</summary>
        public string ApiUrl => $"http://127.0.0.1:{Port}";
        public string SocketUrl => $"ws://127.0.0.1:{Port}/api/WSChat";
        public string MediaUrl => BaseAddress;
        /// <summary>The build number the version check reports (fir.im "build").</summary>
        public string LatestBuild { get; set; } = "1";
        public string LatestVersion { get; set; } = "1.0";
        /// <summary>The iOS forced-update answer.</summary>
        public bool ForcedUpdate { get; set; }
        /// <summary>QR texts (udids) of the devices nobody owned when the server started.</summary>
        public IReadOnlyList<string> DeviceQrCodes { get; }

        ServerHost(int port, string latestBuild, int devices)
        {
            if (!string.IsNullOrEmpty(latestBuild)) LatestBuild = latestBuild;
            Store = new Store(devices);
            Hub = new Hub(Store, this);
            _api = new Api(Store, this);
            DeviceQrCodes = Store.Devices.Select(d => d.Udid).ToList();

            var contracts = LoadContracts();
            var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseKestrelCore().ConfigureKestrel(o =>
            {
                o.Listen(IPAddress.Loopback, port);
                o.Limits.MaxRequestBodySize = 1L << 30;
            });
            builder.Services.AddRoutingCore();
            _app = builder.Build();
            _app.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromSeconds(30) });
            _app.UseRouting();

            foreach (var (name, method, path) in contracts)
            {
                if (!_api.Knows(name)) throw new InvalidOperationException($"The stand-in has no handler for contract '{name}'");
                string pattern = "/" + path + (path.EndsWith("/") ? "{**rest}" : "");
                _app.MapMethods(pattern, new[] { method }, ctx => Contract(ctx, name));
            }
            _app.MapPost("/Token", TokenAsync);
            _app.MapGet("/media/{**path}", async ctx =>
            {
                (byte[] Bytes, string ContentType) blob;
                bool found;
                lock (Store.Sync) found = Store.Blobs.TryGetValue("media/" + ctx.Request.RouteValues["path"], out blob);
                if (!found) { ctx.Response.StatusCode = 404; return; }
                ctx.Response.ContentType = blob.ContentType;
                await ctx.Response.Body.WriteAsync(blob.Bytes);
            });
            _app.Map("/api/WSChat", ctx => Hub.RunAsync(ctx));
            // By hand (README): a device goes off line, comes back, falls silent (stops reporting
            // with no word to the app), or fills or frees its memory.
            _app.MapPost("/stand-in/device/{udid}/{state}", ctx =>
            {
                string udid = (string)ctx.Request.RouteValues["udid"];
                bool? found = (string)ctx.Request.RouteValues["state"] switch
                {
                    "online" => SetDeviceOnline(udid, true),
                    "offline" => SetDeviceOnline(udid, false),
                    "silent" => SetDeviceOnline(udid, false, silent: true),
                    "memory-full" => SetDeviceMemoryFull(udid, true),
                    "memory-free" => SetDeviceMemoryFull(udid, false),
                    _ => null,
                };
                ctx.Response.StatusCode = found == null ? 400 : found.Value ? 200 : 404;
                return ctx.Response.WriteAsync(found == null ? "state: online, offline, silent, memory-full or memory-free\n" : found.Value ? "ok\n" : "no such device\n");
            });

            // Version check (fir.im shape, Android), iTunes lookup and forced update (iOS).
            _app.MapGet("/apps/latest/{appid}", ctx => WriteJson(ctx, new
            {
                name = "ZendeTix", version = LatestVersion, changelog = $"ZendeTix build {LatestBuild}",
                updated_at = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), versionShort = LatestVersion, build = LatestBuild,
                install_url = $"{BaseAddress}apps/install/{ctx.Request.RouteValues["appid"]}", update_url = $"{BaseAddress}apps/install/{ctx.Request.RouteValues["appid"]}",
                binary = new { fsize = 1024 },
            }));
            _app.MapGet("/apps/install/{appid}", ctx => ctx.Response.WriteAsync($"ZendeTix {LatestVersion} build {LatestBuild}"));
            _app.MapGet("/lookup", ctx => WriteJson(ctx, new
            {
                resultCount = 1, results = new[] { new { version = LatestVersion, releaseNotes = $"ZendeTix build {LatestBuild}", trackViewUrl = $"{BaseAddress}apps/install/ios" } },
            }));
            RequestDelegate forced = ctx => WriteJson(ctx, new { errcode = "0", errmsg = "", data = ForcedUpdate });
            _app.MapPost("/forced-update", forced);
            _app.MapPost("/", forced);
            _app.MapPost("/Api/Log/UploadLogFile", ctx =>
            {
                Log($"log upload from user {ctx.Request.Query["id"]}: {ctx.Request.Query["text"]}");
                return WriteJson(ctx, new { errcode = "0", errmsg = "", data = true });
            });

            _app.StartAsync().GetAwaiter().GetResult();
            Port = new Uri(_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First()).Port;
            _reportTimer = new Timer(_ => Hub.PushAll(), null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
            Log($"ZendeTix server stand-in on {ApiUrl} (socket {SocketUrl}, media {MediaUrl}), latest build {LatestBuild}");
            Log("QR codes of unowned devices (add them with \"scan\"): " + string.Join(" ", DeviceQrCodes));
        }

        /// <summary>Starts a server on 127.0.0.1 (port 0: any free port; see Port/BaseAddress).</summary>
        public static ServerHost Start(int port = 0, string latestBuild = null, int devices = 4) => new(port, latestBuild, devices);

        public void Stop()
        {
            _reportTimer?.Dispose();
            _app.StopAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Stop();
            ((IDisposable)_app).Dispose();
        }

        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        /// <summary>Takes a device off or on line (as its power cable or network would) and tells the app, unless it goes silent.</summary>
        public bool SetDeviceOnline(string udid, bool online, bool silent = false)
        {
            Device d;
            lock (Store.Sync)
            {
                d = Store.DeviceByUdid(udid);
                if (d == null) return false;
                d.Online = online;
                d.Silent = silent;
            }
            Log($"device {d.Udid} {(silent ? "fell silent" : online ? "online" : "offline")}");
            Hub.PushState(d, 0);
            if (online) Hub.Download(d);
            return true;
        }

        /// <summary>Fills or frees a device's memory (as its files would) and tells the app.</summary>
        public bool SetDeviceMemoryFull(string udid, bool full)
        {
            Device d;
            lock (Store.Sync)
            {
                d = Store.DeviceByUdid(udid);
                if (d == null) return false;
                d.MemoryFull = full;
            }
            Log($"device {d.Udid} memory {(full ? "full" : "free")}");
            Hub.PushState(d, 0);
            return true;
        }

        internal void Log(string text) => Console.WriteLine("[server] " + text);

        /// <summary>What an SMS or e-mail service would deliver.</summary>
        internal void Deliver(string address, string code, string text)
        {
            lock (_outbox) _outbox.Add(new OutboxMessage(address, code, text, DateTime.Now));
            Log($"{(address.Contains('@') ? "E-mail" : "SMS")} to {address}: {text}");
        }

        // ------------------------------------------------------------------ contracts
        static string FindContractFile()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string p = Path.Combine(dir.FullName, ContractPath);
                if (File.Exists(p)) return p;
            }
            string copy = Path.Combine(AppContext.BaseDirectory, "ServiceContractDef.json");
            if (File.Exists(copy)) return copy;
            throw new FileNotFoundException("ServiceContractDef.json not found above " + AppContext.BaseDirectory, ContractPath);
        }

        static List<(string Name, string Method, string Path)> LoadContracts() =>
            JsonNode.Parse(File.ReadAllText(FindContractFile())).AsArray().Select(c =>
                ((string)c["Name"], ((string)c["MethodType"]).ToUpperInvariant(), (string)c["EndPointUrl"] + (string)c["EndPointService"])).ToList();

        async Task Contract(HttpContext ctx, string name)
        {
            var args = await Args.ReadAsync(ctx.Request);
            if (name == "GetIpUrl")
            {
                // ip-api.com's reply, straight (no errcode envelope).
                await WriteJson(ctx, new
                {
                    status = "success", country = "Local", countryCode = "LO", region = "", regionName = "", city = "", zip = "",
                    lat = 0, lon = 0, timezone = "UTC", isp = "ZendeTix stand-in", org = "", @as = "",
                    query = ctx.Connection.RemoteIpAddress?.MapToIPv4().ToString() ?? "127.0.0.1",
                });
                return;
            }
            string code = "0", msg = "success";
            object data;
            int uid = 0;
            try
            {
                lock (Store.Sync)
                {
                    User u = null;
                    if (!Api.Anonymous.Contains(name))
                    {
                        string auth = ctx.Request.Headers.Authorization.ToString();
                        string token = auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : "";
                        if (!Store.Tokens.TryGetValue(token, out uid) || (u = Store.UserById(uid)) == null)
                            throw new ApiError("1001", "The login has expired, please log in again");
                    }
                    data = _api.Invoke(name, args, u);
                }
            }
            catch (ApiError e) { code = e.Code; msg = e.Message; data = null; }
            catch (Exception e) { code = "1000"; msg = "Server error: " + e.Message; data = null; Log($"{name} failed: {e}"); }
            Log($"{ctx.Request.Method} {ctx.Request.Path} user {uid} -> {code}{(code == "0" ? "" : " " + msg)}");
            await WriteJson(ctx, new { errcode = code, errmsg = msg, data });
        }

        static Task WriteJson(HttpContext ctx, object value, int status = 200)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(JsonSerializer.Serialize(value, JsonOptions));
        }

        // ------------------------------------------------------------------ POST /Token
        async Task TokenAsync(HttpContext ctx)
        {
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            string grant = form?["grant_type"].ToString() ?? "", name = form?["username"].ToString().Trim() ?? "", pwd = form?["password"].ToString() ?? "";
            object reply;
            int status = 400;
            lock (Store.Sync)
            {
                var u = Store.UserByLogin(name);
                if (grant != "password") reply = new { error = "unsupported_grant_type", error_description = "grant_type must be password" };
                else if (u == null || !u.Confirmed) reply = new { error = "1062", error_description = "The user is not registered" };
                else if (u.Password != pwd) reply = new { error = "1065", error_description = "The user name or password is wrong" };
                else
                {
                    string token = Guid.NewGuid().ToString("N");
                    Store.Tokens[token] = u.Id;
                    var now = DateTime.UtcNow;
                    const int life = 1209599;
                    reply = new
                    {
                        access_token = token, token_type = "bearer", expires_in = life.ToString(), userName = u.LoginName, userID = u.Id,
                        mobile = u.Phone, dateTime = DateTime.Now, issued = now.ToString("r"), expires = now.AddSeconds(life).ToString("r"),
                    };
                    status = 200;
                }
            }
            Log($"POST /Token {name} -> {(status == 200 ? "ok" : "refused")}");
            await WriteJson(ctx, reply, status);
        }

        // ------------------------------------------------------------------ own process
        public static async Task<int> Main(string[] args)
        {
            string Arg(string name) { int i = Array.IndexOf(args, name); return i >= 0 && i + 1 < args.Length ? args[i + 1] : null; }
            int port = int.TryParse(Arg("--port") ?? Environment.GetEnvironmentVariable("ZENDETIX_SERVER_PORT"), out int p) ? p : 5080;
            string build = Arg("--latest-build") ?? Environment.GetEnvironmentVariable("ZENDETIX_LATEST_BUILD") ?? "1";
            string forced = Arg("--forced-update") ?? Environment.GetEnvironmentVariable("ZENDETIX_FORCED_UPDATE") ?? "";
            using var host = Start(port, build);
            host.ForcedUpdate = forced == "1" || forced.Equals("true", StringComparison.OrdinalIgnoreCase);
            await host.WaitForShutdownAsync();
            return 0;
        }
    }
}
