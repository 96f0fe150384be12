/*
 * Lists tag chip types; MifareClassic1k, MifareDesfireEV1 and MifareUltralight are aliases holding
 * the same values as Mifare_1K, Mifare_DesFire and Mifare_UL.
 */
namespace daldelor.HAL
{
    public enum ChipType
    {
        Unknown     = 0,
        MTCOS       = 1,
        Mifare_UL   = 2,
        Mifare_1K   = 3,
        Mifare_4K   = 4,
        Mifare_DesFire = 5,
        NTAG        = 6,
        MifareClassic1k = Mifare_1K,
        MifareClassic2k = 7,
        MifareDesfireEV1 = Mifare_DesFire,
        MifareUltralight = Mifare_UL
    }
}
