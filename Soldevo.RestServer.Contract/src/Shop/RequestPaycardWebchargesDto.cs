/*
 * Pairs a paycard with a user ID in one request.
 */
namespace Soldevo.RestServer.Contract.Shop
{
  public class RequestPaycardWebchargesDto
  {
    public PaycardDto Paycard { get; set; }

    public int UserId { get; set; }
  }
}
