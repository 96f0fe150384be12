using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace pelsalin
{
    /// <summary>
    /// The chosen print route (one row): the print service, or the paired Bluetooth printer with
    /// the Id BluetoothDeviceId.
    /// </summary>
    [Table("PrinterChoice")]
    public class PrinterChoice
    {
        [Key]
        public int Id { get; set; }

        public bool Bluetooth { get; set; }

        public string BluetoothDeviceId { get; set; }
    }
}
