/*
 * Pairs a tag's ChipType with its UID bytes; IsValid accepts the pair only for a known chip type
 * and a UID of at least four bytes.
 */
namespace daldelor.HAL
{
    public class TagInfo
    {
        #region private fields

        private ChipType _tagtype;
        private byte[] _uid;

        #endregion

        #region public constructors

        public TagInfo()
        {
            this._tagtype = ChipType.Unknown;
            // A tag built with this constructor never passes IsValid.
            this._uid = null;
        }

        public TagInfo(ChipType tagType, byte[] uid)
        {
            this._tagtype = tagType;
            this._uid = uid;
        }

        #endregion

        #region public properties

        public ChipType Tagtype
        {
            get
            {
                return _tagtype;
            }
        }

        public byte[] Uid
        {
            get
            {
                // The array passed to the constructor is stored and returned without copying.
                return _uid;
            }
        }

        #endregion

        #region public methods

        public bool IsValid()
        {
            // The alias names MifareClassic1k, MifareDesfireEV1 and MifareUltralight share values
            // with listed cases and pass too; Unknown or any unnamed value returns false.
            switch (this._tagtype)
            {
                case ChipType.MTCOS:            // 1
                case ChipType.NTAG:             // 6
                case ChipType.Mifare_UL:        // 2
                case ChipType.Mifare_1K:        // 3
                case ChipType.Mifare_4K:        // 4
                case ChipType.Mifare_DesFire:   // 5
                case ChipType.MifareClassic2k:  // 7
                    break;
                default:
                    return false;
            }

            // Example: a 7-byte NTAG UID passes, a 3-byte UID fails.
            if (this._uid == null || this._uid.Length < 4)
                return false;

            return true;
        }

        #endregion

    }
}
