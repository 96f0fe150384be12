namespace Paycard
{
	/// <summary>
	/// Edition of a paycard: its code (Name), description, credit limits and what it may be used for.
	/// </summary>
	public class PaycardEdition
	{
		public string Name { get; set; } = string.Empty;
		public string Description { get; set; } = string.Empty;
		public decimal LowerLimit { get; set; }
		public decimal UpperLimit { get; set; }
		public bool IsValidForPayment { get; set; } = true;
		public bool IsValidForReturn { get; set; } = true;
		public bool IsValidForCharge { get; set; } = true;

		/// <summary>
		/// An edition is known when it has a code.
		/// </summary>
		public bool IsValid()
		{
			return !string.IsNullOrEmpty(Name);
		}
	}
}
