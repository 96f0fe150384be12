/*
 * Drives a debit from keypad to receipt and checks the screen, the card file, the server's records
 * and both print paths. Each test owns a ServerProcess and a logged-in StartedPhone, and both are
 * disposed at the end. Charged puts 25.50 on a fresh card, and Debit250 builds on it to debit
 * 2.50. Printed polls a folder because printing finishes after the button press has already
 * returned.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace App.Tests
{
    public class DebitTests
    {
        /// <summary>
        /// 25.50 minus 2.50 leaves 23.00. The column padding is part of the text, and both the
        /// screen and the stored receipt must contain it exactly.
        /// </summary>
        private const string Receipt = "Guthaben alt               25.50\r\nBetrag                     -2.50\r\nGuthaben neu               23.00\r\n";

        [Fact]
        public void DebitWritesTheNewCreditToTheCardAndRecordsTheSale()
        {
            using var server = new ServerProcess();
            using var phone = StartedPhone.LoggedIn(server);

            string screen = Debit250(phone);

            Assert.StartsWith("== ReceiptPage", screen);
            Assert.Contains("Kartennummer             1000001\r\n" + Receipt, screen);
            // By now the server holds three transactions: the two webcharge bookings, then this
            // debit with old credit 25.50, amount -2.50 and new credit 23.00.
            Assert.Equal("2 25.50 -2.50 23.00", server.Transactions(3).Last());
            Assert.Equal(1, server.Results("sale", 1).Single().GetProperty("saleNr").GetInt32());
            var pos = server.Results("salePos", 1).Single();
            Assert.Equal(100, pos.GetProperty("artikelID").GetInt32());
            Assert.Equal(2.50m, pos.GetProperty("price").GetDecimal());
            Assert.Contains(Receipt, server.Results("saleReceipt", 1).Single().GetProperty("printoutPreview").GetString());

            phone.Do("press Schließen");
            // Reading the card again must show 23.00, so the new credit reached card.json and not
            // only the server.
            screen = phone.ReadCard("card.json", "label: 23.00");
            Assert.Contains("label: 1000001\n  label: Guthaben\n  label: 23.00\n", screen);
        }

        [Fact]
        public void AmountAboveTheCreditIsRefused()
        {
            using var server = new ServerProcess();
            using var phone = StartedPhone.LoggedIn(server);
            Charged(phone);

            // The keys 2, 5, 5, 1 type 25.51, which is one cent above the 25.50 on the card.
            foreach (string digit in new[] { "2", "5", "5", "1" })
                phone.Do("press " + digit);
            string screen = phone.Do("press OK");

            Assert.StartsWith("== DebitPage", screen);
            Assert.Contains("label: 25.51\n", screen);
            Assert.Contains("label: Guthaben reicht nicht (verfügbar: 25.50)\n", screen);
        }

        [Fact]
        public void ReceiptPrintsThroughThePrintServiceAndAPairedBluetoothPrinter()
        {
            using var server = new ServerProcess();
            using var phone = StartedPhone.LoggedIn(server);
            Directory.CreateDirectory(Path.Combine(phone.Phone.Root, "bluetooth"));
            File.WriteAllText(Path.Combine(phone.Phone.Root, "bluetooth/paired.json"), "[{\"name\":\"Counter\",\"address\":\"66:77:88:99:AA:BB\"}]");
            Debit250(phone);
            // Waits at most 200 times 100 ms, 20 s in all, until no busy marker shows, so Drucken
            // is not pressed while the page is still working.
            for (int i = 0; i < 200 && phone.Do("show").Contains(" busy\n"); i++)
                Thread.Sleep(100);

            phone.Do("press Drucken");
            Assert.Contains("label: Gedruckt\n", phone.Do("wait label: Gedruckt"));
            // Tj is the PDF operator that shows a text string, so the receipt line must sit in the
            // PDF as a literal string.
            Assert.Contains("(Guthaben neu               23.00) Tj", Printed(Path.Combine(phone.Phone.Root, "print"), "*.pdf", ") Tj"));

            phone.Do("press Druckeinstellungen");
            phone.Do("check Bluetooth");
            phone.Do("pick Drucker Counter");
            phone.Do("press Drucken");
            Assert.Contains("label: Gedruckt\n", phone.Do("wait label: Gedruckt"));
            // The Bluetooth output file is named after the printer's address, with colons replaced
            // by dashes.
            string sent = Printed(Path.Combine(phone.Phone.Root, "bluetooth"), "66-77-88-99-AA-BB.prn", "\x1D\x56\x01");
            Assert.Contains("Guthaben neu               23.00", sent);
            Assert.EndsWith("\x1D\x56\x01", sent);
        }

        [Fact]
        public void ThePrintServicePrintsTheLastLineOfATextWithoutAClosingLinefeed()
        {
            using var phone = new StartedPhone();
            phone.Do("grant");

            // The last line has no closing linefeed, yet it must still reach the PDF.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Xamarin.Forms.DependencyService.Resolve<pelsalin.IPrintService>().Print("Summe 2.50\nDanke"));

            Assert.Contains("(Danke) Tj", Printed(Path.Combine(phone.Phone.Root, "print"), "*.pdf", "(Danke) Tj"));
        }

        /// <summary>
        /// The text (Latin-1) of the file matching pattern in folder once it holds end (bounded wait).
        /// </summary>
        private static string Printed(string folder, string pattern, string end)
        {
            // Polls every 100 ms, at most 200 times. A missing folder or file reads as empty, and
            // SingleOrDefault throws when more than one file matches. If end never appears, the
            // last text is still returned, so the caller's assertion shows what was printed.
            // Latin-1 keeps each byte as one character.
            string text = string.Empty;
            for (int i = 0; i < 200 && !text.Contains(end); i++)
            {
                Thread.Sleep(100);
                string file = Directory.Exists(folder) ? Directory.GetFiles(folder, pattern).SingleOrDefault() : null;
                text = file == null ? string.Empty : Encoding.Latin1.GetString(File.ReadAllBytes(file));
            }
            return text;
        }

        /// <summary>
        /// Initialises a blank card (UID 04A1B2C3D4E580) and reads it again: its webcharges book
        /// 25.50 onto it (DebitPage).
        /// </summary>
        private static void Charged(StartedPhone phone)
        {
            // The UID is passed only on the first read, which initialises the blank card. The
            // second read books the card's webcharges.
            phone.ReadCard("card.json", "label: 0.00", "04A1B2C3D4E580");
            phone.ReadCard("card.json", "label: 25.50");
        }

        /// <summary>
        /// Debits 2.50 from the charged card; gives ReceiptPage.
        /// </summary>
        private static string Debit250(StartedPhone phone)
        {
            Charged(phone);
            phone.Do("press 2");
            phone.Do("press 5");
            Assert.Contains("label: 2.50\n", phone.Do("press 0"));
            Assert.Contains("label: Abzubuchen: 2.50\n", phone.Do("press OK"));
            phone.Do("tap card.json");
            return phone.Do("wait == ReceiptPage");
        }
    }
}
