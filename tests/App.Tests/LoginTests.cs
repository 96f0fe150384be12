using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace App.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginIsRefusedWithoutTheUsersPasswordAndOpensDebitWithItWhoseMenuLogsOut()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.DownloadConfig(server.Uri);

            phone.Do("type Passwort 1234");
            string screen = phone.Do("press Anmelden");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("label: Benutzer oder Passwort falsch\n", screen);

            phone.Do("type Benutzer Anna");
            screen = phone.Do("press Anmelden");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("label: Verkaufsstelle wählen\n", screen);

            phone.Do("type Passwort 123");
            phone.Do("pick Verkaufsstelle Bar (7)");
            screen = phone.Do("press Anmelden");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("label: Benutzer oder Passwort falsch\n", screen);

            phone.Do("type Passwort 1234");
            Assert.StartsWith("== DebitPage", phone.Do("press Anmelden"));

            screen = phone.Do("press Menü");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("entry 1 (Benutzer): \n", screen);
        }

        [Fact]
        public void ExitUploadsTheSessionsInEditedAtOrderRemovesThemAndCloses()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.DownloadConfig(server.Uri);
            Login(phone);
            phone.Do("press Menü");
            Login(phone);

            Assert.StartsWith("== UnloadPage", phone.Do("press Beenden"));

            Assert.True(SpinWait.SpinUntil(() => phone.Phone.Closed, TimeSpan.FromSeconds(10)));
            AssertSessions(Uploaded(server), 2);
            Assert.Equal(0, Queued(phone));
        }

        [Fact]
        public void ResultsAreKeptWhileTheServerIsDownAndTheNextStartUploadsThem()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.DownloadConfig(server.Uri);
            server.Stop();
            Login(phone);

            phone.Do("press Beenden");

            Assert.True(SpinWait.SpinUntil(() => phone.Phone.Closed, TimeSpan.FromSeconds(10)));
            Assert.Equal(2, Queued(phone));
            server.Start();
            phone.Phone.Start();
            Assert.True(SpinWait.SpinUntil(() => Queued(phone) == 0, TimeSpan.FromSeconds(10)));
            AssertSessions(Uploaded(server), 1);
        }

        [Fact]
        public void TheDevicesShutdownTimeClosesTheAppAfterFinishingTheSession()
        {
            // AutoShutdown looks every 10 s: due within the first 10 s after the login page starts it.
            using var server = new ServerProcess(data => data.Replace("2000-01-01T23:30:00", DateTime.Now.AddSeconds(10).ToString("2000-01-01THH:mm:ss")));
            using var phone = new StartedPhone();
            phone.DownloadConfig(server.Uri);
            Login(phone);

            Assert.True(SpinWait.SpinUntil(() => phone.Phone.Closed, TimeSpan.FromSeconds(25)));
            AssertSessions(Uploaded(server), 1);
        }

        /// <summary>
        /// On LoginPage: Anna with her password at the point of sale Bar; gives the screen.
        /// </summary>
        internal static string Login(StartedPhone phone)
        {
            phone.Do("type Benutzer Anna");
            phone.Do("type Passwort 1234");
            phone.Do("pick Verkaufsstelle Bar (7)");
            return phone.Do("press Anmelden");
        }

        /// <summary>
        /// The result data the server holds, in arrival order.
        /// </summary>
        internal static JsonElement[] Uploaded(ServerProcess server)
        {
            using var client = new HttpClient();
            string json = client.GetStringAsync(server.Uri + "api/shop/results").Result;
            return JsonDocument.Parse(json).RootElement.EnumerateArray().Select(r => r.GetProperty("data")).ToArray();
        }

        /// <summary>
        /// The results still queued in the app's database.
        /// </summary>
        private static int Queued(StartedPhone phone)
        {
            using var db = new pelsalin.DataContext(Path.Combine(phone.Phone.Root, "Android/data/pelsalin.android/files/data/app.db"));
            return db.Results.Count();
        }

        /// <summary>
        /// data is, in increasing EditedAt, the SessionStart and the SessionFinish of each of so
        /// many sessions.
        /// </summary>
        internal static void AssertSessions(JsonElement[] data, int sessions)
        {
            Assert.Equal(2 * sessions, data.Length);
            long[] editedAt = data.Select(d => d.GetProperty("editedAt").GetInt64()).ToArray();
            Assert.Equal(editedAt.Order(), editedAt);
            for (int i = 0; i < data.Length; i += 2)
                Assert.Equal(data[i].GetProperty("sessionStart").GetProperty("id").GetString(), data[i + 1].GetProperty("sessionFinish").GetProperty("id").GetString());
        }
    }
}
