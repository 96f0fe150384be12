using System;
using System.IO;
using System.Text.Json;
using Android.App;
using Android.Nfc;
using daldelor;
using daldelor.HAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Drivers.Tests
{
    /// <summary>
    /// The drivers as the app finds them: HAL scans the test's folder for the driver files, the
    /// RFID driver gets the tags of NFC reader mode, the simulated device lives in a temp folder.
    /// </summary>
    internal sealed class Device : NfcAdapter.IReaderCallback
    {
        public static readonly string Root = Directory.CreateTempSubdirectory("device").FullName;
        public static readonly IRfid_3 Rfid;
        public static readonly NfcAdapter Nfc = NfcAdapter.GetDefaultAdapter(Application.Context);

        static Device()
        {
            Android.StandIn.Device.Root = Root;
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Root, true);
            HAL.DriverFilenamePatterns = new string[] { "Calletia.HAL.RFID.Android.dll", "Calletia.HAL.BluetoothPrinter.Android.dll" };
            HAL.DriverPath = AppContext.BaseDirectory;
            Rfid = HAL.GetBest<IRfid_3>();
            var prodcon = new ProducerConsumer<SynchronizedProducerConsumerItem>("rfid", null);
            Rfid.Init(null, prodcon);
            prodcon.Start();
            Nfc.EnableReaderMode(new Activity(), new Device(), NfcReaderFlags.NfcA, null);
        }

        public void OnTagDiscovered(Tag tag)
        {
            Rfid.OnNewTag(tag);
        }

        /// <summary>
        /// Writes the card file, taps it onto the reader and selects it.
        /// </summary>
        public static TagInfo Tap(string name, string cardJson)
        {
            File.WriteAllText(Path.Combine(Root, name), cardJson);
            Nfc.TapCard(name);
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.Select(out TagInfo tagInfo));
            Assert.True(tagInfo.IsValid());
            return tagInfo;
        }

        public static JsonElement CardFile(string name)
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(Root, name))).RootElement;
        }
    }
}
