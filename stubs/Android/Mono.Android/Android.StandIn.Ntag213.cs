// Stand-in only (no Android counterpart): an NTAG213 card (45 pages of 4 bytes) answering READ, WRITE, GET_VERSION and PWD_AUTH.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.StandIn
{
    /// <summary>
    /// Pages 4..39 are user memory; page 41 byte 3 is AUTH0 (first protected page), page 42 bit 7
    /// of byte 0 is PROT (reads protected too), page 43 the password, page 44 the PACK. Lock bits
    /// and the AUTHLIM counter are not simulated. A refused command answers the 4-bit NAK as one
    /// byte 00.
    /// </summary>
    internal sealed class Ntag213Card : Card
    {
        private const int PageCount = 45, Auth0Page = 41, AccessPage = 42, PwdPage = 43, PackPage = 44;
        private static readonly byte[] Nak = { 0x00 };
        private static readonly byte[] Ack = { 0x0A };

        private readonly List<byte[]> _pages;
        private bool _authenticated;

        public Ntag213Card(string path, CardFile memory) : base(path, memory)
        {
            // factory state: UID with its check bytes, capability container, no protection (AUTH0 FF)
            byte[] u = memory.Uid;
            _pages = new List<byte[]>
            {
                new byte[] { u[0], u[1], u[2], (byte)(0x88 ^ u[0] ^ u[1] ^ u[2]) },
                new byte[] { u[3], u[4], u[5], u[6] },
                new byte[] { (byte)(u[3] ^ u[4] ^ u[5] ^ u[6]), 0x48, 0x00, 0x00 },
                new byte[] { 0xE1, 0x10, 0x12, 0x00 }
            };
            while (_pages.Count < 40)
                _pages.Add(new byte[4]);
            _pages.Add(new byte[] { 0x00, 0x00, 0x00, 0xBD });
            _pages.Add(new byte[] { 0x04, 0x00, 0x00, 0xFF });
            _pages.Add(new byte[] { 0x00, 0x05, 0x00, 0x00 });
            _pages.Add(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
            _pages.Add(new byte[] { 0x00, 0x00, 0x00, 0x00 });
            for (int i = 0; i < Math.Min(memory.Pages?.Count ?? 0, PageCount); i++)
                _pages[i] = memory.Pages[i];
            Memory.Pages = _pages;
        }

        public override string[] TechList
        {
            get { return new[] { "android.nfc.tech.NfcA", "android.nfc.tech.MifareUltralight", "android.nfc.tech.Ndef" }; }
        }

        public override void Activate()
        {
            _authenticated = false;
        }

        public override byte[] Transceive(byte[] frame)
        {
            int auth0 = _pages[Auth0Page][3];
            switch (frame[0])
            {
                case 0x60:
                    return new byte[] { 0x00, 0x04, 0x04, 0x02, 0x01, 0x00, 0x0F, 0x03 };
                case 0x30:
                    {
                        // four pages; at the end of the readable memory the read rolls over to page 0
                        int end = (_pages[AccessPage][0] & 0x80) != 0 && !_authenticated ? Math.Min(auth0, PageCount) : PageCount;
                        if (frame.Length != 2 || frame[1] >= end)
                            return Nak;
                        return Enumerable.Range(frame[1], 4)
                            .SelectMany(p => p % end >= PwdPage ? new byte[4] : _pages[p % end]).ToArray();
                    }
                case 0xA2:
                    if (frame.Length != 6 || frame[1] < 2 || frame[1] >= PageCount || (frame[1] >= auth0 && !_authenticated))
                        return Nak;
                    _pages[frame[1]] = frame.Skip(2).ToArray();
                    Save();
                    return Ack;
                case 0x1B:
                    _authenticated = frame.Length == 5 && frame.Skip(1).SequenceEqual(_pages[PwdPage]);
                    return _authenticated ? _pages[PackPage].Take(2).ToArray() : Nak;
                default:
                    return Nak;
            }
        }
    }
}
