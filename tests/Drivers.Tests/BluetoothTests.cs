/*
 * Exercises the Bluetooth drivers from HAL against a paired.json file under Device.Root, which
 * lists printers by name and address and can give a link state. The radio's SearchPairedPrinters
 * reads that list, and a printer driver is given one entry as Device. Print then writes the bytes
 * to a .prn file named after the address, with colons replaced by dashes.
 */
using System.IO;
using System.Linq;
using daldelor.HAL;
using Xunit;

namespace Drivers.Tests
{
    public class BluetoothTests
    {
        [Fact]
        public void PrinterChosenFromPairedListGetsTheDocument()
        {
            string folder = Path.Combine(Device.Root, "bluetooth");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "paired.json"),
                "[{\"name\":\"Kitchen\",\"address\":\"00:11:22:33:44:55\"},{\"name\":\"Counter\",\"address\":\"66:77:88:99:AA:BB\"}]");
            var radio = HAL.GetBest<IBluetoothRadio>();
            Assert.True(radio.SearchPairedPrinters());
            // The paired list keeps the order of paired.json.
            Assert.Equal(new[] { "Kitchen", "Counter" }, radio.PairedPrinters.Select(p => p.Name));

            var printer = HAL.GetBest<IBluetoothPrinter>();
            printer.Device = radio.PairedPrinters[1];
            Assert.True(printer.Init());
            printer.Print(new byte[] { 0x1B, 0x40, 0x41 });
            printer.Deinit();

            Assert.Equal(new byte[] { 0x1B, 0x40, 0x41 }, File.ReadAllBytes(Path.Combine(folder, "66-77-88-99-AA-BB.prn")));
            // Only the chosen printer gets a file.
            Assert.False(File.Exists(Path.Combine(folder, "00-11-22-33-44-55.prn")));
        }

        [Fact]
        public void PrinterThatIsOffFailsWithPortNotOpen()
        {
            // A link of "off" makes Print fail with exactly this message.
            var printer = Paired("[{\"name\":\"Off\",\"address\":\"00:00:00:00:00:01\",\"link\":\"off\"}]", 0);
            Assert.Equal("Port not open.", Assert.Throws<System.ApplicationException>(() => printer.Print(new byte[] { 0x41 })).Message);
        }

        [Fact]
        public void DroppedLinkIsClosedSoTheNextPrintWorks()
        {
            string json = "[{\"name\":\"Drops\",\"address\":\"00:00:00:00:00:02\",\"link\":\"drops\"},{\"name\":\"Bar\",\"address\":\"00:00:00:00:00:03\"}]";
            var printer = Paired(json, 0);
            // The "drops" link fails the first print. A fresh driver set to the other printer must
            // still print afterwards.
            Assert.ThrowsAny<System.Exception>(() => printer.Print(new byte[] { 0x41 }));

            printer = Paired(json, 1);
            printer.Print(new byte[] { 0x42 });
            Assert.Equal(new byte[] { 0x42 }, File.ReadAllBytes(Path.Combine(Device.Root, "bluetooth", "00-00-00-00-00-03.prn")));
        }

        /// <summary>
        /// The printer driver set to the paired printer of that index in paired.json.
        /// </summary>
        private static IBluetoothPrinter Paired(string json, int index)
        {
            // Rewrites paired.json and searches again on every call, so the index refers to the
            // json passed in.
            Directory.CreateDirectory(Path.Combine(Device.Root, "bluetooth"));
            File.WriteAllText(Path.Combine(Device.Root, "bluetooth", "paired.json"), json);
            var radio = HAL.GetBest<IBluetoothRadio>();
            Assert.True(radio.SearchPairedPrinters());
            var printer = HAL.GetBest<IBluetoothPrinter>();
            printer.Device = radio.PairedPrinters[index];
            return printer;
        }
    }
}
