using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace pelsalin
{
    /// <summary>
    /// The last running number given to a paycard initialised on this device (one row).
    /// </summary>
    [Table("CardNumberCounter")]
    public class CardNumberCounter
    {
        [Key]
        public int Id { get; set; }

        public int Last { get; set; }
    }
}
