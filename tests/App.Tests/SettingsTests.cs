/*
 * Covers entering settings from the scanned QR text, getting a token, downloading the
 * configuration, and the errors along that path. Each test starts a phone without settings.
 * FillSettings fills the settings form from a server address and the QR text, and the resulting
 * screen is checked entry by entry.
 */
using Xunit;

namespace App.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ScannedSettingsGetATokenThenTheDownloadedConfigLeadsToLoginAlsoAfterARestart()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.Do("grant");

            string screen = phone.FillSettings(server.Uri, ServerProcess.Qr);

            Assert.Contains("entry 1 (Server-Adresse): " + server.Uri + "\n", screen);
            Assert.Contains("entry 2 (Geräte-ID): PS-0001\n", screen);
            Assert.Contains("entry 3 (Abrechnungspartner): 1001\n", screen);
            // The key and the secret are shown masked and cannot be edited.
            Assert.Contains("entry 4 (API-Key): **************** (disabled)\n", screen);
            Assert.Contains("entry 5 (API-Secret): **************** (disabled)\n", screen);
            phone.Do("press Speichern");
            Assert.StartsWith("== ConfigPage", phone.Do("wait == ConfigPage"));

            phone.Do("press Konfiguration laden");
            screen = phone.Do("wait == LoginPage");

            // Only Sommerfest is valid now: its picker is hidden, its points of sale offered.
            Assert.StartsWith("== LoginPage", screen);
            // The picker lists Bar (7) and Grill (8), with nothing selected yet.
            Assert.Contains("picker 1 (Verkaufsstelle wählen):  [Bar (7) | Grill (8)]\n", screen);
            Assert.DoesNotContain("Winterfest", screen);

            phone.Do("quit");
            // A restart must go straight to LoginPage, so the settings and the config survived the
            // quit.
            phone.Phone.Start();
            Assert.StartsWith("== LoginPage", phone.Do("wait == LoginPage"));
        }

        [Fact]
        public void WrongSettingsAndARefusedKeyAreMessagesOnInitialSettings()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.Do("grant");
            // The address has no scheme, and one character of the secret is changed in the QR text
            // so that the server refuses it.
            phone.FillSettings("127.0.0.1:" + server.Port, ServerProcess.Qr.Replace("s9Hf4Jw6Nc1Zb8Gq", "s9Go4Cw4Vk5Co5Li"));

            string screen = phone.Do("press Speichern");
            Assert.StartsWith("== InitialSettingsPage", screen);
            Assert.Contains("label: Eingabe ungültig: Server-Adresse\n", screen);

            phone.Do("type Server " + server.Uri);
            // A type command with no value empties the device ID field.
            phone.Do("type Geräte-ID");
            screen = phone.Do("press Speichern");
            Assert.StartsWith("== InitialSettingsPage", screen);
            Assert.Contains("label: Eingabe ungültig: Geräte-ID\n", screen);

            phone.Do("type Geräte-ID PS-0001");
            // With both fields valid the request reaches the server, which refuses the altered
            // secret.
            phone.Do("press Speichern");
            screen = phone.Do("wait label: Wrong API key or secret.");
            Assert.StartsWith("== InitialSettingsPage", screen);
            Assert.Contains("label: Wrong API key or secret.\n", screen);
        }

        [Fact]
        public void StoppedServerTurnsTheLampRedAndTheDownloadFails()
        {
            using var server = new ServerProcess();
            using var phone = new StartedPhone();
            phone.SaveSettings(server.Uri);
            // The lamp turns LightGreen while the server answers and Red once it stops.
            Assert.Contains("box: LightGreen\n", phone.Do("wait box: LightGreen"));

            server.Stop();

            Assert.Contains("box: Red\n", phone.Do("wait box: Red"));
            phone.Do("press Konfiguration laden");
            string screen = phone.Do("wait Download fehlgeschlagen");
            Assert.StartsWith("== ConfigPage", screen);
            Assert.Contains("label: Download fehlgeschlagen: ", screen);
        }
    }
}
