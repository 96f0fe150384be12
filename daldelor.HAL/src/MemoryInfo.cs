using System;

namespace daldelor.HAL
{
    /// <summary>
    /// delivers information about free & used memory
    /// </summary>
    public struct MemoryInfo
    {
        //enthält die totale Anzahl an Bytes an Physical Memory, die von Windows CE alloziert wird
        public long Total { get; set; }
        //enthält die Anzahl an Bytes an Physical Memory, die nicht von Windows CE alloziert werden, aber schon von Apps belegt waren. Diese können jederzeit überschrieben werden.
        public long Free { get; set; }
        //enthält die Anzahl an Bytes an Physical Memory, die noch nicht von Windows CE alloziert sind.
        public long Available { get; set; }
        //used memory in bytes
        public long Used { get { return Total - Available; } }
        // memory load in percent
        public byte Load { get { return (byte)((100f / Total) * Used); } }
        //returns true if total & used memory are set.
        public bool Valid { get { return Total > 0 && Used > 0; } }
    }
}
