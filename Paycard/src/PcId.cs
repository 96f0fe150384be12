using System;

namespace Paycard
{
	/// <summary>
	/// Identity of a paycard: the chip's UID (hex) and the printed card number.
	/// </summary>
	public class PcId
	{
		public PcId() : this(string.Empty, string.Empty)
		{
		}

		public PcId(string uid, string number)
		{
			Uid = uid;
			Number = number;
		}

		public string Uid { get; set; }
		public string Number { get; set; }

		/// <summary>
		/// A card is identified when both the UID and the number are known.
		/// </summary>
		public bool IsValid()
		{
			return !string.IsNullOrEmpty(Uid) && !string.IsNullOrEmpty(Number);
		}

		public override bool Equals(object obj)
		{
			PcId other = obj as PcId;
			return other != null && other.Uid == Uid && other.Number == Number;
		}

		public override int GetHashCode()
		{
			return (Uid + "/" + Number).GetHashCode();
		}

		public override string ToString()
		{
			return String.Format("uid={0} nr={1}", Uid, Number);
		}
	}
}
