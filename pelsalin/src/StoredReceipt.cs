using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace pelsalin
{
    /// <summary>
    /// A receipt of a sale on this device, kept for the receipt history: its sale number, when,
    /// the document (PrintReceiptDocBuilder.Document) and its preview text.
    /// </summary>
    [Table("Receipts")]
    public class StoredReceipt
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SaleNr { get; set; }

        public DateTime Timestamp { get; set; }

        public string Printout { get; set; }

        public string PrintoutPreview { get; set; }
    }
}
