using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace pelsalin
{
    /// <summary>
    /// The device's settings from InitialSettings and the server's token (one row).
    /// </summary>
    [Table("Settings")]
    public class DeviceSettings
    {
        [Key]
        public int Id { get; set; }

        public string ServerUri { get; set; }

        public string DeviceId { get; set; }

        public int AccountingPartnerId { get; set; }

        public string ApiKey { get; set; }

        public string ApiSecret { get; set; }

        public string Token { get; set; }
    }
}
