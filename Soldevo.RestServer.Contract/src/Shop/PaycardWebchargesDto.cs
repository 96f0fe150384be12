namespace Soldevo.RestServer.Contract.Shop
{
  using System.Collections.Generic;

  /// <summary>
  /// DTO for the Paycard Result.
  /// </summary>
  public class PaycardWebchargesDto
  {
    /// <summary>
    /// Gets/sets the validation state.
    /// </summary>
    public PaycardValidationStates ValidationState { get; set; }

    /// <summary>
    /// Gets/sets the list of beneficial Webcharges.
    /// </summary>
    public List<WebchargeDto> Webcharges { get; set; }
  }

  /// <summary>
  /// Available states of paycard validations.
  /// </summary>
  public enum PaycardValidationStates
  {
    /// <summary>
    /// NotValidated.
    /// </summary>
    NotValidated = 0,

    /// <summary>
    /// Valid paycard.
    /// </summary>
    Valid,

    /// <summary>
    /// Unknown paycard.
    /// </summary>
    CardUnknown,

    /// <summary>
    /// Paycard is blacklisted.
    /// </summary>
    Blacklisted,

    /// <summary>
    /// Paycard is inactive.
    /// </summary>
    Inactive
  }
}
