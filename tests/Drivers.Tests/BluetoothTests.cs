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
            Assert.Equal(new[] { "Kitchen", "Counter" }, radio.PairedPrinters.Select(p => p.Name));

            var printer = HAL.GetBest<IBluetoothPrinter>();
            printer.Device = radio.PairedPrinters[1];
            Assert.True(printer.Init());
            printer.Print(new byte[] { 0x1B, 0x40, 0x41 });
            printer.Deinit();

            Assert.Equal(new byte[] { 0x1B, 0x40, 0x41 }, File.ReadAllBytes(Path.Combine(folder, "66-77-88-99-AA-BB.prn")));
            Assert.False(File.Exists(Path.Combine(folder, "00-11-22-33-44-55.prn")));
        }
    }
}
