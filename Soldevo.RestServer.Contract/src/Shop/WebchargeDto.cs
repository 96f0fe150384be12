/*
 * One charge entry with an ID, an amount and a selection flag; PaycardWebchargesDto lists these.
 */
namespace Soldevo.RestServer.Contract.Shop
{
  public class WebchargeDto
  {
    public int ID { get; set; }

    public decimal ChargeAmount { get; set; }

    public bool Selected { get; set; }
  }
}
