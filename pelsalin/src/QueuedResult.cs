using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace pelsalin
{
    /// <summary>
    /// A result (ProfiShopResultDataDto as JSON) waiting to be sent to the server, keyed by its
    /// EditedAt.
    /// </summary>
    [Table("ResultQueue")]
    public class QueuedResult
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long EditedAt { get; set; }

        public string Json { get; set; }
    }
}
