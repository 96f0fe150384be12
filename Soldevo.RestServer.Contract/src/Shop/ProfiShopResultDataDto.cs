/*
 * Defines the records a shop device reports back, one class per kind of record, plus
 * ProfiShopResultDataDto, which holds one property of each kind. Every class inherits SortedBy, so
 * each record and the holder itself carry an EditedAt value stored as a long rather than a
 * DateTime. Key and Column attributes give the entity mapping, and records refer to each other
 * only through ID fields with matching names.
 */
namespace Soldevo.RestServer.Contract.Shop
{
  using System;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class SortedBy
  {
    /// <summary>
    /// Holds a DateTime in the 64-bit form that DateTime.FromBinary decodes; ToString depends on
    /// that form.
    /// </summary>
    public long EditedAt { get; set; }

    public override string ToString()
    {
      // Decodes ticks and DateTimeKind from EditedAt and formats the result with the current
      // culture; for example, 0 decodes to DateTime.MinValue with Kind Unspecified.
      return DateTime.FromBinary(EditedAt).ToString();
    }
  }

  public class SessionStartDto : SortedBy
  {
    /// <summary>
    /// A string key of up to 255 characters.
    /// </summary>
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(255)")]
    public string ID { get; set; }
    public string DeviceID { get; set; }
    public int UserID { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime Start { get; set; }
    public byte Type { get; set; }
    public int EventID { get; set; }
    public int PointOfSaleID { get; set; }
    public DateTime SyncTimestamp { get; set; }
    public bool Training { get; set; }
    public int AbrPartnerId { get; set; }
  }

  public class SessionFinishDto : SortedBy
  {
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(255)")]
    public string ID { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime End { get; set; }
  }

  public class KassenberichtDto : SortedBy
  {
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(32)")]
    public string ID { get; set; }
    /// <summary>
    /// Refers to a session by its string ID; the KassenberichtDto key itself is limited to 32
    /// characters.
    /// </summary>
    public string SessionID { get; set; }
    public string LoginSessionID { get; set; }
    public int KassenschnittNr { get; set; }
    public int VorgangsNr { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime TrxTimestamp { get; set; }
    public byte Typ { get; set; }
    public string Printout { get; set; }
    public string PrintoutPreview { get; set; }
  }

  public class KartenTransaktionDto : SortedBy
  {
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(128)")]
    public string ID { get; set; }
    public string CardUID { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime TrxTimestamp { get; set; }
    public decimal CreditOld { get; set; }
    public decimal Amount { get; set; }
    public decimal CreditNew { get; set; }
    public int TrxCountCard { get; set; }
    public byte Type { get; set; }
    public string LoginSessionID { get; set; }
    public string KassenSessionID { get; set; }
  }

  public class SaleDto : SortedBy
  {
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(64)")]
    public string ID { get; set; }
    public int SaleNr { get; set; }
    public int KassenschnittNr { get; set; }
    public string SessionID { get; set; }
    public string LoginSessionID { get; set; }
    public string RefNr { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime TrxTimestamp { get; set; }
    public bool IsCharge { get; set; }
    /// <summary>
    /// Holds the ID of the related KartenTransaktionDto as a plain string.
    /// </summary>
    public string KartenTransaktionID { get; set; }
    public byte Typ { get; set; }
    public byte Status { get; set; }
  }

  public class SalePosDto : SortedBy
  {
    /// <summary>
    /// SaleID and idSalePos are both marked as keys, so a position is identified by its sale plus a
    /// byte number; a byte allows 0 to 255, which is at most 256 positions per sale.
    /// </summary>
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(64)")]
    public string SaleID { get; set; }
    /// <summary>
    /// DatabaseGeneratedOption.None means the number is taken as sent instead of being generated by
    /// the database.
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public byte idSalePos { get; set; }
    public byte PosTyp { get; set; }
    public int ArtikelID { get; set; }
    public short Anzahl { get; set; }
    public decimal Price { get; set; }
  }

  public class SaleReceiptDto : SortedBy
  {
    /// <summary>
    /// SaleID and Number together identify a receipt; unlike SalePosDto.SaleID, this key has no
    /// column type or length set.
    /// </summary>
    [Key]
    [Required]
    public string SaleID { get; set; }
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public byte Number { get; set; }
    public byte Type { get; set; }
    public string PrintoutPreview { get; set; }
    public string Printout { get; set; }
  }

  public class CardActivatedDto : SortedBy
  {
    /// <summary>
    /// CardActivatedDto uses an int key, while CardHistoryDto and the sale records use string keys.
    /// </summary>
    [Key]
    [Required]
    public int Id { get; set; }
    public string CardUid { get; set; }
    public int Number { get; set; }
    [MaxLength(4)]
    public string Edition { get; set; }
    public int Mandant { get; set; }
    public string LoginSessionID { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime TrxTimestamp { get; set; }
    public int UserID { get; set; }
  }

  public class CardHistoryDto : SortedBy
  {
    [Key]
    [Required]
    public string Id { get; set; }
    public string CardUid { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime ActionDate { get; set; }
    public string CardAction { get; set; }
    public int UserID { get; set; }

  }

  public class WebChargeStateDto : SortedBy
  {
    [Key]
    [Required]
    public int idWebaufladung { get; set; }
    public string KartenTransaktionID { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime TrxTimestamp { get; set; }
    public int UserID { get; set; }
    public string State { get; set; }
  }

  public class ItxDeviceDto : SortedBy
  {
    [Key]
    [Required]
    public string Id { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime SyncTimestamp { get; set; }
    /// <summary>
    /// The only nullable timestamp among these records; the other DateTime fields always hold a
    /// value.
    /// </summary>
    [Column(TypeName = "DATETIME")]
    public DateTime? NextWakeTime { get; set; }
    [Column(TypeName = "DATETIME")]
    public DateTime TrxTimestamp { get; set; }
  }

  /// <summary>
  /// Also inherits SortedBy, so the holder has its own EditedAt besides the one on each record it
  /// carries.
  /// </summary>
  public class ProfiShopResultDataDto : SortedBy
  {
    public SessionStartDto SessionStart { get; set; }
    public KassenberichtDto Kassenbericht { get; set; }
    public KartenTransaktionDto KartenTransaktion { get; set; }
    public SaleDto Sale { get; set; }
    public SalePosDto SalePos { get; set; }
    public SaleReceiptDto SaleReceipt { get; set; }
    public CardActivatedDto CardActivated { get; set; }
    /// <summary>
    /// The property is named CardAction but carries a CardHistoryDto.
    /// </summary>
    public CardHistoryDto CardAction { get; set; }
    public WebChargeStateDto WebChargeState { get; set; }
    public SessionFinishDto SessionFinish { get; set; }
    public ItxDeviceDto ItxDevice { get; set; }
  }
}
