// Stands in for the project's REST server: shop tokens, device config, paycard webcharges, result data and app packages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Soldevo.RestServer.Contract;
using Soldevo.RestServer.Contract.Shop;

namespace pelsalin.Server
{
    /// <summary>
    /// Usage: pelsalin.Server [--port] PORT [[--data] DATAFILE]. A number is the port (default 5080),
    /// any other argument the data file (default data.json beside the program). Uploaded results
    /// are kept in results.json beside the data file.
    /// </summary>
    public static class Program
    {
        private static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            WriteIndented = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Converters = { new JsonStringEnumConverter() }
        };

        private static Dictionary<string, string> Tokens;
        private static string TokensFile;
        private static readonly object Sync = new object();
        private static ServerData Data;
        private static string DataDir;
        private static string ResultsFile;
        private static List<StoredResult> Stored;

        public static void Main(string[] args)
        {
            int port = 5080;
            string dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
            foreach (string arg in args)
            {
                if (arg == "--port" || arg == "--data")
                    continue;
                if (int.TryParse(arg, out int number))
                    port = number;
                else
                    dataFile = Path.GetFullPath(arg);
            }

            Data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(dataFile), FileJson);
            DataDir = Path.GetDirectoryName(Path.GetFullPath(dataFile));
            ResultsFile = Path.Combine(DataDir, "results.json");
            Stored = File.Exists(ResultsFile)
                ? JsonSerializer.Deserialize<List<StoredResult>>(File.ReadAllText(ResultsFile), FileJson)
                : new List<StoredResult>();
            TokensFile = Path.Combine(DataDir, "tokens.json");
            Tokens = File.Exists(TokensFile)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(TokensFile), FileJson)
                : new Dictionary<string, string>();

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = builder.Build();

            app.MapGet("/api/ping", () => Results.Text("ok"));
            app.MapPost("/api/shop/token", (CreateShopTokenDto dto) => CreateToken(dto));
            app.MapGet("/api/shop/config", (HttpRequest request) =>
            {
                DeviceEntry device = DeviceOf(request);
                return device == null ? Refused() : Results.Json(device.Config);
            });
            app.MapPost("/api/shop/paycard/webcharges", (HttpRequest request, RequestPaycardWebchargesDto dto) =>
                DeviceOf(request) == null ? Refused() : Results.Json(Webcharges(dto?.Paycard?.CardUid)));
            app.MapPost("/api/shop/results", (HttpRequest request, List<ProfiShopResultDataDto> items) =>
            {
                DeviceEntry device = DeviceOf(request);
                return device == null ? Refused() : Results.Json(Store(device.Config.Device.Id, items));
            });
            app.MapGet("/api/shop/results", () =>
            {
                lock (Sync)
                    return Results.Json(Stored.ToList());
            });
            app.MapGet("/api/shop/package", (HttpRequest request) =>
            {
                if (DeviceOf(request) == null)
                    return Refused();
                PackageEntry package = NewestPackage();
                return package == null
                    ? Results.NoContent()
                    : Results.Json(new { package.Name, package.VersionCode, package.VersionName, Size = new FileInfo(PackagePath(package)).Length });
            });
            app.MapGet("/api/shop/package/file", (HttpRequest request) =>
            {
                if (DeviceOf(request) == null)
                    return Refused();
                PackageEntry package = NewestPackage();
                return package == null
                    ? Results.NotFound()
                    : Results.File(PackagePath(package), "application/vnd.android.package-archive", package.Name);
            });

            app.Run();
        }

        private static IResult CreateToken(CreateShopTokenDto dto)
        {
            DeviceEntry device = Data.Devices.FirstOrDefault(d => d.Config.Device.Id == dto?.DeviceId && d.Config.AccountingPartner.Id == dto?.AccountingPartnerId);
            if (device == null)
                return Results.Text("Unknown device or accounting partner.", statusCode: 401);
            if (device.ApiKey != dto.ApiKey || device.ApiSecret != dto.ApiSecret)
                return Results.Text("Wrong API key or secret.", statusCode: 401);

            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            lock (Sync)
            {
                Tokens[token] = device.Config.Device.Id;
                File.WriteAllText(TokensFile, JsonSerializer.Serialize(Tokens, FileJson));
            }
            return Results.Text(token);
        }

        private static IResult Refused()
        {
            return Results.Text("Invalid or missing token.", statusCode: 401);
        }

        /// <summary>
        /// The device whose token the request carries as "Authorization: Bearer TOKEN", or null.
        /// </summary>
        private static DeviceEntry DeviceOf(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return null;
            string deviceId;
            lock (Sync)
                if (!Tokens.TryGetValue(header.Substring(7).Trim(), out deviceId))
                    return null;
            return Data.Devices.First(d => d.Config.Device.Id == deviceId);
        }

        /// <summary>
        /// A card not in the data is Valid without webcharges when a stored CardActivated reports
        /// it, else CardUnknown; a Valid card gets its webcharges that no stored WebChargeState has
        /// booked yet, any other state none.
        /// </summary>
        private static PaycardWebchargesDto Webcharges(string cardUid)
        {
            CardEntry card = Data.Cards.FirstOrDefault(c => string.Equals(c.CardUid, cardUid, StringComparison.OrdinalIgnoreCase));
            lock (Sync)
                if (card == null && Stored.Any(r => string.Equals(r.Data.CardActivated?.CardUid, cardUid, StringComparison.OrdinalIgnoreCase)))
                    card = new CardEntry { CardUid = cardUid };
            var answer = new PaycardWebchargesDto { ValidationState = card?.State ?? PaycardValidationStates.CardUnknown, Webcharges = new List<WebchargeDto>() };
            if (answer.ValidationState == PaycardValidationStates.Valid)
                lock (Sync)
                    answer.Webcharges = card.Webcharges.Where(w => !Stored.Any(r => r.Data.WebChargeState?.idWebaufladung == w.ID)).ToList();
            return answer;
        }

        /// <summary>
        /// Keeps every item that carries a record (one already kept from this device with the same
        /// EditedAt is not kept twice) and answers the EditedAt values of the items taken.
        /// </summary>
        private static List<long> Store(string deviceId, List<ProfiShopResultDataDto> items)
        {
            var taken = new List<long>();
            lock (Sync)
            {
                foreach (ProfiShopResultDataDto item in items ?? new List<ProfiShopResultDataDto>())
                {
                    if (item.SessionStart == null && item.Kassenbericht == null && item.KartenTransaktion == null && item.Sale == null
                        && item.SalePos == null && item.SaleReceipt == null && item.CardActivated == null && item.CardAction == null
                        && item.WebChargeState == null && item.SessionFinish == null && item.ItxDevice == null)
                        continue;
                    if (!Stored.Any(r => r.DeviceId == deviceId && r.Data.EditedAt == item.EditedAt))
                        Stored.Add(new StoredResult { DeviceId = deviceId, Received = DateTime.Now, Data = item });
                    taken.Add(item.EditedAt);
                }
                File.WriteAllText(ResultsFile, JsonSerializer.Serialize(Stored, FileJson));
            }
            return taken;
        }

        /// <summary>
        /// The offered package with the highest VersionCode whose file exists, or null.
        /// </summary>
        private static PackageEntry NewestPackage()
        {
            return Data.Packages.Where(p => File.Exists(PackagePath(p))).OrderByDescending(p => p.VersionCode).FirstOrDefault();
        }

        private static string PackagePath(PackageEntry package)
        {
            return Path.Combine(DataDir, package.File);
        }
    }

    public class ServerData
    {
        public List<DeviceEntry> Devices { get; set; } = new List<DeviceEntry>();
        public List<CardEntry> Cards { get; set; } = new List<CardEntry>();
        public List<PackageEntry> Packages { get; set; } = new List<PackageEntry>();
    }

    /// <summary>
    /// A device is known by Config.Device.Id and Config.AccountingPartner.Id.
    /// </summary>
    public class DeviceEntry
    {
        public string ApiKey { get; set; }
        public string ApiSecret { get; set; }
        public ProfiShopConfigDto Config { get; set; }
    }

    public class CardEntry
    {
        public string CardUid { get; set; }
        public PaycardValidationStates State { get; set; } = PaycardValidationStates.Valid;
        public List<WebchargeDto> Webcharges { get; set; } = new List<WebchargeDto>();
    }

    public class PackageEntry
    {
        public string Name { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
        public string File { get; set; }
    }

    public class StoredResult
    {
        public string DeviceId { get; set; }
        public DateTime Received { get; set; }
        public ProfiShopResultDataDto Data { get; set; }
    }
}
