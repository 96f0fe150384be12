// Stand-in only (no Android counterpart): a MIFARE Classic 1K card (16 sectors of 4 blocks) with key A authentication.
using System.Collections.Generic;
using System.Linq;

namespace Android.StandIn
{
    /// <summary>
    /// A sector: keyA, access (the 4 access bytes of the trailer), keyB and its 3 data blocks
    /// (sector 0's block 0 is the manufacturer block). Key A opens the sector for reading and
    /// writing, as in the transport configuration; the access bits are kept but not evaluated.
    /// </summary>
    internal sealed class ClassicSector
    {
        public byte[] KeyA { get; set; }
        public byte[] Access { get; set; }
        public byte[] KeyB { get; set; }
        public List<byte[]> Blocks { get; set; }
    }

    /// <summary>
    /// Frames: 60 block uid key (authenticate with key A), 30 block (read), A0 block data (write);
    /// ACK 0A, NAK 04.
    /// </summary>
    internal sealed class MifareClassicCard : Card
    {
        private const int Sectors = 16;
        private static readonly byte[] Nak = { 0x04 };
        private static readonly byte[] Ack = { 0x0A };

        private int _authSector = -1;

        public MifareClassicCard(string path, CardFile memory) : base(path, memory)
        {
            Memory.Sectors ??= new List<ClassicSector>();
            while (Memory.Sectors.Count < Sectors)
            {
                var sector = new ClassicSector
                {
                    KeyA = Enumerable.Repeat((byte)0xFF, 6).ToArray(),
                    Access = new byte[] { 0xFF, 0x07, 0x80, 0x69 },
                    KeyB = Enumerable.Repeat((byte)0xFF, 6).ToArray(),
                    Blocks = new List<byte[]> { new byte[16], new byte[16], new byte[16] }
                };
                if (Memory.Sectors.Count == 0)
                    sector.Blocks[0] = memory.Uid.Concat(new[] { memory.Uid.Aggregate((a, b) => (byte)(a ^ b)), (byte)0x08, (byte)0x04, (byte)0x00 }).Concat(new byte[8]).ToArray();
                Memory.Sectors.Add(sector);
            }
        }

        public override string[] TechList
        {
            get { return new[] { "android.nfc.tech.NfcA", "android.nfc.tech.MifareClassic", "android.nfc.tech.NdefFormatable" }; }
        }

        public override void Activate()
        {
            _authSector = -1;
        }

        public override byte[] Transceive(byte[] frame)
        {
            int sectorNo = frame[1] / 4, blockNo = frame[1] % 4;
            if (frame[1] >= Sectors * 4)
                return Nak;
            ClassicSector sector = Memory.Sectors[sectorNo];
            switch (frame[0])
            {
                case 0x60:
                    _authSector = frame.Skip(6).SequenceEqual(sector.KeyA) ? sectorNo : -1;
                    return _authSector >= 0 ? Ack : Nak;
                case 0x30:
                    if (_authSector != sectorNo)
                        return Nak;
                    // key A never reads back
                    return blockNo == 3 ? new byte[6].Concat(sector.Access).Concat(sector.KeyB).ToArray() : sector.Blocks[blockNo];
                case 0xA0:
                    if (_authSector != sectorNo || frame.Length != 18 || frame[1] == 0)
                        return Nak;
                    byte[] data = frame.Skip(2).ToArray();
                    if (blockNo == 3)
                    {
                        sector.KeyA = data.Take(6).ToArray();
                        sector.Access = data.Skip(6).Take(4).ToArray();
                        sector.KeyB = data.Skip(10).ToArray();
                    }
                    else
                        sector.Blocks[blockNo] = data;
                    Save();
                    return Ack;
                default:
                    return Nak;
            }
        }
    }
}
