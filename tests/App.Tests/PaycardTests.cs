/*
 * Covers the paycard life cycle: initialising a blank card, booking its webcharges on the next
 * read, a webcharge write that loses the card, and refused cards. Card state lives in JSON files
 * under the phone's root, which ReadCard and "tap" present to the reader. LiftBeforeWebcharge
 * stalls the server so the card can be lifted in the middle of a read. Offered asks the server's
 * shop API directly which webcharges are still open for a UID.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Xunit;

namespace App.Tests
{
    public class PaycardTests
    {
        [Fact]
        public void BlankCardIsInitialisedThenItsWebchargesAreBookedOnTheNextRead()
        {
            using var server = new ServerProcess();
            using var phone = StartedPhone.LoggedIn(server);

            // Passing a UID makes this the initialising read. The card gets number 1000001 and
            // edition STD1, its credit starts at 0.00, and its limits are 0.00 and 150.00.
            string screen = phone.ReadCard("card.json", "label: 0.00", "04A1B2C3D4E580");

            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 0.00\n", screen);
            screen = phone.Do("press Karteninfo");
            Assert.StartsWith("== PaycardInfoPage", screen);
            Assert.Contains("label: Kartennummer\n  label: 1000001\n  label: Karten-UID\n  label: 04A1B2C3D4E580\n  label: Kartenedition\n  label: STD1\n  label: Standard\n  label: Guthaben\n  label: 0.00\n  label: Grenzen\n  label: 0.00\n  label: 150.00\n", screen);
            phone.Do("press Schließen");

            // The second read books the open webcharges 501 and 502, 20.00 plus 5.50, which gives
            // 25.50.
            screen = phone.ReadCard("card.json", "label: 25.50");
            Assert.StartsWith("== DebitPage", screen);
            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 25.50\n", screen);

            // Unload sends the queued results; the server then counts the webcharges as booked.
            phone.Do("press Beenden");
            // Waiting until the app has closed means the upload has finished before the server's
            // records are read.
            Assert.EndsWith("app closed\n", phone.Do("wait app closed"));
            var activated = server.Results("cardActivated", 1).Single();
            Assert.Equal("04A1B2C3D4E580", activated.GetProperty("cardUid").GetString());
            Assert.Equal(1000001, activated.GetProperty("number").GetInt32());
            Assert.Equal("STD1", activated.GetProperty("edition").GetString());
            Assert.Equal(new[] { 501, 502 }, server.Results("webChargeState", 2).Select(w => w.GetProperty("idWebaufladung").GetInt32()));
            // Each transaction reads old credit, amount, new credit: 0.00 + 20.00 = 20.00, then
            // 20.00 + 5.50 = 25.50.
            Assert.Equal(new[] { "1 0.00 20.00 20.00", "1 20.00 5.50 25.50" }, server.Transactions(2));
            // With both webcharges marked as booked, the server no longer offers any for the card.
            Assert.Equal("[]", Offered(server, "04A1B2C3D4E580"));
        }

        [Fact]
        public void WebchargeWriteThatLostTheCardIsLeftPendingByCancelAndBookedByRepeat()
        {
            using var server = new ServerProcess();
            using var phone = StartedPhone.LoggedIn(server);
            phone.ReadCard("card.json", "label: 0.00", "04A1B2C3D4E580");

            string screen = LiftBeforeWebcharge(server, phone);
            Assert.StartsWith("== WebchargePage", screen);
            Assert.Contains("label: Aufzubuchen: 25.50\n", screen);
            // Cancel leaves the card at 0.00 and webcharge 501 still on offer, so nothing was
            // booked.
            screen = phone.Do("press Abbrechen");
            Assert.StartsWith("== DebitPage", screen);
            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 0.00\n", screen);
            Assert.Contains("\"id\":501", Offered(server, "04A1B2C3D4E580"));

            LiftBeforeWebcharge(server, phone);
            // The card is back on the reader before Wiederholen, so the repeated write succeeds.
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
            // The first server and phone are disposed at the end of this block; only the card's
            // bytes carry over.
            using (var other = new ServerProcess())
            using (var phone = StartedPhone.LoggedIn(other))
            {
                phone.ReadCard("card.json", "label: 0.00", "04A1B2C3D4E5F0");
                unknown = File.ReadAllBytes(Path.Combine(phone.Phone.Root, "card.json"));
            }
            using var server = new ServerProcess();
            using (var phone = StartedPhone.LoggedIn(server))
            {
                File.WriteAllBytes(Path.Combine(phone.Phone.Root, "unknown.json"), unknown);
                // The blacklisted card is initialised first, and its second read is refused as
                // blocked.
                phone.ReadCard("blacklisted.json", "label: 0.00", "04A1B2C3D4E582");

                string screen = phone.ReadCard("blacklisted.json", "label: Karte gesperrt");
                Assert.StartsWith("== ReadPaycardPage", screen);
                Assert.Contains("label: Karte gesperrt\n", screen);
                phone.Do("tap unknown.json");
                screen = phone.Do("wait label: Karte unbekannt");
                Assert.StartsWith("== ReadPaycardPage", screen);
                Assert.Contains("label: Karte unbekannt\n", screen);
            }
        }

        /// <summary>
        /// Reads card.json with the server held until the card has been read and lifted, so the
        /// webcharge write finds no card; gives WebchargePage with the failure.
        /// </summary>
        private static string LiftBeforeWebcharge(ServerProcess server, StartedPhone phone)
        {
            // The paused server holds the read at "Karte wird gelesen..." long enough to lift the
            // card. The finally block resumes the server even when a step fails, so it is never
            // left held.
            server.Pause();
            try
            {
                phone.Do("press Karte lesen");
                phone.Do("tap card.json");
                phone.Do("wait label: Karte wird gelesen...");
                phone.Do("lift");
            }
            finally
            {
                server.Resume();
            }
            // After the resume the app moves to WebchargePage, and the write there fails because
            // no card is present.
            phone.Do("wait == WebchargePage");
            return phone.Do("wait label: Schreiben fehlgeschlagen");
        }

        /// <summary>
        /// The webcharges the server offers for the card (JSON array).
        /// </summary>
        private static string Offered(ServerProcess server, string uid)
        {
            // Gets a bearer token by posting the QR settings text to the token endpoint, then
            // posts the card UID to the webcharges endpoint. .Result blocks until each answer
            // arrives.
            using var client = new HttpClient { BaseAddress = new System.Uri(server.Uri) };
            string token = client.PostAsync("api/shop/token", new StringContent(ServerProcess.Qr, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            string answer = client.PostAsync("api/shop/paycard/webcharges", new StringContent("{\"paycard\":{\"cardUid\":\"" + uid + "\"}}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            return JsonDocument.Parse(answer).RootElement.GetProperty("webcharges").GetRawText();
        }
    }
}
