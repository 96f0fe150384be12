namespace Soldevo.RestServer.Contract.Shop
{
  using System.Collections.Generic;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  /// <summary>
  /// Device row sent to the terminal. Id is the key and is not database-generated, so the
  /// server-side value must be stored unchanged.
  /// </summary>
  [Table("Device")]
  public class DeviceDto
  {
    /// <summary>
    /// Device
    /// </summary>
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(255)")]
    public string Id { get; set; }

    /// <summary>
    /// Device label
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string GeraeteLabel { get; set; }

    /// <summary>
    /// Device description
    /// </summary>
    [Required]
    [Column(TypeName = "nvarchar(255)")]
    public string GeraeteBez { get; set; }

    /// <summary>
    /// Device no.
    /// </summary>
    [Required]
    public int Nr { get; set; }

    /// <summary>
    /// ShuttdownTime
    /// </summary>
    [Column(TypeName = "DATETIME")]
    public System.DateTime? ShuttdownTime { get; set; }
  }

  /// <summary>
  /// Accounting partner is keyed by a server-assigned Id (DatabaseGeneratedOption.None).
  /// CompanyName has no column type, so the store picks its default string type.
  /// </summary>
  [Table("AccountingPartner")]
  public class AccountingPartnerDto
  {
    /// <summary>
    /// AccountingPartner
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    /// <summary>
    /// FirstName
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string FirstName { get; set; }

    /// <summary>
    /// LastName
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string LastName { get; set; }

    /// <summary>
    /// CustomerNumber
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string CustomerNumber { get; set; }

    /// <summary>
    /// Street
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Street { get; set; }

    /// <summary>
    /// Zip
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Zip { get; set; }

    /// <summary>
    /// City
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string City { get; set; }

    /// <summary>
    /// Country
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Country { get; set; }

    /// <summary>
    /// TaxID
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string TaxID { get; set; }

    /// <summary>
    /// CompanyName
    /// </summary>
    public string CompanyName { get; set; }

    /// <summary>
    /// TaxNr
    /// </summary>
    [Column(TypeName = "nvarchar(32)")]
    public string TaxNr { get; set; }
  }

  /// <summary>
  /// Sales point within an event; the Id comes from the server and is not generated locally.
  /// </summary>
  [Table("PointOfSales")]
  public class ShopPointOfSalesDto
  {
    /// <summary>
    /// ShopPointOfSales
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Description { get; set; }

    public override string ToString()
    {
      // Argument order is swapped on purpose by the format string: Id 7 with Description "Bar"
      // prints "Bar (7)".
      return string.Format("{1} ({0})", Id, Description);
    }
  }

  /// <summary>
  /// Event with its sales points. From and To are required but nothing here checks that From
  /// precedes To.
  /// </summary>
  [Table("Events")]
  public class ShopEventDto
  {
    /// <summary>
    /// ShopEvent
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    /// <summary>
    /// EventDescription
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Name { get; set; }

    /// <summary>
    /// Date From
    /// </summary>
    [Required]
    [Column(TypeName = "DATETIME")]
    public System.DateTime From { get; set; }

    /// <summary>
    /// DateTo
    /// </summary>
    [Required]
    [Column(TypeName = "DATETIME")]
    public System.DateTime To { get; set; }

    /// <summary>
    /// Points of sales
    /// </summary>
    public ICollection<ShopPointOfSalesDto> PointOfSales { get; set; }

    public override string ToString()
    {
      // Id 3 with Name "Fest" prints "Fest (3)"; a null Name yields " (3)".
      return string.Format("{1} ({0})", Id, Name);
    }
  }

  /// <summary>
  /// Single top-up article the device uses for charges; Name is required, Number is optional.
  /// </summary>
  [Table("ChargingArticle")]
  public class ChargingArticleDto
  {
    /// <summary>
    /// ChargingArticle
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    /// <summary>
    /// Number
    /// </summary>
    [Column(TypeName = "nvarchar(32)")]
    public string Number { get; set; }

    /// <summary>
    /// Name
    /// </summary>
    [Required]
    [Column(TypeName = "nvarchar(255)")]
    public string Name { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Description { get; set; }
  }

  /// <summary>
  /// Operator allowed to log in on the device, identified by card UID and/or password.
  /// </summary>
  [Table("Users")]
  public class UserDto
  {
    /// <summary>
    /// User
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    /// <summary>
    /// Desfire Serial No.
    /// </summary>
    [Column(TypeName = "nvarchar(32)")]
    public string CardUID { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Name { get; set; }

    /// <summary>
    /// Password
    /// </summary>
    [Column(TypeName = "nvarchar(50)")]
    public string Password { get; set; }

    /// <summary>
    /// Training
    /// </summary>
    public bool CanTraining { get; set; }
  }

  /// <summary>
  /// Card edition keyed by its 4-character code, matching PaycardDto.Edition's MaxLength(4). Limits
  /// and the precharge and charge windows are not cross-checked here.
  /// </summary>
  [Table("CardEditions")]
  public class CardEditionDto
  {
    /// <summary>
    /// Card Edition.
    /// </summary>
    [Key]
    [Required]
    [Column(TypeName = "nvarchar(4)")]
    public string Id { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    [Column(TypeName = "nvarchar(255)")]
    public string Description { get; set; }

    /// <summary>
    /// MinCardLimit
    /// </summary>
    public decimal MinCardLimit { get; set; }

    /// <summary>
    /// MaxCardLimit
    /// </summary>
    public decimal MaxCardLimit { get; set; }

    /// <summary>
    /// PrechargeFrom
    /// </summary>
    public System.DateTime PrechargeFrom { get; set; }

    /// <summary>
    /// PrechargeTo
    /// </summary>
    public System.DateTime PrechargeTo { get; set; }

    /// <summary>
    /// PrechargeAmount
    /// </summary>
    public decimal PrechargeAmount { get; set; }

    /// <summary>
    /// ChargeFrom
    /// </summary>
    public System.DateTime ChargeFrom { get; set; }

    /// <summary>
    /// ChargeTo
    /// </summary>
    public System.DateTime ChargeTo { get; set; }

    /// <summary>
    /// Training
    /// </summary>
    public bool Training { get; set; }
  }

  /// <summary>
  /// Mandator keyed by server Id; PaycardDto.Mandant refers to this Id.
  /// </summary>
  [Table("Mandator")]
  public class MandatorDto
  {
    /// <summary>
    /// Mandant
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    [Required]
    [Column(TypeName = "nvarchar(255)")]
    public string Description { get; set; }
  }

  /// <summary>
  /// Composite key (SetId, Idx); both carry [Key], which data annotations alone cannot order, so a
  /// store needs the key order configured elsewhere. The key bytes are capped at 16.
  /// </summary>
  [Table("DesfireKey")]
  public class DefireKeyDto
  {
    /// <summary>
    /// SetId
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int SetId { get; set; }

    /// <summary>
    /// Idx
    /// </summary>
    [Key]
    [Required]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Idx { get; set; }

    /// <summary>
    /// Key
    /// </summary>
    [Required]
    [Column(TypeName = "varbinary (16)")]
    public byte[] deskey { get; set; }
  }

  /// <summary>
  /// Single counter row holding the device's running cart and cash-account numbers.
  /// </summary>
  [Table("Counters")]
  public class CounterDto
  {
    /// <summary>
    /// Id
    /// </summary>
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// CartNumber
    /// </summary>
    [Required]
    public int CartNumber { get; set; }

    /// <summary>
    /// CashAccountNumber
    /// </summary>
    [Required]
    public int CashAccountNumber { get; set; }
  }

  /// <summary>
  /// Sync marker: DataVersion and SyncTimeStamp describe the configuration snapshot the device
  /// holds.
  /// </summary>
  [Table("DataProperties")]
  public class DataPropertiesDto
  {
    /// <summary>
    /// Id
    /// </summary>
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// SyncTimeStamp
    /// </summary>
    [Required]
    public System.DateTime SyncTimeStamp { get; set; }

    /// <summary>
    /// DataVersion
    /// </summary>
    [Required]
    [Column(TypeName = "nvarchar(255)")]
    public string DataVersion { get; set; }
  }

  [Table("WakeTimes")]
  public class WakeTimeDto
  {
    /// <summary>
    /// Id
    /// </summary>
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// Timestamp
    /// </summary>
    public System.DateTime Timestamp { get; set; }
  }

  /// <summary>
  /// Full configuration payload sent to a device; single objects and lists may be null if the
  /// server omits them.
  /// </summary>
  public class ProfiShopConfigDto
  {
    public DeviceDto Device { get; set; }
    public AccountingPartnerDto AccountingPartner { get; set; }
    public IList<ShopEventDto> Events { get; set; }
    public ChargingArticleDto ChargingArticle { get; set; }
    public IList<UserDto> Users { get; set; }
    public IList<CardEditionDto> Editions { get; set; }
    public IList<MandatorDto> Mandators { get; set; }
    public IList<DefireKeyDto> DefireKeys { get; set; }
    public CounterDto Counters { get; set; }
    public DataPropertiesDto DataProperties { get; set; }
    public IList<WakeTimeDto> WakeTimes { get; set; }
  }
}
