// Stand-in for android.nfc (Xamarin.Android binding): the NFC adapter in reader mode, the tag and its loss.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 0x1,
        NoPlatformSounds = 0x100
    }

    /// <summary>
    /// The simulated phone's NFC adapter (always present and on). Stand-in only: TapCard and
    /// LiftCard put a card file on the reader and take it away.
    /// </summary>
    public sealed class NfcAdapter
    {
        public const string ExtraReaderPresenceCheckDelay = "presence";

        private static readonly NfcAdapter _default = new NfcAdapter();
        private IReaderCallback _callback;
        private Card _card;

        public interface IReaderCallback
        {
            void OnTagDiscovered(Tag tag);
        }

        public static NfcAdapter GetDefaultAdapter(Context context)
        {
            return _default;
        }

        public bool IsEnabled
        {
            get { return true; }
        }

        public void EnableReaderMode(Activity activity, IReaderCallback callback, NfcReaderFlags flags, Bundle extras)
        {
            _callback = callback;
        }

        public void DisableReaderMode(Activity activity)
        {
            _callback = null;
        }

        /// <summary>
        /// Stand-in only: the card of the card file (a path relative to Device.Root, or absolute)
        /// enters the field, replacing any card there; in reader mode the callback gets its Tag.
        /// </summary>
        public void TapCard(string cardFile)
        {
            LiftCard();
            _card = Card.Load(Device.PathOf(cardFile));
            _callback?.OnTagDiscovered(new Tag(_card));
        }

        /// <summary>
        /// Stand-in only: the card leaves the field; its next use throws TagLostException.
        /// </summary>
        public void LiftCard()
        {
            if (_card != null)
                _card.Present = false;
            _card = null;
        }
    }

    public sealed class Tag
    {
        internal Tag(Card card)
        {
            Card = card;
        }

        internal Card Card { get; }

        public byte[] GetId()
        {
            return (byte[])Card.Uid.Clone();
        }

        public string[] GetTechList()
        {
            return Card.TechList;
        }

        public override string ToString()
        {
            return "TAG: Tech [" + string.Join(", ", Card.TechList) + "]";
        }
    }

    public class TagLostException : Java.IO.IOException
    {
        public TagLostException() : base("Tag was lost.") { }
    }
}
