// Stand-in only (no Android counterpart): a MIFARE DESFire EV1 card answering native commands (legacy DES/2K3DES security).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Serialization;

namespace Android.StandIn
{
    /// <summary>
    /// An application: aid (hex of the 24-bit id; 000000 is the card level with the card master
    /// key), key settings, keys and files.
    /// </summary>
    internal sealed class DesfireApplication
    {
        public string Aid { get; set; }
        public int Settings { get; set; } = 0x0F;
        public List<DesfireKey> Keys { get; set; } = new List<DesfireKey>();
        public List<DesfireFile> Files { get; set; } = new List<DesfireFile>();

        [JsonIgnore]
        public int Id
        {
            get { return Convert.ToInt32(Aid, 16); }
        }
    }

    /// <summary>
    /// type 2k3des (a DES key is one with equal halves), 3k3des or aes; only 2k3des keys
    /// authenticate natively.
    /// </summary>
    internal sealed class DesfireKey
    {
        public string Type { get; set; } = "2k3des";
        public byte[] Key { get; set; }
        public int Version { get; set; }
    }

    /// <summary>
    /// type standard or backup; comm 0 (plain) or 3 (enciphered); access: the four key numbers
    /// read, write, read&amp;write, change in hex (E free, F never); data: the committed content.
    /// </summary>
    internal sealed class DesfireFile
    {
        public int No { get; set; }
        public string Type { get; set; }
        public int Comm { get; set; }
        public string Access { get; set; }
        public byte[] Data { get; set; }

        [JsonIgnore]
        public byte[] Pending { get; set; }

        public int Right(int shift)
        {
            return (Convert.ToInt32(Access, 16) >> shift) & 0xF;
        }
    }

    internal sealed class DesfireCard : Card
    {
        private const byte OK = 0x00, NoSuchKey = 0x40, LengthError = 0x7E, PermissionDenied = 0x9D,
            ParameterError = 0x9E, ApplicationNotFound = 0xA0, AuthenticationError = 0xAE,
            AdditionalFrame = 0xAF, BoundaryError = 0xBE, CountError = 0xCE, Duplicate = 0xDE,
            FileNotFound = 0xF0, IntegrityError = 0x1E, IllegalCommand = 0x1C;
        private const int MaxFrameData = 59;

        private DesfireApplication _app;
        private int _authKey = -1;
        private byte[] _sessionKey;
        private int _authenticating = -1;
        private byte[] _rndB;
        private List<byte> _incoming;
        private int _expected;
        private byte[] _outgoing;

        public DesfireCard(string path, CardFile memory) : base(path, memory)
        {
            Memory.Applications ??= new List<DesfireApplication>();
            if (!Memory.Applications.Any(a => a.Id == 0))
                Memory.Applications.Insert(0, NewApplication(0, 1, 0x0F));
            Activate();
        }

        public override string[] TechList
        {
            get { return new[] { "android.nfc.tech.IsoDep", "android.nfc.tech.NfcA" }; }
        }

        public override void Activate()
        {
            Select(Memory.Applications.First(a => a.Id == 0));
        }

        public override byte[] Transceive(byte[] frame)
        {
            byte[] m = frame.Skip(1).ToArray();
            if (frame[0] == AdditionalFrame)
            {
                if (_authenticating >= 0)
                    return Authenticate2(m);
                if (_incoming != null)
                {
                    _incoming.AddRange(m);
                    return _incoming.Count < _expected ? new[] { AdditionalFrame } : WriteData(_incoming.ToArray());
                }
                if (_outgoing != null)
                    return Reply(_outgoing);
                return new[] { IllegalCommand };
            }
            _authenticating = -1;
            _incoming = null;
            _outgoing = null;
            // Only native frames are read: the first byte is the command and the rest its data, so
            // an ISO 7816-4 wrapped command (class 90) gets IllegalCommand here, while a real EV1
            // card accepts it.
            switch (frame[0])
            {
                case 0x0A: return Authenticate(m);
                case 0x5A: return SelectApplication(m);
                // Listed with no check of settings bit 1, whereas a real card then needs the card
                // master key unless that bit is set.
                case 0x6A: return Reply(Memory.Applications.Where(a => a.Id != 0).SelectMany(a => BitConverter.GetBytes(a.Id).Take(3)).ToArray());
                case 0xCA: return CreateApplication(m);
                case 0xDA: return DeleteApplication(m);
                case 0x6F: return FreeOrMaster(0x02) ? Reply(_app.Files.Select(f => (byte)f.No).ToArray()) : new[] { AuthenticationError };
                case 0xCB: return CreateFile(m, "backup");
                case 0xCD: return CreateFile(m, "standard");
                case 0xDF: return DeleteFile(m);
                case 0xF5: return GetFileSettings(m);
                case 0xBD: return ReadData(m);
                case 0x3D: return WriteData(m);
                case 0xC7: return Transaction(true);
                case 0xA7: return Transaction(false);
                case 0xC4: return ChangeKey(m);
                case 0xFC: return Format();
                // All other commands, such as GetVersion, GetKeySettings, ChangeKeySettings or the
                // value and record file commands, are refused here, though a real EV1 card answers
                // them.
                default: return new[] { IllegalCommand };
            }
        }

        private static DesfireApplication NewApplication(int aid, int keyCount, int settings)
        {
            string type = (keyCount & 0xC0) == 0x40 ? "3k3des" : (keyCount & 0xC0) == 0x80 ? "aes" : "2k3des";
            var app = new DesfireApplication { Aid = aid.ToString("X6"), Settings = settings };
            for (int i = 0; i < (keyCount & 0x0F); i++)
                app.Keys.Add(new DesfireKey { Type = type, Key = new byte[type == "3k3des" ? 24 : 16] });
            return app;
        }

        private void Select(DesfireApplication app)
        {
            if (_app != null)
                Transaction(false);
            _app = app;
            _authKey = -1;
            _sessionKey = null;
        }

        /// <summary>
        /// Reply with data: frames of at most 59 bytes, AF while more follows.
        /// </summary>
        private byte[] Reply(byte[] data)
        {
            _outgoing = data.Length > MaxFrameData ? data.Skip(MaxFrameData).ToArray() : null;
            byte status = _outgoing == null ? OK : AdditionalFrame;
            return new[] { status }.Concat(data.Take(MaxFrameData)).ToArray();
        }

        private bool FreeOrMaster(int settingsBit)
        {
            return (_app.Settings & settingsBit) != 0 || _authKey == 0;
        }

        private static int Aid(byte[] m)
        {
            return m[0] | m[1] << 8 | m[2] << 16;
        }

        private DesfireFile FileOf(byte no)
        {
            return _app.Files.FirstOrDefault(f => f.No == no);
        }

        private byte[] Authenticate(byte[] m)
        {
            _authKey = -1;
            _sessionKey = null;
            if (m.Length != 1)
                return new[] { LengthError };
            if (m[0] >= _app.Keys.Count)
                return new[] { NoSuchKey };
            if (_app.Keys[m[0]].Type != "2k3des")
                return new[] { AuthenticationError };
            _authenticating = m[0];
            _rndB = RandomNumberGenerator.GetBytes(8);
            return new[] { AdditionalFrame }.Concat(Encrypt(_app.Keys[m[0]].Key, _rndB)).ToArray();
        }

        private byte[] Authenticate2(byte[] m)
        {
            int keyNo = _authenticating;
            _authenticating = -1;
            if (m.Length != 16)
                return new[] { LengthError };
            byte[] key = _app.Keys[keyNo].Key;
            byte[] rndA = Encrypt(key, m.Take(8).ToArray());
            byte[] rndB = Xor(Encrypt(key, m.Skip(8).ToArray()), m.Take(8).ToArray());
            if (!rndB.SequenceEqual(RotateLeft(_rndB)))
                return new[] { AuthenticationError };
            _authKey = keyNo;
            _sessionKey = key.Take(8).SequenceEqual(key.Skip(8).Take(8))
                ? rndA.Take(4).Concat(_rndB.Take(4)).ToArray()
                : rndA.Take(4).Concat(_rndB.Take(4)).Concat(rndA.Skip(4).Take(4)).Concat(_rndB.Skip(4).Take(4)).ToArray();
            return new[] { OK }.Concat(Encrypt(key, RotateLeft(rndA))).ToArray();
        }

        private byte[] SelectApplication(byte[] m)
        {
            if (m.Length != 3)
                return new[] { LengthError };
            DesfireApplication app = Memory.Applications.FirstOrDefault(a => a.Id == Aid(m));
            if (app == null)
                return new[] { ApplicationNotFound };
            Select(app);
            return new[] { OK };
        }

        private byte[] CreateApplication(byte[] m)
        {
            if (m.Length != 5)
                return new[] { LengthError };
            if (_app.Id != 0)
                return new[] { PermissionDenied };
            if (!FreeOrMaster(0x04))
                return new[] { AuthenticationError };
            if (Memory.Applications.Any(a => a.Id == Aid(m)))
                return new[] { Duplicate };
            if (Memory.Applications.Count > 28)
                return new[] { CountError };
            if ((m[4] & 0x0F) == 0 || (m[4] & 0x0F) > 14 || (m[4] & 0xC0) == 0xC0)
                return new[] { ParameterError };
            Memory.Applications.Add(NewApplication(Aid(m), m[4], m[3]));
            Save();
            return new[] { OK };
        }

        private byte[] DeleteApplication(byte[] m)
        {
            if (m.Length != 3)
                return new[] { LengthError };
            if (_app.Id != 0 || _authKey != 0)
                return new[] { AuthenticationError };
            if (Memory.Applications.RemoveAll(a => a.Id == Aid(m) && a.Id != 0) == 0)
                return new[] { ApplicationNotFound };
            Save();
            return new[] { OK };
        }

        private byte[] CreateFile(byte[] m, string type)
        {
            if (m.Length != 7)
                return new[] { LengthError };
            if (_app.Id == 0)
                return new[] { PermissionDenied };
            if (!FreeOrMaster(0x04))
                return new[] { AuthenticationError };
            // Only plain (0) and enciphered (3) communication is taken; a real card also accepts
            // MACed (1).
            if (m[0] > 31 || (m[1] != 0 && m[1] != 3))
                return new[] { ParameterError };
            if (FileOf(m[0]) != null)
                return new[] { Duplicate };
            // The size is taken as given; this stub never answers with the out-of-EEPROM status a
            // real card gives when its memory is full.
            int size = Aid(m.Skip(4).ToArray());
            _app.Files.Add(new DesfireFile { No = m[0], Type = type, Comm = m[1], Access = (m[3] << 8 | m[2]).ToString("X4"), Data = new byte[size] });
            Save();
            return new[] { OK };
        }

        private byte[] DeleteFile(byte[] m)
        {
            if (m.Length != 1)
                return new[] { LengthError };
            if (!FreeOrMaster(0x04))
                return new[] { AuthenticationError };
            if (_app.Files.RemoveAll(f => f.No == m[0]) == 0)
                return new[] { FileNotFound };
            Save();
            return new[] { OK };
        }

        private byte[] GetFileSettings(byte[] m)
        {
            // Answered with no check of settings bit 1, which on a real card also guards this
            // command.
            if (m.Length != 1)
                return new[] { LengthError };
            DesfireFile file = FileOf(m[0]);
            if (file == null)
                return new[] { FileNotFound };
            int access = Convert.ToInt32(file.Access, 16);
            byte[] size = BitConverter.GetBytes(file.Data.Length);
            return new byte[] { OK, (byte)(file.Type == "backup" ? 1 : 0), (byte)file.Comm, (byte)access, (byte)(access >> 8), size[0], size[1], size[2] };
        }

        /// <summary>
        /// Checks the access right (key numbers at the given shifts of the access value) and the
        /// range; gives the file, or an error status, and whether the transfer is enciphered.
        /// </summary>
        private byte Access(byte[] m, int shift1, int shift2, out DesfireFile file, out int offset, out int length, out bool enciphered)
        {
            file = FileOf(m[0]);
            offset = Aid(m.Skip(1).ToArray());
            length = Aid(m.Skip(4).ToArray());
            enciphered = false;
            if (file == null)
                return FileNotFound;
            int k1 = file.Right(shift1), k2 = file.Right(shift2);
            bool free = k1 == 0xE || k2 == 0xE;
            if (!free && _authKey != k1 && _authKey != k2)
                return PermissionDenied;
            if (offset + length > file.Data.Length)
                return BoundaryError;
            enciphered = file.Comm == 3 && !free;
            return OK;
        }

        private byte[] ReadData(byte[] m)
        {
            if (m.Length != 7)
                return new[] { LengthError };
            byte status = Access(m, 12, 4, out DesfireFile file, out int offset, out int length, out bool enciphered);
            if (status != OK)
                return new[] { status };
            byte[] data = file.Data.Skip(offset).Take(length == 0 ? file.Data.Length - offset : length).ToArray();
            if (!enciphered)
                return Reply(data);
            // data ‖ CRC16(data) ‖ 80 ‖ 00..., CBC-enciphered with the session key from IV 0.
            byte[] plain = data.Concat(Crc16(data)).Concat(new byte[] { 0x80 }).ToArray();
            Array.Resize(ref plain, (plain.Length + 7) / 8 * 8);
            byte[] chain = new byte[8];
            var cipher = new List<byte>();
            for (int i = 0; i < plain.Length; i += 8)
            {
                chain = Encrypt(_sessionKey, Xor(chain, plain.Skip(i).Take(8).ToArray()));
                cipher.AddRange(chain);
            }
            return Reply(cipher.ToArray());
        }

        /// <summary>
        /// WriteData: the header is checked with the first frame; the data may follow in AF frames.
        /// </summary>
        private byte[] WriteData(byte[] m)
        {
            if (m.Length < 7)
                return new[] { LengthError };
            _incoming = null;
            byte status = Access(m, 8, 4, out DesfireFile file, out int offset, out int length, out bool enciphered);
            if (status != OK)
                return new[] { status };
            int expected = 7 + (enciphered ? (length + 2 + 7) / 8 * 8 : length);
            if (m.Length < expected)
            {
                _incoming = new List<byte>(m);
                _expected = expected;
                return new[] { AdditionalFrame };
            }
            if (m.Length > expected)
                return new[] { LengthError };
            byte[] data = m.Skip(7).ToArray();
            if (enciphered)
            {
                byte[] plain = Received(data);
                data = plain.Take(length).ToArray();
                if (!plain.Skip(length).Take(2).SequenceEqual(Crc16(data)) || plain.Skip(length + 2).Any(b => b != 0))
                    return new[] { IntegrityError };
            }
            if (file.Type == "backup")
            {
                file.Pending ??= (byte[])file.Data.Clone();
                Array.Copy(data, 0, file.Pending, offset, length);
                return new[] { OK };
            }
            Array.Copy(data, 0, file.Data, offset, length);
            Save();
            return new[] { OK };
        }

        private byte[] Transaction(bool commit)
        {
            bool changed = false;
            foreach (DesfireFile file in _app.Files.Where(f => f.Pending != null))
            {
                if (commit)
                    file.Data = file.Pending;
                file.Pending = null;
                changed = true;
            }
            if (commit && changed)
                Save();
            return new[] { OK };
        }

        private byte[] ChangeKey(byte[] m)
        {
            if (m.Length != 25)
                return new[] { LengthError };
            if (_authKey < 0)
                return new[] { AuthenticationError };
            int keyNo = m[0];
            if (keyNo >= _app.Keys.Count)
                return new[] { NoSuchKey };
            int changeKey = _app.Settings >> 4;
            bool allowed = keyNo == 0
                ? _authKey == 0 && (_app.Settings & 0x01) != 0
                : changeKey == 0xE ? _authKey == keyNo : _authKey == changeKey;
            if (!allowed)
                return new[] { PermissionDenied };
            byte[] plain = Received(m.Skip(1).ToArray());
            DesfireKey key = _app.Keys[keyNo];
            byte[] newKey;
            if (keyNo == _authKey)
            {
                // the key in use: new ‖ CRC(new)
                newKey = plain.Take(16).ToArray();
                if (!plain.Skip(16).Take(2).SequenceEqual(Crc16(newKey)))
                    return new[] { IntegrityError };
            }
            else
            {
                // another key: (new XOR old) ‖ CRC(new XOR old) ‖ CRC(new)
                byte[] x = plain.Take(16).ToArray();
                newKey = Xor(x, key.Key);
                if (!plain.Skip(16).Take(2).SequenceEqual(Crc16(x)) || !plain.Skip(18).Take(2).SequenceEqual(Crc16(newKey)))
                    return new[] { IntegrityError };
            }
            key.Key = newKey;
            // A DES/2K3DES key carries its version in the lowest bits of its first eight bytes.
            key.Version = Enumerable.Range(0, 8).Sum(i => (newKey[i] & 1) << (7 - i));
            if (keyNo == _authKey)
            {
                _authKey = -1;
                _sessionKey = null;
            }
            Save();
            return new[] { OK };
        }

        private byte[] Format()
        {
            if (_app.Id != 0 || _authKey != 0)
                return new[] { AuthenticationError };
            Memory.Applications.RemoveAll(a => a.Id != 0);
            Save();
            return new[] { OK };
        }

        /// <summary>
        /// Data the reader sent enciphered: P_i = E(C_i) XOR C_(i-1), from C_(-1) = 0.
        /// </summary>
        private byte[] Received(byte[] cipher)
        {
            byte[] plain = new byte[cipher.Length];
            byte[] chain = new byte[8];
            for (int i = 0; i < cipher.Length; i += 8)
            {
                byte[] block = cipher.Skip(i).Take(8).ToArray();
                Xor(Encrypt(_sessionKey, block), chain).CopyTo(plain, i);
                chain = block;
            }
            return plain;
        }

        /// <summary>
        /// One block enciphered with a DES (8 bytes) or 2K3DES/3K3DES key.
        /// </summary>
        private static byte[] Encrypt(byte[] key, byte[] block)
        {
            TripleDES des = TripleDES.Create();
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.None;
            byte[] k = key.Length == 8 ? key.Concat(key).Concat(key).ToArray() : key;
            using (ICryptoTransform e = des.CreateEncryptor(k, null))
                return e.TransformFinalBlock(block, 0, 8);
        }

        private static byte[] Xor(byte[] a, byte[] b)
        {
            return a.Zip(b, (x, y) => (byte)(x ^ y)).ToArray();
        }

        private static byte[] RotateLeft(byte[] a)
        {
            return a.Skip(1).Concat(a.Take(1)).ToArray();
        }

        /// <summary>
        /// CRC_A of ISO 14443-3 (init 6363, reflected polynomial 8408), low byte first.
        /// </summary>
        private static byte[] Crc16(byte[] data)
        {
            int crc = 0x6363;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
            }
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }
    }
}
