using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// The app on a fresh simulated phone (a temp folder), started through its launcher activity;
    /// disposing ends the app's process and removes the folder.
    /// </summary>
    public sealed class StartedPhone : IDisposable
    {
        public StartedPhone()
        {
            Phone = new pelsalin.Device.Phone(Directory.CreateTempSubdirectory("phone").FullName);
            Screen = Phone.Start();
        }

        public pelsalin.Device.Phone Phone { get; }

        /// <summary>
        /// The screen after the start.
        /// </summary>
        public string Screen { get; }

        public string Do(string command)
        {
            return Phone.Command(command);
        }

        /// <summary>
        /// On InitialSettingsPage: scans the QR code qr and types the server address; gives the
        /// screen.
        /// </summary>
        public string FillSettings(string serverUri, string qr)
        {
            Do("press QR-Code scannen");
            Do("scan " + qr);
            return Do("type Server " + serverUri);
        }

        /// <summary>
        /// From the start: grants the permissions, fills and saves the settings of the sample
        /// device for the server at serverUri; gives the screen on ConfigPage.
        /// </summary>
        public string SaveSettings(string serverUri)
        {
            Do("grant");
            FillSettings(serverUri, ServerProcess.Qr);
            Do("press Speichern");
            return Do("wait == ConfigPage");
        }

        /// <summary>
        /// SaveSettings, then downloads the config; gives the screen on LoginPage.
        /// </summary>
        public string DownloadConfig(string serverUri)
        {
            SaveSettings(serverUri);
            Do("press Konfiguration laden");
            return Do("wait == LoginPage");
        }

        /// <summary>
        /// On LoginPage: Anna with her password at the point of sale Bar; gives the screen once
        /// DebitPage shows.
        /// </summary>
        public string LogIn()
        {
            Do("type Benutzer Anna");
            Do("type Passwort 1234");
            Do("pick Verkaufsstelle Bar (7)");
            Do("press Anmelden");
            return Do("wait == DebitPage");
        }

        /// <summary>
        /// A phone on server with the downloaded config and Anna logged in at Bar (7): DebitPage.
        /// </summary>
        public static StartedPhone LoggedIn(ServerProcess server)
        {
            var phone = new StartedPhone();
            phone.DownloadConfig(server.Uri);
            Assert.StartsWith("== DebitPage", phone.LogIn());
            return phone;
        }

        /// <summary>
        /// Reads the card of file from DebitPage (first written as a blank DESFire card with
        /// blankUid when given); waits for shown.
        /// </summary>
        public string ReadCard(string file, string shown, string blankUid = null)
        {
            if (blankUid != null)
                File.WriteAllText(Path.Combine(Phone.Root, file), "{\"type\":\"desfire\",\"uid\":\"" + blankUid + "\"}");
            Do("press Karte lesen");
            Do("tap " + file);
            return Do("wait " + shown);
        }

        public void Dispose()
        {
            Phone.Command("quit");
            Directory.Delete(Phone.Root, true);
        }
    }

    /// <summary>
    /// The server stand-in (stubs/Server) as its own process on a free loopback port with a copy
    /// of its sample data (changed by editData when given); disposing stops it and removes the
    /// copy. The copy moves the sample device's shutdown time (23:30) to shutdownIn from now,
    /// 12 h unless given, so that no test runs into it.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        /// <summary>
        /// The QR code of the sample data's device PS-0001.
        /// </summary>
        public const string Qr = "{\"deviceId\":\"PS-0001\",\"accountingPartnerId\":1001,\"apiKey\":\"k3Yd8Qm2Lp7Rt5Vx\",\"apiSecret\":\"s9Hf4Jw6Nc1Zb8Gq\"}";

        private readonly string _dll = typeof(ServerProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ServerDll").Value;
        private readonly string _folder = Directory.CreateTempSubdirectory("server").FullName;
        private Process _process;

        public ServerProcess(Func<string, string> editData = null, TimeSpan? shutdownIn = null)
        {
            string data = File.ReadAllText(Path.Combine(Path.GetDirectoryName(_dll), "data.json"))
                .Replace("2000-01-01T23:30:00", DateTime.Now.Add(shutdownIn ?? TimeSpan.FromHours(12)).ToString("2000-01-01THH:mm:ss"));
            File.WriteAllText(Path.Combine(_folder, "data.json"), editData == null ? data : editData(data));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        public int Port { get; }

        /// <summary>
        /// The server's address as the app takes it (InitialSettings' ServerUri).
        /// </summary>
        public string Uri => "http://127.0.0.1:" + Port + "/";

        /// <summary>
        /// Starts the server (again after Stop, with what it stored) and waits for its ping.
        /// </summary>
        public void Start()
        {
            _process?.Dispose();
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(_dll);
            start.ArgumentList.Add(Port.ToString());
            start.ArgumentList.Add(Path.Combine(_folder, "data.json"));
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) => { };
            _process.ErrorDataReceived += (sender, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
            for (int i = 0; ; i++)
            {
                try
                {
                    client.GetStringAsync(Uri + "api/ping").Wait();
                    return;
                }
                catch (AggregateException) when (i < 150 && !_process.HasExited)
                {
                    Thread.Sleep(200);
                }
                catch
                {
                    Stop();
                    throw;
                }
            }
        }

        /// <summary>
        /// Holds the server (SIGSTOP) until Resume.
        /// </summary>
        public void Pause()
        {
            Process.Start("kill", "-STOP " + _process.Id).WaitForExit();
        }

        public void Resume()
        {
            Process.Start("kill", "-CONT " + _process.Id).WaitForExit();
        }

        /// <summary>
        /// The data of the results the server holds, in arrival order; with member, the results'
        /// values of it, once there are count of them (bounded wait).
        /// </summary>
        public JsonElement[] Results(string member = null, int count = 0)
        {
            using var client = new HttpClient();
            for (int i = 1; ; i++)
            {
                var data = JsonDocument.Parse(client.GetStringAsync(Uri + "api/shop/results").Result).RootElement.EnumerateArray().Select(r => r.GetProperty("data"));
                JsonElement[] found = (member == null ? data : data.Select(d => d.GetProperty(member)).Where(v => v.ValueKind != JsonValueKind.Null)).ToArray();
                if (found.Length >= count || i == 100)
                    return found;
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The server's KartenTransaktion results, once there are count, as "type creditOld amount
        /// creditNew".
        /// </summary>
        public string[] Transactions(int count)
        {
            return Results("kartenTransaktion", count).Select(t => string.Join(" ", t.GetProperty("type").GetInt32(), t.GetProperty("creditOld").GetDecimal().ToString("0.00", CultureInfo.InvariantCulture),
                t.GetProperty("amount").GetDecimal().ToString("0.00", CultureInfo.InvariantCulture), t.GetProperty("creditNew").GetDecimal().ToString("0.00", CultureInfo.InvariantCulture))).ToArray();
        }

        /// <summary>
        /// The server holds, in increasing EditedAt, the SessionStart and the SessionFinish of each
        /// of so many sessions.
        /// </summary>
        public void AssertSessions(int sessions)
        {
            JsonElement[] data = Results();
            Assert.Equal(2 * sessions, data.Length);
            long[] editedAt = data.Select(d => d.GetProperty("editedAt").GetInt64()).ToArray();
            Assert.Equal(editedAt.Order(), editedAt);
            for (int i = 0; i < data.Length; i += 2)
                Assert.Equal(data[i].GetProperty("sessionStart").GetProperty("id").GetString(), data[i + 1].GetProperty("sessionFinish").GetProperty("id").GetString());
        }

        public void Stop()
        {
            if (!_process.HasExited)
                _process.Kill(true);
            _process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
            _process.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
