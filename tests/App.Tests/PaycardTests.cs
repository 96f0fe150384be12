using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace App.Tests
{
    public class PaycardTests
    {
        [Fact]
        public void BlankCardIsInitialisedThenItsWebchargesAreBookedOnTheNextRead()
        {
            using var server = new ServerProcess();
            using var phone = Cards.LoggedIn(server);

            string screen = Cards.Read(phone, "card.json", Cards.Blank("04A1B2C3D4E580"), "label: 0.00");

            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 0.00\n", screen);
            screen = phone.Do("press Karteninfo");
            Assert.StartsWith("== PaycardInfoPage", screen);
            Assert.Contains("label: Kartennummer\n  label: 1000001\n  label: Karten-UID\n  label: 04A1B2C3D4E580\n  label: Kartenedition\n  label: STD1\n  label: Standard\n  label: Guthaben\n  label: 0.00\n  label: Grenzen\n  label: 0.00\n  label: 150.00\n", screen);
            phone.Do("press Schließen");

            screen = Cards.Read(phone, "card.json", null, "label: 25.50");
            Assert.StartsWith("== DebitPage", screen);
            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 25.50\n", screen);

            // Unload sends the queued results; the server then counts the webcharges as booked.
            phone.Do("press Beenden");
            Assert.EndsWith("app closed\n", phone.Do("wait app closed"));
            var activated = Cards.Results(server, "cardActivated", 1).Single();
            Assert.Equal("04A1B2C3D4E580", activated.GetProperty("cardUid").GetString());
            Assert.Equal(1000001, activated.GetProperty("number").GetInt32());
            Assert.Equal("STD1", activated.GetProperty("edition").GetString());
            Assert.Equal(new[] { 501, 502 }, Cards.Results(server, "webChargeState", 2).Select(w => w.GetProperty("idWebaufladung").GetInt32()));
            Assert.Equal(new[] { "1 0.00 20.00 20.00", "1 20.00 5.50 25.50" }, Cards.Results(server, "kartenTransaktion", 2).Select(Cards.Transaction));
            Assert.Equal("[]", Cards.Offered(server, "04A1B2C3D4E580"));
        }

        [Fact]
        public void WebchargeWriteThatLostTheCardIsLeftPendingByCancelAndBookedByRepeat()
        {
            using var server = new ServerProcess();
            using var phone = Cards.LoggedIn(server);
            Cards.Read(phone, "card.json", Cards.Blank("04A1B2C3D4E580"), "label: 0.00");

            string screen = Cards.LiftBeforeWebcharge(server, phone);
            Assert.StartsWith("== WebchargePage", screen);
            Assert.Contains("label: Aufzubuchen: 25.50\n", screen);
            screen = phone.Do("press Abbrechen");
            Assert.StartsWith("== DebitPage", screen);
            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 0.00\n", screen);
            Assert.Contains("\"id\":501", Cards.Offered(server, "04A1B2C3D4E580"));

            Cards.LiftBeforeWebcharge(server, phone);
            phone.Do("tap card.json");
            phone.Do("press Wiederholen");
            screen = phone.Do("wait label: 25.50");
            Assert.StartsWith("== DebitPage", screen);
            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 25.50\n", screen);
        }

        [Fact]
        public void BlacklistedAndUnknownCardsAreRefused()
        {
            // A paycard initialised against another server is unknown to this one.
            byte[] unknown;
            using (var other = new ServerProcess())
            using (var phone = Cards.LoggedIn(other))
            {
                Cards.Read(phone, "card.json", Cards.Blank("04A1B2C3D4E5F0"), "label: 0.00");
                unknown = File.ReadAllBytes(Path.Combine(phone.Phone.Root, "card.json"));
            }
            using var server = new ServerProcess();
            using (var phone = Cards.LoggedIn(server))
            {
                File.WriteAllBytes(Path.Combine(phone.Phone.Root, "unknown.json"), unknown);
                Cards.Read(phone, "blacklisted.json", Cards.Blank("04A1B2C3D4E582"), "label: 0.00");

                string screen = Cards.Read(phone, "blacklisted.json", null, "label: Karte gesperrt");
                Assert.StartsWith("== ReadPaycardPage", screen);
                Assert.Contains("label: Karte gesperrt\n", screen);
                phone.Do("tap unknown.json");
                screen = phone.Do("wait label: Karte unbekannt");
                Assert.StartsWith("== ReadPaycardPage", screen);
                Assert.Contains("label: Karte unbekannt\n", screen);
            }
        }
    }

    /// <summary>
    /// Steps of the paycard and debit tests: a logged-in phone, card files, the server's view.
    /// </summary>
    internal static class Cards
    {
        /// <summary>
        /// A phone on server with the downloaded config and Anna logged in at Bar (7): DebitPage.
        /// </summary>
        public static StartedPhone LoggedIn(ServerProcess server)
        {
            var phone = new StartedPhone();
            phone.Do("grant");
            phone.FillSettings(server.Uri, ServerProcess.Qr);
            phone.Do("press Speichern");
            phone.Do("wait == ConfigPage");
            phone.Do("press Konfiguration laden");
            phone.Do("wait == LoginPage");
            phone.Do("pick Verkaufsstelle Bar (7)");
            phone.Do("type Benutzer Anna");
            phone.Do("type Passwort 1234");
            phone.Do("press Anmelden");
            Assert.StartsWith("== DebitPage", phone.Do("wait == DebitPage"));
            return phone;
        }

        public static string Blank(string uid)
        {
            return "{\"type\":\"desfire\",\"uid\":\"" + uid + "\"}";
        }

        /// <summary>
        /// Reads the card of file (first written with content unless null) from DebitPage; waits
        /// for shown.
        /// </summary>
        public static string Read(StartedPhone phone, string file, string content, string shown)
        {
            if (content != null)
                File.WriteAllText(Path.Combine(phone.Phone.Root, file), content);
            phone.Do("press Karte lesen");
            phone.Do("tap " + file);
            return phone.Do("wait " + shown);
        }

        /// <summary>
        /// Reads card.json with the server held until the card has been read and lifted, so the
        /// webcharge write finds no card; gives WebchargePage with the failure.
        /// </summary>
        public static string LiftBeforeWebcharge(ServerProcess server, StartedPhone phone)
        {
            int pid = ((Process)typeof(ServerProcess).GetField("_process", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server)).Id;
            Process.Start("kill", "-STOP " + pid).WaitForExit();
            try
            {
                phone.Do("press Karte lesen");
                phone.Do("tap card.json");
                phone.Do("wait label: Karte wird gelesen...");
                phone.Do("lift");
            }
            finally
            {
                Process.Start("kill", "-CONT " + pid).WaitForExit();
            }
            phone.Do("wait == WebchargePage");
            return phone.Do("wait label: Schreiben fehlgeschlagen");
        }

        /// <summary>
        /// The server's received results with member, once it holds count of them (bounded wait).
        /// </summary>
        public static JsonElement[] Results(ServerProcess server, string member, int count)
        {
            using var client = new HttpClient();
            JsonElement[] found = null;
            for (int i = 0; i < 100 && (found == null || found.Length < count); i++)
            {
                if (found != null)
                    Thread.Sleep(100);
                found = JsonDocument.Parse(client.GetStringAsync(server.Uri + "api/shop/results").Result).RootElement.EnumerateArray()
                    .Select(r => r.GetProperty("data").GetProperty(member)).Where(v => v.ValueKind != JsonValueKind.Null).ToArray();
            }
            return found;
        }

        /// <summary>
        /// A KartenTransaktion as "type creditOld amount creditNew".
        /// </summary>
        public static string Transaction(JsonElement t)
        {
            return string.Join(" ", t.GetProperty("type").GetInt32(), t.GetProperty("creditOld").GetDecimal().ToString("0.00", CultureInfo.InvariantCulture),
                t.GetProperty("amount").GetDecimal().ToString("0.00", CultureInfo.InvariantCulture), t.GetProperty("creditNew").GetDecimal().ToString("0.00", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The webcharges the server offers for the card (JSON array).
        /// </summary>
        public static string Offered(ServerProcess server, string uid)
        {
            using var client = new HttpClient { BaseAddress = new System.Uri(server.Uri) };
            string token = client.PostAsync("api/shop/token", new StringContent(ServerProcess.Qr, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            string answer = client.PostAsync("api/shop/paycard/webcharges", new StringContent("{\"paycard\":{\"cardUid\":\"" + uid + "\"}}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            return JsonDocument.Parse(answer).RootElement.GetProperty("webcharges").GetRawText();
        }
    }
}
