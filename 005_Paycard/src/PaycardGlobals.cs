using System;
using daldelor.HAL;
using daldelor.Logging;

namespace Paycard
{
	public enum Cardtype { None,MifareClassic,DesFire,NTAG }

	public enum Currencies
	{
		EUR=1,SFR,GBP,DKK,NOK,SEK,PLN,CZK,HUF,GRD,TYR,EGP,TND,ALL
	}

	public enum PaycardChangesTypes { FoundCard,LostCard }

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

	public delegate T Func<T>(params object[] args);
	public delegate TResult Func<T,TResult>(T arg);
}
