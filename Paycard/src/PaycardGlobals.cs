/*
 * Shared declarations for the paycard code: card-type and currency codes, the found/lost card
 * event with its arguments and handler, the contract for a controller that reads cards
 * continuously, validation and communication result codes, a library-wide logger and a byte-array
 * comparer.
 */
using System;
using daldelor.HAL;
using daldelor.Logging;

namespace Paycard
{
	/// <summary>
	/// Desfire is an alias of DesFire with the same underlying value 2, so both names compare
	/// equal.
	/// </summary>
	public enum Cardtype { None,MifareClassic,DesFire,NTAG,DesFireVirtualCard,Desfire=DesFire }

	public enum Currencies
	{
		/// <summary>
		/// Numbering starts at 1 and the rest follow in order, so SFR is 2, GBP is 3 and ALL is 14.
		/// </summary>
		EUR=1,SFR,GBP,DKK,NOK,SEK,PLN,CZK,HUF,GRD,TYR,EGP,TND,ALL
	}

	public enum PaycardChangesTypes { FoundCard,LostCard }

	public class PaycardChangedEventArgs : EventArgs
	{
		public PaycardChangedEventArgs(PaycardChangesTypes changeType, PcModel paycard)
		{
			ChangeType = changeType;
			Paycard = paycard;
		}
		public PaycardChangesTypes ChangeType { get; private set; }
		public PcModel Paycard { get; private set; }
	}

	public static class PaycardGlobals
	{
		/// <summary>
		/// Logger of the paycard library.
		/// </summary>
		public static ILogger Logger { get; set; }

		/// <summary>
		/// Compares two arrays by content; two nulls are equal, null and an array are not.
		/// </summary>
		public static bool CompareArrays(byte[] a, byte[] b)
		{
			if (a == null || b == null)
				return a == b;
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
				if (a[i] != b[i])
					return false;
			return true;
		}
	}

	public delegate void PaycardChangedEventHandler(object sender,PaycardChangedEventArgs e);

	public interface IPaycardPermaReadController
	{
		PaycardChangedEventHandler CurrentPaycardChangedCallback { get; set; }
		bool IsRunning { get; }
		void ResetState();
		void Start(PaycardChangedEventHandler callback);
		void Stop();
	}
	public enum LocalValidationResults { None, Valid,Blacklisted,Inactive,ContentError,NotIssuedWithDeposit,NotIssued,Invalid };
	public enum PaycardCommResult { None,Success,Error,NoCard,InvalidCard,InvalidData,WrongCard,Timeout }

	/// <summary>
	/// These delegates live in namespace Paycard, so inside it the name Func resolves to them
	/// rather than to System.Func; this Func&lt;T&gt; takes a params object array.
	/// </summary>
	public delegate T Func<T>(params object[] args);
	public delegate TResult Func<T,TResult>(T arg);
}
