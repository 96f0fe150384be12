// Stand-in for android.nfc.tech (Xamarin.Android binding): IsoDep, MifareClassic and MifareUltralight over the simulated card.
using System;
using System.Linq;
using Java.IO;

namespace Android.Nfc.Tech
{
    public abstract class BasicTagTechnology : IDisposable
    {
        protected BasicTagTechnology(Tag tag)
        {
            Tag = tag;
        }

        public Tag Tag { get; }

        public bool IsConnected { get; private set; }

        public int Timeout { get; protected set; }

        public void Connect()
        {
            Tag.Card.CheckPresent();
            Tag.Card.Activate();
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
        }

        public void Dispose()
        {
            Close();
        }

        public byte[] Transceive(byte[] data)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Call connect() first!");
            Tag.Card.CheckPresent();
            return Tag.Card.Transceive(data);
        }

        protected static T Get<T>(Tag tag, string tech, Func<Tag, T> create) where T : class
        {
            return tag.GetTechList().Contains(tech) ? create(tag) : null;
        }
    }

    public sealed class IsoDep : BasicTagTechnology
    {
        private IsoDep(Tag tag) : base(tag) { }

        public static IsoDep Get(Tag tag)
        {
            return Get(tag, "android.nfc.tech.IsoDep", t => new IsoDep(t));
        }

        public void SetTimeout(int timeout)
        {
            // Only stored; no transceive here waits or times out, unlike Android, where this
            // limits each transceive.
            Timeout = timeout;
        }
    }

    public sealed class MifareClassic : BasicTagTechnology
    {
        private MifareClassic(Tag tag) : base(tag) { }

        public static MifareClassic Get(Tag tag)
        {
            return Get(tag, "android.nfc.tech.MifareClassic", t => new MifareClassic(t));
        }

        public int Size
        {
            // Always 1024 here; Android reports the size of the tag found (Mini, 1K, 2K or 4K).
            get { return 1024; }
        }

        public int SectorToBlock(int sectorIndex)
        {
            return sectorIndex < 32 ? sectorIndex * 4 : 32 * 4 + (sectorIndex - 32) * 16;
        }

        public bool AuthenticateSectorWithKeyA(int sectorIndex, byte[] key)
        {
            byte[] uid = Tag.GetId();
            return Transceive(new byte[] { 0x60, (byte)SectorToBlock(sectorIndex) }.Concat(uid.Skip(uid.Length - 4)).Concat(key).ToArray())[0] == 0x0A;
        }

        public byte[] ReadBlock(int blockIndex)
        {
            byte[] answer = Transceive(new byte[] { 0x30, (byte)blockIndex });
            if (answer.Length != 16)
                throw new IOException("Transceive failed");
            return answer;
        }

        public void WriteBlock(int blockIndex, byte[] data)
        {
            if (data.Length != 16)
                throw new ArgumentException("must write 16-bytes");
            if (Transceive(new byte[] { 0xA0, (byte)blockIndex }.Concat(data).ToArray())[0] != 0x0A)
                throw new IOException("Transceive failed");
        }
    }

    public enum MifareUltralightType
    {
        Ultralight = 1
    }

    public sealed class MifareUltralight : BasicTagTechnology
    {
        private MifareUltralight(Tag tag) : base(tag) { }

        public static MifareUltralight Get(Tag tag)
        {
            return Get(tag, "android.nfc.tech.MifareUltralight", t => new MifareUltralight(t));
        }

        public MifareUltralightType Type
        {
            // Always Ultralight here; Android also reports Ultralight C or unknown.
            get { return MifareUltralightType.Ultralight; }
        }

        public byte[] ReadPages(int pageOffset)
        {
            byte[] answer = Transceive(new byte[] { 0x30, (byte)pageOffset });
            if (answer.Length != 16)
                throw new IOException("Transceive failed");
            return answer;
        }

        public void WritePage(int pageOffset, byte[] data)
        {
            if (Transceive(new byte[] { 0xA2, (byte)pageOffset }.Concat(data).ToArray())[0] != 0x0A)
                throw new IOException("Transceive failed");
        }
    }
}
