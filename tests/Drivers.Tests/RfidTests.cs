/*
 * Exercises the RFID driver against card files. Device.Tap puts a card described by JSON on the
 * reader under a file name, and Device.CardFile reads that file's JSON back to show what reached
 * the card. All tests share one static driver, Rfid, so each test taps its own file name and
 * starts from a fresh card. PrepareDesfire sets up the DESFire state that the first four tests
 * need.
 */
using System;
using System.Linq;
using daldelor.HAL;
using Xunit;

namespace Drivers.Tests
{
    public class RfidTests
    {
        private static readonly IRfid_3 Rfid = Device.Rfid;
        private static readonly byte[] Zero = new byte[16];
        /// <summary>
        /// The bytes are i * 17 for i from 1 to 16, so this key differs from Zero. The last value,
        /// 272, wraps to 16 as a byte.
        /// </summary>
        private static readonly byte[] Key3Des = Enumerable.Range(1, 16).Select(i => (byte)(i * 17)).ToArray();
        /// <summary>
        /// Bytes 0 to 47, each equal to its own index, so a misplaced byte is visible.
        /// </summary>
        private static readonly byte[] Data = Enumerable.Range(0, 48).Select(i => (byte)i).ToArray();

        /// <summary>
        /// A blank DESFire card gets an application with a 3DES key and a backup file.
        /// </summary>
        private static void PrepareDesfire(string card)
        {
            // Each step relies on the previous one's selection or authentication. Application 0 is
            // selected and authenticated to create 0x123456, which is then selected and
            // authenticated. Key 0 is replaced by Key3Des and authenticated again before file 1 is
            // created with Data's length of 48.
            Assert.Equal(ChipType.MifareDesfireEV1, Device.Tap(card, "{\"type\":\"desfire\",\"uid\":\"04A1B2C3D4E580\"}").Tagtype);
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.SelectApplication(0));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.Authenticate(0, Zero));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.CreateApplication(0x123456, 2));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.SelectApplication(0x123456));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.Authenticate(0, Zero));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.ChangeKey(0, Key3Des));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.Authenticate(0, Key3Des));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.CreateFile(1, Data.Length, 0, 0, 0, 0, true));
        }

        [Fact]
        public void DesfireBackupFileIsWrittenOnCommitAndReadBack()
        {
            PrepareDesfire("desfire.json");
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.WriteFile(1, Data));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.Commit());

            Assert.Equal(RfidResult.OperationSucceeded, Rfid.ReadFile(1, out byte[] read));
            Assert.Equal(Data, read);
            // The card file stores the key and the file data as hex under application 123456.
            var app = Device.CardFile("desfire.json").GetProperty("applications").EnumerateArray().Single(a => a.GetProperty("aid").GetString() == "123456");
            Assert.Equal(Convert.ToHexString(Key3Des), app.GetProperty("keys")[0].GetProperty("key").GetString());
            Assert.Equal(Convert.ToHexString(Data), app.GetProperty("files")[0].GetProperty("data").GetString());
        }

        [Fact]
        public void DesfireRollbackKeepsCommittedData()
        {
            PrepareDesfire("rollback.json");
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.WriteFile(1, Data));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.Rollback());

            Assert.Equal(RfidResult.OperationSucceeded, Rfid.ReadFile(1, out byte[] read));
            // After Rollback the file reads as 48 zero bytes, its content before the uncommitted
            // write.
            Assert.Equal(new byte[Data.Length], read);
        }

        [Fact]
        public void DesfireWrongKeyIsRefused()
        {
            PrepareDesfire("wrongkey.json");
            // Key 0 is now Key3Des, so Zero is refused, and the next read fails as well.
            Assert.Equal(RfidResult.OperationFailedIOError, Rfid.Authenticate(0, Zero));
            Assert.Equal(RfidResult.OperationFailedIOError, Rfid.ReadFile(1, out _));
        }

        [Fact]
        public void LiftedCardFailsTheNextOperation()
        {
            PrepareDesfire("lifted.json");
            Device.Nfc.LiftCard();
            // Once the card is lifted, the next operation fails with an I/O error.
            Assert.Equal(RfidResult.OperationFailedIOError, Rfid.GetFileIds(out _));
        }

        [Fact]
        public void NtagDataIsProtectedByPassword()
        {
            Assert.Equal(ChipType.MifareUltralight, Device.Tap("ntag.json", "{\"type\":\"ntag213\",\"uid\":\"04112233445566\"}").Tagtype);
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.WriteData(Rfid.FirstDataPage, Data));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.EnableAuthentication(0x12345678, 0xABCD));
            // Once authentication is enabled, reading without it fails.
            Assert.Equal(RfidResult.OperationFailedIOError, Rfid.ReadData(Rfid.FirstDataPage, Data.Length, out _));

            Assert.Equal(RfidResult.OperationFailedAuthenticate, Rfid.Authenticate(0x12345679, 0xABCD));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.Authenticate(0x12345678, 0xABCD));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.ReadData(Rfid.FirstDataPage, Data.Length, out byte[] read));
            Assert.Equal(Data, read);
            var pages = Device.CardFile("ntag.json").GetProperty("pages");
            // Page 4 holds Data's first bytes, 00 01 02 03. Page 43 holds the password 0x12345678
            // with its low byte first.
            Assert.Equal("00010203", pages[4].GetString());
            Assert.Equal("78563412", pages[43].GetString());
        }

        [Fact]
        public void NtagClearDataClearsTheWholeUserMemory()
        {
            Device.Tap("cleared.json", "{\"type\":\"ntag213\",\"uid\":\"04112233445567\"}");
            // Values start at 1 so that no written byte below position 256 is zero; as bytes they
            // wrap after 255.
            byte[] full = Enumerable.Range(1, Rfid.MemorySize).Select(i => (byte)i).ToArray();
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.WriteData(Rfid.FirstDataPage, full));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.ClearData());

            Assert.Equal(RfidResult.OperationSucceeded, Rfid.ReadData(Rfid.FirstDataPage, full.Length, out byte[] read));
            Assert.Equal(new byte[full.Length], read);
        }

        [Fact]
        public void MifareClassicBlockNeedsKeyA()
        {
            byte[] keyA = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            byte[] block = Data.Take(16).ToArray();
            Assert.Equal(ChipType.MifareClassic1k, Device.Tap("classic.json", "{\"type\":\"mifareclassic1k\",\"uid\":\"A1B2C3D4\"}").Tagtype);
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.WriteBlock(1, 0, keyA, null, block));
            Assert.Equal(RfidResult.OperationSucceeded, Rfid.ReadBlock(1, 0, keyA, null, out byte[] read));
            Assert.Equal(block, read);
            // A different key A is refused with an authentication error.
            Assert.Equal(RfidResult.OperationFailedAuthenticate, Rfid.ReadBlock(1, 0, new byte[6], null, out _));
            // Sector 1, block 0 in the card file holds the written 16 bytes as hex.
            Assert.Equal(Convert.ToHexString(block), Device.CardFile("classic.json").GetProperty("sectors")[1].GetProperty("blocks")[0].GetString());
        }
    }
}
