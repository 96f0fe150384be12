namespace Soldevo.RestServer.Contract
{
  using System.ComponentModel.DataAnnotations;

  /// <summary>
  /// Request body for obtaining a shop token. The data-annotation limits apply only when a
  /// validator runs; DeviceId is capped at 30 characters here, while DeviceDto.Id allows 255.
  /// </summary>
  public class CreateShopTokenDto
  {
    /// <summary>
    /// Geräte-ID
    /// </summary>
    [Required]
    [MaxLength(30)]
    public string DeviceId { get; set; }

    /// <summary>
    /// Abrechnungspartner-ID
    /// </summary>
    [Required]
    public int AccountingPartnerId { get; set; }

    /// <summary>
    /// API-Key (Basic)
    /// </summary>
    [Required]
    [MaxLength(32)]
    public string ApiKey { get; set; }

    /// <summary>
    /// API-Secret (Basic)
    /// </summary>
    [Required]
    [MaxLength(32)]
    public string ApiSecret { get; set; }
  }
}
