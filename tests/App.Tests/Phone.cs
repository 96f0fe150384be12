using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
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

        public void Dispose()
        {
            Phone.Command("quit");
            Directory.Delete(Phone.Root, true);
        }
    }

    /// <summary>
    /// The server stand-in (stubs/Server) as its own process on a free loopback port with a copy
    /// of its sample data (changed by editData when given); disposing stops it and removes the
    /// copy.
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

        public ServerProcess(Func<string, string> editData = null)
        {
            string data = File.ReadAllText(Path.Combine(Path.GetDirectoryName(_dll), "data.json"));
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
