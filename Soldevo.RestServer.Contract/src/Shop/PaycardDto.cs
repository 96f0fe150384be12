namespace Soldevo.RestServer.Contract.Shop
{
  using System.ComponentModel.DataAnnotations;

  /// <summary>
  /// Card identity sent by a device. CardUid is the hex form of the chip UID, so 16 characters hold
  /// at most 8 bytes.
  /// </summary>
  public class PaycardDto
  {
    /// <summary>
    /// DESFire ID (HEX-String).
    /// </summary>
    [Required]
    [MaxLength(16)]
    public string CardUid { get; set; }

    /// <summary>
    /// Kartennummer.
    /// </summary>
    public string Number { get; set; }

    /// <remarks>
    /// Aktueller Aufbau intern nur 4-Stellig, Base32 codiert.
    /// </remarks>
    [MaxLength(4)]
    public string Edition { get; set; }

    /// <summary>
    /// Id of the <see cref="MandatorDto"/> this card is associated with.
    /// </summary>
    public int Mandant { get; set; }
  }
}
